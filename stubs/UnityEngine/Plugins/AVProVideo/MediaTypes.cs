// Stand-in for the small types of RenderHeads AVPro Video (a Unity plug-in, not available here) that the project
// names: the media path, the player's event with its event types and error codes, the file format setting and the
// interfaces through which MediaPlayer hands out playback control, media information and its texture.
using UnityEngine;
using UnityEngine.Events;

namespace RenderHeads.Media.AVProVideo
{
    public enum MediaPathType
    {
        AbsolutePathOrURL
    }

    public class MediaPath
    {
        public MediaPath(string path, MediaPathType pathType)
        {
            Path = path;
            PathType = pathType;
        }

        public string Path { get; }

        public MediaPathType PathType { get; }
    }

    public enum ErrorCode
    {
        None = 0
    }

    public enum FileFormat
    {
        Unknown
    }

    /// <summary>Raised by MediaPlayer on the main thread, from its Update.</summary>
    [System.Serializable]
    public class MediaPlayerEvent : UnityEvent<MediaPlayer, MediaPlayerEvent.EventType, ErrorCode>
    {
        public enum EventType
        {
            FirstFrameReady,
            FinishedSeeking
        }
    }

    public interface IMediaControl
    {
        void Play();

        void Pause();

        void Stop();

        bool IsPlaying();

        void SeekToFrame(int frame);

        void SeekToFrameRelative(int frameOffset);

        /// <summary>The current position expressed in frames at frameRate (0: the video's own frame rate).</summary>
        int GetCurrentTimeFrames(float frameRate = 0f);
    }

    public interface IMediaInfo
    {
        double GetDuration();

        int GetDurationFrames();

        float GetVideoFrameRate();

        int GetVideoWidth();

        int GetVideoHeight();
    }

    public interface ITextureProducer
    {
        Texture GetTexture();
    }
}
