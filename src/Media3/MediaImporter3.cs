/*
 * Reads media info and thumbnails for pool items, loads images and project icons, creates playback
 * players for composition clips, and runs the image and video file browsers. It is a scene
 * component whose Awake stores the Instance that the static methods use for coroutines, the blit
 * material and the player template, so those calls need the component to be awake. Video info
 * comes from a coroutine that takes MediaPlayerTmp3 through open, first frame, seek and close,
 * waiting for its events frame by frame before it fills in the item and calls back. Project icons
 * are stored as base64 JPG strings, decoded once and cached by path.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Crosstales.FB;
using RenderHeads.Media.AVProVideo;
using UnityEngine;
using UnityEngine.Events;
using VirtualStudio3.Audio3;
using VirtualStudio3.Base3;
using VirtualStudio3.Composition3;
using VirtualStudio3.Project3;

namespace VirtualStudio3.Media3 {
    public class MediaImporter3 : MonoBehaviour {

        public static MediaImporter3 Instance;
        
        /// <summary>
        /// Material used for every flipped blit: CreateThumbnail with flipV, and FlipImage.
        /// </summary>
        [SerializeField] private Material _videoBlitMaterial = null;
        /// <summary>
        /// Template that CreateMediaPlayer clones; each clone is placed under the template's
        /// parent.
        /// </summary>
        [SerializeField] private GameObject _mediaPlayerTemplate = null;
        
        /// <summary>
        /// Frame used for a video thumbnail when the item has no in-frame yet, meaning a negative
        /// inFrame.
        /// </summary>
        private readonly int _videoPosterFrame = 10;
        
        private const string _lastImportDirectoryKey = "_lastImportDirectory";
        /// <summary>
        /// The image and video browsers share this folder and its prefs key, so both open at the
        /// last folder used by either.
        /// </summary>
        private static string _lastImportDirectory;
        
        /// <summary>
        /// Only one browse can be pending at a time: opening another replaces the callback of one
        /// that has not finished.
        /// </summary>
        private static UnityAction<string> _onFinishBrowse;
        
        private static readonly string _iconDirectoryName = "_Icons";
        private static string _iconPath;
        /// <summary>
        /// Textures of project icons keyed by icon path; filled by SaveIconAndCreateIconPath and
        /// LoadIcon.
        /// </summary>
        private static Dictionary<string, Texture2D> _loadedIcons = new Dictionary<string, Texture2D>();
        

        
        private void Awake() {
            // Static members read Instance, so this has to run before any of them.
            Instance = this;
            
            // Create Icon directory
            _iconPath = Path.Combine(Application.persistentDataPath, _iconDirectoryName);
            if (!Directory.Exists(_iconPath)) {
                Directory.CreateDirectory(_iconPath);
            }
        }
        
        private void OnDestroy() {
            Instance = null;
        }

        #region IMPORT MEDIA FILES
        
        /// <summary>
        /// Starts the reader coroutine that matches the item's type. For types other than Image and
        /// Video nothing starts and onFinish is not called.
        /// </summary>
        public static void ReadMediaInfosFromFile(MediaPoolItem3 item, UnityAction onFinish) {
            if (item.type == MediaType3.Video) {
                Instance.StartCoroutine(Instance.IeReadInfosFromVideoFile(item, MediaPool3.thumbnailSize, onFinish));
            }
            else if (item.type == MediaType3.Image) {
                Instance.StartCoroutine(Instance.IeReadInfosFromImageFile(item, MediaPool3.thumbnailSize, onFinish));
            }
        }
        
        #endregion

        #region LOAD MEDIA FILES
        
        /// <summary>
        /// Returns null for a null or empty path. A path that does not exist sets
        /// Api3.hasMediaLoadErrors and returns the MediaOffline placeholder from Resources.
        /// </summary>
        public static Texture2D LoadImage(string path) {
            if (string.IsNullOrEmpty(path))
                return null;
            
            if (!File.Exists(path)) {
                Api3.hasMediaLoadErrors = true;
                return Resources.Load<Texture2D>("MediaOffline");
            }
            
            byte[] imageBytes = File.ReadAllBytes(path);
            Texture2D tex = new Texture2D(2, 2);
            tex.LoadImage(imageBytes);
            tex.wrapMode = TextureWrapMode.Repeat;
            return tex;
        }
        
        #endregion

        #region PROCESS THUMBNAIL
        
        /// <summary>
        /// Scales the source to exactly size by blitting it into a temporary render texture, so the
        /// aspect ratio is not kept. flipV takes precedence over iconBlitMaterial, and a null
        /// source returns null.
        /// </summary>
        public static Texture2D CreateThumbnail(Texture tex, Vector2Int size, bool flipV = false, Material iconBlitMaterial = null) {
            if (tex == null) {
                return null;
            }
        
            RenderTexture rt = new RenderTexture(size.x, size.y, 0);
            rt.filterMode = FilterMode.Trilinear;
            rt.wrapMode = TextureWrapMode.Repeat;

            if (flipV) {
                Graphics.Blit(tex, rt, Instance._videoBlitMaterial);
            }
            else if (iconBlitMaterial != null) {
                Graphics.Blit(tex, rt, iconBlitMaterial);
            }
            else {
                Graphics.Blit(tex, rt);
            }

            Texture2D outputTex = new Texture2D(size.x, size.y);
            // ReadPixels copies from the active render texture, so rt must be active here; it is
            // reset afterwards so later rendering is not affected.
            RenderTexture.active = rt;
            outputTex.ReadPixels(new Rect(0, 0, size.x, size.y), 0, 0);
            outputTex.Apply();
            RenderTexture.active = null;

            // Releases and destroys the temporary target so its GPU memory is freed.
            rt.Release();
            Destroy(rt);

            return outputTex;
        }

        #endregion
        
        #region BROWSE MEDIA FILES

        /// <summary>
        /// Other media types open no browser and onFinish is not called.
        /// </summary>
        public static void OpenFileBrowser(MediaType3 mediaType, UnityAction<string> onFinish) {
            if (mediaType == MediaType3.Image) {
                OpenImageBrowser(onFinish);
            }
            else if (mediaType == MediaType3.Video) {
                OpenVideoBrowser(onFinish);
            }
        }
        
        /// <summary>
        /// Starts at the stored folder if it still exists and at the desktop otherwise. The handler
        /// is subscribed here and removed again on completion, so each browse reports only once.
        /// </summary>
        private static void OpenImageBrowser(UnityAction<string> onFinish) {
            _onFinishBrowse = onFinish;

            // Start from last import directory if one has been stored
            if (PlayerPrefs.HasKey(_lastImportDirectoryKey)) {
                _lastImportDirectory = PlayerPrefs.GetString(_lastImportDirectoryKey);
            }
            // Start from user's desktop directory by default
            if (string.IsNullOrEmpty(_lastImportDirectory) || !Directory.Exists(_lastImportDirectory)) {
                _lastImportDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);
            }
            
            FileBrowser.Instance.OnOpenFilesComplete += OnOpenImageComplete;
            string[] extensions = new string[] { "png", "jpg" };
            FileBrowser.Instance.OpenFilesAsync("Import Image", _lastImportDirectory, "", false, extensions);
        }

        /// <summary>
        /// A null or empty path, as on cancel, is passed on as null. Otherwise the chosen file's
        /// folder is saved for the next browse before the path is reported.
        /// </summary>
        private static void OnOpenImageComplete(bool selected, string singlePath, string[] multiPaths) {
            FileBrowser.Instance.OnOpenFilesComplete -= OnOpenImageComplete;

            if (string.IsNullOrEmpty(singlePath)) {
                _onFinishBrowse.Invoke(null);
                return;
            }

            _lastImportDirectory = Path.GetDirectoryName(singlePath);
            PlayerPrefs.SetString(_lastImportDirectoryKey, _lastImportDirectory);
            _onFinishBrowse.Invoke(singlePath);
        }
        
        /// <summary>
        /// Works like OpenImageBrowser, but for .mov and .mp4 files and with its own completion
        /// handler.
        /// </summary>
        private static void OpenVideoBrowser(UnityAction<string> onFinish) {
            _onFinishBrowse = onFinish;

            // Start from last import directory if one has been stored
            if (PlayerPrefs.HasKey(_lastImportDirectoryKey)) {
                _lastImportDirectory = PlayerPrefs.GetString(_lastImportDirectoryKey);
            }
            // Start from user's desktop directory by default
            if (string.IsNullOrEmpty(_lastImportDirectory) || !Directory.Exists(_lastImportDirectory)) {
                _lastImportDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);
            }
            
            FileBrowser.Instance.OnOpenFilesComplete += OnOpenVideoComplete;
            string[] extensions = new string[] { "mov", "mp4" };
            FileBrowser.Instance.OpenFilesAsync("Import Video", _lastImportDirectory, "", false, extensions);
        }
        
        private static void OnOpenVideoComplete(bool selected, string singlePath, string[] multiPaths) {
            FileBrowser.Instance.OnOpenFilesComplete -= OnOpenVideoComplete;

            if (string.IsNullOrEmpty(singlePath)) {
                _onFinishBrowse.Invoke(null);
                return;
            }

            _lastImportDirectory = Path.GetDirectoryName(singlePath);
            PlayerPrefs.SetString(_lastImportDirectoryKey, _lastImportDirectory);
            _onFinishBrowse.Invoke(singlePath);
        }
        
        #endregion

        #region READ ADDITIONAL MEDIA INFOS
        
        /// <summary>
        /// Reads the copy in the project's media folder, not the original source. The full-size
        /// texture is destroyed once the thumbnail and dimensions are taken, and one frame passes
        /// before onFinish.
        /// </summary>
        private IEnumerator IeReadInfosFromImageFile(MediaPoolItem3 mediaPoolItem, Vector2Int thumbnailSize, UnityAction onFinish) {
            byte[] imageBytes = File.ReadAllBytes(Path.Combine(ProjectSystem3.currentProjectInfo.mediaPath, mediaPoolItem.fileName));
            Texture2D tex = new Texture2D(2, 2);
            tex.LoadImage(imageBytes);
            mediaPoolItem.icon = CreateThumbnail(tex, thumbnailSize);
            mediaPoolItem.width = tex.width;
            mediaPoolItem.height = tex.height;
            Destroy(tex);
            yield return null;
            onFinish.Invoke();
        }
        
        /// <summary>
        /// Activates the player, opens the file, waits for the first frame, seeks to the icon frame
        /// and waits for the seek. After a short extra wait it reads the properties and grabs the
        /// thumbnail, then closes and deactivates the player. A missing file sets the load error
        /// flag and finishes early without filling in any info.
        /// </summary>
        public IEnumerator IeReadInfosFromVideoFile(MediaPoolItem3 mediaPoolItem, Vector2Int thumbnailSize, UnityAction onFinish) {
            string mediaPath = Path.Combine(ProjectSystem3.currentProjectInfo.mediaPath, mediaPoolItem.fileName);
            
            MediaPlayerTmp3.SetActive(true);
            
            if (!File.Exists(mediaPath)) {
                Api3.hasMediaLoadErrors = true;
                MediaPlayerTmp3.SetActive(false);
                onFinish.Invoke();
                yield break;
            }
            
            MediaPlayerTmp3.OpenMedia(mediaPath, null);
            // Polled once per frame until the player reports the media as opened.
            while (!MediaPlayerTmp3.MediaOpened) {
                yield return null;
            }
            
            // Wait for first frame to be ready
            bool firstFrameReady = false;
            // The listener captures the local flag and sets it on FirstFrameReady. The
            // RemoveAllListeners call after the loop clears every listener on Events, not only
            // this one.
            MediaPlayerTmp3.Events.AddListener((mp, type, code) => {
                if (type == MediaPlayerEvent.EventType.FirstFrameReady)
                    firstFrameReady = true;
            });
            while (!firstFrameReady) {
                yield return null;
            }
            MediaPlayerTmp3.Events.RemoveAllListeners();

            // Seek to first media frame for icon
            if (mediaPoolItem.inFrame > -1) {
                MediaPlayerTmp3.SeekToFrame(mediaPoolItem.inFrame);
            }
            else {
                MediaPlayerTmp3.SeekToFrame(_videoPosterFrame);
            }
            
            // Wait for seek to finish
            bool seekFinished = false;
            MediaPlayerTmp3.Events.AddListener((mp, type, code) => {
                if (type == MediaPlayerEvent.EventType.FinishedSeeking) {
                    seekFinished = true;
                }
            });
            while (!seekFinished) {
                yield return null;
            }
            MediaPlayerTmp3.Events.RemoveAllListeners();

            // Extra delay to avoid square artifacts in the thumbnail for some HAP videos
            yield return null;
            yield return new WaitForSeconds(0.5f);
            
            // Store media informations
            Vector2Int size = MediaPlayerTmp3.GetVideoSize();
            mediaPoolItem.size = size;
            mediaPoolItem.width = size.x;
            mediaPoolItem.height = size.y;
            mediaPoolItem.fps = MediaPlayerTmp3.GetVideoFrameRate();
            mediaPoolItem.durationSeconds = MediaPlayerTmp3.GetDuration();
            mediaPoolItem.durationFrames = MediaPlayerTmp3.GetDurationFrames();
            mediaPoolItem.format = MediaPlayerTmp3.GetFormat();
            // Clamps the in and out points to the clip length. With 250 frames, inFrame -1 becomes
            // 0, outFrame -1 becomes 250, outFrame 300 becomes 250, and inFrame 260 becomes 0.
            if (mediaPoolItem.inFrame < 0) {
                mediaPoolItem.inFrame = 0;
            }
            if (mediaPoolItem.outFrame < 0) {
                mediaPoolItem.outFrame = mediaPoolItem.durationFrames;
            }
            if (mediaPoolItem.outFrame > mediaPoolItem.durationFrames) {
                mediaPoolItem.outFrame = mediaPoolItem.durationFrames;
            }
            if (mediaPoolItem.inFrame >= mediaPoolItem.durationFrames) {
                mediaPoolItem.inFrame = 0;
            }
            
            Texture videoTexture = MediaPlayerTmp3.GetTexture();
            // flipV is true, so the blit goes through _videoBlitMaterial.
            mediaPoolItem.icon = CreateThumbnail(videoTexture, thumbnailSize, true);

            yield return null;

            MediaPlayerTmp3.CloseMedia();
            MediaPlayerTmp3.SetActive(false);

            yield return null;
            onFinish?.Invoke();
        }
        
        #endregion

        #region ICONS

        /// <summary>
        /// The key is existingPath when one is given and a new uid otherwise; Path.Combine with one
        /// argument returns it unchanged. The texture is stored in the project as a base64 JPG at
        /// quality 65, replacing any entry under that key, and is also cached so LoadIcon does not
        /// decode it again.
        /// </summary>
        public static string SaveIconAndCreateIconPath(Texture2D texture, string existingPath = null) {
            string iconPath;
            if (!string.IsNullOrEmpty(existingPath)) {
                iconPath = existingPath;
            }
            else {
                iconPath = Path.Combine(Helpers3.CreateUid());
            }
            
            string iconBase64 = System.Convert.ToBase64String(texture.EncodeToJPG(65));
            ProjectSystem3.currentProject.icons[iconPath] = iconBase64;
            _loadedIcons[iconPath] = texture;
            return iconPath;
        }

        /// <summary>
        /// Keys missing from the project's icons return the MediaOffline-Icon placeholder, which is
        /// not cached. Otherwise the cached texture is returned, or the base64 JPG is decoded once
        /// and then cached.
        /// </summary>
        public static Texture LoadIcon(string iconPath) {
            if (!ProjectSystem3.currentProject.icons.ContainsKey(iconPath)) {
                return Resources.Load<Texture2D>("MediaOffline-Icon");
            }
            if (_loadedIcons.ContainsKey(iconPath)) {
                return _loadedIcons[iconPath];
            }
            
            byte[] imageBytes = System.Convert.FromBase64String(ProjectSystem3.currentProject.icons[iconPath]);
            Texture2D tex = new Texture2D(2, 2);
            tex.LoadImage(imageBytes);
            tex.wrapMode = TextureWrapMode.Repeat;
            _loadedIcons[iconPath] = tex;

            return _loadedIcons[iconPath]; 
        }

        #endregion
        
        #region MEDIA_PLAYERS
        
        /// <summary>
        /// Clones the template and returns the player at once. The media opens asynchronously and
        /// onMediaReady fires later; for video, that happens only after the seek to the clip's
        /// inFrame.
        /// </summary>
        public static MediaPlayer3 CreateMediaPlayer(CompositionClip3 clip, UnityAction onMediaReady) {
            Debug.Log("<color=#FF00FF><size=14>CreateMediaPlayer: " + clip.clipParams.name + "</size></color>");
            
            GameObject go = Instantiate(Instance._mediaPlayerTemplate, Instance._mediaPlayerTemplate.transform.parent);
            go.name = "Media Player " + clip.uid;
            go.SetActive(true);

            MediaPlayer3 mediaPlayer = go.GetComponent<MediaPlayer3>();
            mediaPlayer.gameObject.SetActive(true);
            
            // An empty file name is replaced with "unknown" and written back onto the clip, so the
            // paths below are always built from a name.
            if (string.IsNullOrEmpty(clip.mediaParams.mediaPoolFileName)) {
                clip.mediaParams.mediaPoolFileName = "unknown";
            }

            if (clip.mediaParams.type == MediaType3.Image) {
                string mediaPath = Path.Combine(
                    ProjectSystem3.currentProjectInfo.mediaPath, 
                    clip.mediaParams.mediaPoolFileName
                );
                mediaPlayer.OpenImage(mediaPath, delegate { onMediaReady.Invoke(); });
            }
            else if (clip.mediaParams.type == MediaType3.Video) {
                string mediaPath = Path.Combine(
                    ProjectSystem3.currentProjectInfo.mediaPath, 
                    clip.mediaParams.mediaPoolFileName
                );
                mediaPlayer.OpenVideo(mediaPath, delegate {
                    mediaPlayer.SeekInFrame(clip.mediaParams.inFrame);
                    onMediaReady.Invoke();
                } );

                // Sends video audio to the actor, display or overlay mixer group according to clip
                // type; no group is set for other clip types.
                if (clip.clipType == CompositionClipType3.Actor) {
                    mediaPlayer.SetAudioMixerGroup(AudioSystem3.Instance.mixerGroupActor);
                }
                else if (clip.clipType == CompositionClipType3.Display) {
                    mediaPlayer.SetAudioMixerGroup(AudioSystem3.Instance.mixerGroupDisplay);
                }
                else if (clip.clipType == CompositionClipType3.Overlay) {
                    mediaPlayer.SetAudioMixerGroup(AudioSystem3.Instance.mixerGroupOverlay);
                }
            }
            
            return mediaPlayer;
        }
        
        /// <summary>
        /// Blits the source through _videoBlitMaterial into a copy whose width is capped at 8192
        /// and whose height follows the aspect ratio. For example, 10000x5000 gives an aspect of 2
        /// and a result of 8192x4096, while 1920x1080 stays 1920x1080.
        /// </summary>
        public static Texture FlipImage(Texture texture, bool destroySource = true) {
            // Get texture properties
            int sourceWidth = texture.width;
            int sourceHeight = texture.height;
            float aspectRatio = (float)sourceWidth / sourceHeight;
            
            int targetWidth = Mathf.Min(sourceWidth, 8192);
            int targetHeight = Mathf.RoundToInt(targetWidth / aspectRatio);

            // Flip texture
            RenderTexture rt = new RenderTexture(targetWidth, targetHeight, 0);
            Graphics.Blit(texture, rt, Instance._videoBlitMaterial);

            // Create new resized texture from rendertexture
            Texture2D scaledTexture = new Texture2D(targetWidth, targetHeight);
            RenderTexture.active = rt;
            scaledTexture.ReadPixels(new Rect(0, 0, targetWidth, targetHeight), 0, 0);
            // Apply(true) also rebuilds the mipmaps that the trilinear filter and anisotropic
            // level set below rely on.
            scaledTexture.Apply(true);
            scaledTexture.wrapMode = TextureWrapMode.Repeat;
            scaledTexture.anisoLevel = 16;
            scaledTexture.filterMode = FilterMode.Trilinear;
            
            RenderTexture.active = null;
            Destroy(rt);
            // By default the source is destroyed, so callers must not use it after this call
            // unless they pass false.
            if (destroySource) {
                Destroy(texture);
            }

            return scaledTexture;
        }
        
        #endregion
    }
}
