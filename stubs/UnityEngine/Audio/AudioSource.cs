// Stand-in for UnityEngine.AudioSource (Unity engine, not available here): the source keeps its settings and whether
// it was told to play. There is no sound card; the audio device stand-in (Mix, which the engine calls once a frame)
// runs the DSP at 48 kHz in stereo: for each 1024-sample-frame buffer that the frame's time covers, every playing,
// active source calls OnAudioFilterRead(float[] data, int channels) on the enabled scripts of its GameObject (data
// starts silent: the source has no clip), and the sum of the sources is the output that AudioListener hands out.
using System;
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        internal const int OutputRate = 48000;
        internal const int OutputChannels = 2;
        internal const int BufferFrames = 1024;

        private static readonly List<AudioSource> _playing = new List<AudioSource>();
        private static double _pendingFrames;

        private float _volume = 1f;

        static AudioSource()
        {
            StandIn.Engine.OnReset(() =>
            {
                _playing.Clear();
                _pendingFrames = 0;
                AudioListener.Output = new float[BufferFrames * OutputChannels];
            });
        }

        public float volume
        {
            get { return _volume; }
            set { _volume = Mathf.Clamp01(value); }
        }

        public AudioMixerGroup outputAudioMixerGroup { get; set; }

        public void Play()
        {
            if (!_playing.Contains(this)) _playing.Add(this);
        }

        public void Stop()
        {
            _playing.Remove(this);
        }

        internal static void Mix(float deltaTime)
        {
            _pendingFrames += deltaTime * OutputRate;
            while (_pendingFrames >= BufferFrames)
            {
                _pendingFrames -= BufferFrames;
                var output = new float[BufferFrames * OutputChannels];
                foreach (AudioSource source in _playing.ToArray())
                {
                    if (source.destroyed || !source.isActiveAndEnabled) continue;
                    var data = new float[output.Length];
                    foreach (MonoBehaviour script in source.GetComponents<MonoBehaviour>())
                    {
                        if (script.isActiveAndEnabled) StandIn.Engine.Call(script, "OnAudioFilterRead", data, OutputChannels);
                    }
                    for (int i = 0; i < output.Length; i++) output[i] += data[i] * source._volume;
                }
                AudioListener.Output = output;
            }
        }
    }
}
