using System.IO;
using RenderHeads.Media.AVProVideo;
using VirtualStudio3.Composition3;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using VirtualStudio3.Base3;
using VirtualStudio3.Timing3;

namespace VirtualStudio3.Media3
{
    public class MediaPlayer3 : MonoBehaviour
    {
        [SerializeField] private MediaPlayer _mediaPlayer;
        [SerializeField] private AudioSource _audioSource;
        [SerializeField] private Texture _imageTexture;
        [SerializeField] private Material _gammaMaterial;

        public int inFrame;
        public bool isActive;

        public Texture texture
        {
            get
            {
                switch (_mediaType)
                {
                    case MediaType3.Image:
                        return _imageTexture;
                    case MediaType3.Video:
                        Graphics.Blit(_mediaPlayer.TextureProducer.GetTexture(), _rt, _gammaMaterial);
                        return _rt;
                    default:
                        return null;
                }
            }
        }

        private RenderTexture _rt;
        private MediaType3 _mediaType;
        private UnityAction _onMediaReady;
        private bool _sendFirstFrameReady;
        private int _relativeFrame;

        #region Unity API

        private void Awake()
        {
            ApiEvents3.onBeginPlay.AddListener(OnBeginPlay);
            ApiEvents3.onStop.AddListener(OnStop);
            _mediaPlayer.Events.AddListener(OnMediaPlayerEvent);
            _rt = new RenderTexture(3840, 2160, 0, RenderTextureFormat.Default);
        }

        private void OnDestroy()
        {
            Destroy(_rt);
            ApiEvents3.onBeginPlay.RemoveListener(OnBeginPlay);
            ApiEvents3.onStop.RemoveListener(OnStop);
            _mediaPlayer.Events.RemoveListener(OnMediaPlayerEvent);
        }

        #endregion

        private void OnStop(int arg0)
        {
            _mediaPlayer.Control.Stop();
        }

        private void OnMediaPlayerEvent(MediaPlayer mp, MediaPlayerEvent.EventType eventType, ErrorCode code)
        {
            if (eventType == MediaPlayerEvent.EventType.FirstFrameReady && _sendFirstFrameReady) OnFirstFrameReady();
        }

        private void OnFirstFrameReady()
        {
            _sendFirstFrameReady = false;
            _onMediaReady?.Invoke();
        }
        
        private void OnBeginPlay(int frame)
        {
            if(!isActive) return;
            
            if (!_mediaPlayer.Control.IsPlaying())
                _mediaPlayer.Control.Play();
        }

        public void SetActive(bool active)
        {
            isActive = active;
            if (isActive && TimeBase3.isPlaying)
                _mediaPlayer.Control.Play();
            
            if (!isActive && TimeBase3.isPlaying)
                _mediaPlayer.Control.Pause();
        }

        public void UpdateFrame(int relativeFrame)
        {
            _relativeFrame = relativeFrame;
            if(!TimeBase3.isPlaying)
                SeekToFrame(_relativeFrame);
        }

        public void SeekToFrame(int frame)
        {
            if(_mediaPlayer.Control.IsPlaying())
                _mediaPlayer.Stop();
            
            _mediaPlayer.Control.SeekToFrame(frame+inFrame);
        }

        public void OpenImage(string filePath, UnityAction onMediaReady)
        {
            _mediaType = MediaType3.Image;

            if (!File.Exists(filePath))
            {
                Api3.hasMediaLoadErrors = true;
                _imageTexture = Resources.Load<Texture2D>("MediaOffline");
                _imageTexture = MediaImporter3.FlipImage(_imageTexture, false);
                onMediaReady.Invoke();
                return;
            }

            _imageTexture = MediaImporter3.LoadImage(filePath);
            _imageTexture = MediaImporter3.FlipImage(_imageTexture, true);
            onMediaReady.Invoke();
        }

        public bool OpenVideo(string filePath, UnityAction onMediaReady)
        {
            _mediaType = MediaType3.Video;
            _mediaPlayer.gameObject.SetActive(true);

            _onMediaReady = onMediaReady;
            _sendFirstFrameReady = true;

            if (!File.Exists(filePath))
            {
                Api3.hasMediaLoadErrors = true;
                
                #if UNITY_STANDALONE_WIN || UNITY_ANDROID
                var mediaOfflineFilePath = Path.Combine(Application.streamingAssetsPath, "Sources", "MediaOffline-Video.mov");
                #elif UNITY_STANDALONE_OSX
                var mediaOfflineFilePath = Path.Combine(Application.dataPath, "Frameworks", "plugins", "MediaOffline-Video.mov");
                #else
                var mediaOfflineFilePath = Path.Combine(Application.streamingAssetsPath, "Sources", "MediaOffline-Video.mov");
                #endif
                
                return _mediaPlayer.OpenMedia(new MediaPath(mediaOfflineFilePath, MediaPathType.AbsolutePathOrURL), false);
            }
            
            return _mediaPlayer.OpenMedia(new MediaPath(filePath, MediaPathType.AbsolutePathOrURL), false);
        }

        public void SeekInFrame(int frame)
        {
            _mediaPlayer.Control.SeekToFrame(frame);
        }

        public void SetAudioMixerGroup(AudioMixerGroup mixerGroup)
        {
            _audioSource.outputAudioMixerGroup = mixerGroup;
        }
    }
}
