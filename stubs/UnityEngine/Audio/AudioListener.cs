// Stand-in for UnityEngine.AudioListener (Unity engine, not available here): GetOutputData hands back the last
// buffer that the audio device stand-in (AudioSource.Mix) put out, silence when nothing plays.
using System;

namespace UnityEngine
{
    public class AudioListener : Behaviour
    {
        internal static float[] Output = new float[AudioSource.BufferFrames * AudioSource.OutputChannels];

        /// <summary>Fills samples with the newest output samples of one channel (older ones, if asked for more, are silent).</summary>
        public static void GetOutputData(float[] samples, int channel)
        {
            Array.Clear(samples, 0, samples.Length);
            int frames = Output.Length / AudioSource.OutputChannels;
            int count = Math.Min(samples.Length, frames);
            for (int i = 0; i < count; i++)
            {
                samples[samples.Length - count + i] = Output[(frames - count + i) * AudioSource.OutputChannels + channel];
            }
        }
    }
}
