// Stand-in for UnityEngine.AudioSettings (Unity engine, not available here): the sample rate of the audio device
// stand-in (AudioSource.Mix).
namespace UnityEngine
{
    public sealed class AudioSettings
    {
        public static int outputSampleRate
        {
            get { return AudioSource.OutputRate; }
        }
    }
}
