using System.IO;
using RenderHeads.Media.AVProVideo;
using UnityEngine;
using UnityEngine.Events;
using VirtualStudio3.Timing3;

namespace VirtualStudio3.Media3
{
    public class MediaPlayerTmp3 : MonoBehaviour
    {
        private static GameObject _mediaPlayerObject;
        private static MediaPlayer _mediaPlayer;
        private static AudioSource _audioSource;
        private static UnityAction _onMediaReady;
        public Material gammaMaterial;
        private static Material _gammaMaterial;
        private static RenderTexture _rt;
        public static bool blit;
        private static UnityAction _onSeekFinished;

        public static bool MediaOpened => _mediaPlayer.MediaOpened;
        public static MediaPlayerEvent Events => _mediaPlayer.Events;

        #region Unity API

        private void Awake()
        {
            _mediaPlayerObject = transform.Find("Media Player").gameObject;
            _mediaPlayer = _mediaPlayerObject.GetComponent<MediaPlayer>();
            _audioSource = _mediaPlayer.GetComponent<AudioSource>();

            _rt = new RenderTexture(960, 540, 0, RenderTextureFormat.Default);
            _gammaMaterial = gammaMaterial;

            SetActive(false);
        }

        private void OnDestroy()
        {
            _mediaPlayerObject = null;
            _mediaPlayer = null;
            _audioSource = null;
            Destroy(_rt);
        }

        private void Update()
        {
            if(!blit)
                return;
            
            Graphics.Blit(_mediaPlayer.TextureProducer.GetTexture(), _rt, _gammaMaterial);
        }

        #endregion

        public static void SetActive(bool active)
        {
            _mediaPlayerObject.SetActive(active);
            blit = active;
        }

        public static bool OpenMedia(string path, UnityAction onMediaReady)
        {
            _mediaPlayerObject.SetActive(true);
            _onMediaReady = onMediaReady;
            _mediaPlayer.Events.RemoveListener(OnFirstFrameReady);
            _mediaPlayer.Events.AddListener(OnFirstFrameReady);

            if (!File.Exists(path))
            {
#if UNITY_STANDALONE_WIN || UNITY_ANDROID
                string mediaOfflineFilePath = Path.Combine(Application.streamingAssetsPath, "Sources", "MediaOffline-Video.mov");
#elif UNITY_STANDALONE_OSX
                var mediaOfflineFilePath = Path.Combine(Application.dataPath, "Frameworks", "plugins", "MediaOffline-Video.mov");
#else
                string mediaOfflineFilePath = Path.Combine(Application.streamingAssetsPath, "Sources", "MediaOffline-Video.mov");
#endif 
                return _mediaPlayer.OpenMedia(new MediaPath(mediaOfflineFilePath, MediaPathType.AbsolutePathOrURL), false);
            }

            return _mediaPlayer.OpenMedia(new MediaPath(path, MediaPathType.AbsolutePathOrURL), false);
        }

        private static void OnFirstFrameReady(MediaPlayer arg0, MediaPlayerEvent.EventType eventType, ErrorCode arg2)
        {
            if (eventType != MediaPlayerEvent.EventType.FirstFrameReady) return;
            _mediaPlayer.Events.RemoveListener(OnFirstFrameReady);
            _onMediaReady?.Invoke();
        }

        public static void SeekToFrame(int frame)
        {
            _mediaPlayer.Control.SeekToFrame(frame);
        }

        public static Vector2Int GetVideoSize()
        {
            return new Vector2Int(_mediaPlayer.Info.GetVideoWidth(), _mediaPlayer.Info.GetVideoHeight());
        }

        public static float GetVideoFrameRate()
        {
            return _mediaPlayer.Info.GetVideoFrameRate();
        }

        public static float GetDuration()
        {
            return (float) _mediaPlayer.Info.GetDuration();
        }
        
        public static int GetDurationFrames()
        {
            return _mediaPlayer.Info.GetDurationFrames();
        }

        public static Texture GetTexture()
        {
            Graphics.Blit(_mediaPlayer.TextureProducer.GetTexture(), _rt, _gammaMaterial);
            return _rt;
        }

        public static void CloseMedia()
        {
            _mediaPlayer.Stop();
            _mediaPlayer.CloseMedia();
            _mediaPlayerObject.SetActive(false);
        }

        public static void Play()
        {
            _mediaPlayer.Play();
        }

        public static void Pause()
        {
            _mediaPlayer.Pause();
        }

        public static int GetCurrentFrame()
        {
            return _mediaPlayer.Control.GetCurrentTimeFrames(TimeBase3.frameRate);
        }

        public static void OffsetFrame(int frameOffset)
        {
            _mediaPlayer.Control.SeekToFrameRelative(frameOffset);
        }

        public static void SetAudioVolume(float audioVolume)
        {
            _audioSource.volume = audioVolume;
        }

        public static string GetFormat()
        {
            return _mediaPlayer.ForceFileFormat.ToString();
        }
    }
}
