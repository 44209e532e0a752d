// Stand-in for UnityEngine.AudioClip (Unity engine, not available here): holds the decoded samples of a sound that
// AudioImporter made (interleaved floats, their channel count and sample rate) and copies them out with GetData.
using System;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        private readonly float[] _data;
        private readonly int _channels;
        private readonly int _frequency;

        internal AudioClip(string name, float[] interleavedSamples, int channels, int frequency)
        {
            this.name = name;
            _data = interleavedSamples ?? new float[0];
            _channels = Math.Max(1, channels);
            _frequency = frequency;
        }

        public int channels
        {
            get { return _channels; }
        }

        public int frequency
        {
            get { return _frequency; }
        }

        /// <summary>Length of the clip in sample frames (samples per channel).</summary>
        public int samples
        {
            get { return _data.Length / _channels; }
        }

        /// <summary>
        /// Copies interleaved samples into data, starting at the sample frame offsetSamples; what lies past the end
        /// of the clip is filled with zeros.
        /// </summary>
        public bool GetData(float[] data, int offsetSamples)
        {
            int start = Math.Max(0, offsetSamples) * _channels;
            int count = Math.Max(0, Math.Min(data.Length, _data.Length - start));
            if (count > 0) Array.Copy(_data, start, data, 0, count);
            if (count < data.Length) Array.Clear(data, count, data.Length - count);
            return true;
        }
    }
}
