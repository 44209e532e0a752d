/*
 * Defines the stored description of one media item, plus a MonoBehaviour entry point for media
 * pool setup and the import dialogs. Initialize runs the file handler's setup and then calls
 * onFinish synchronously, so callers continue in the same call. Each dialog method opens a file
 * browser for its media type and passes the chosen path to the matching import method. A null or
 * empty path is ignored.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using VirtualStudio3.Base3;
using VirtualStudio3.Composition3;
using VirtualStudio3.Project3;

namespace VirtualStudio3.Media3
{
    public class MediaPoolItem3
    {
        public MediaType3 type;
        public string uid;
        public string customName;
        public string originalFilePath;
        public string fileName;
        public float fileSize;
        public Vector2Int size;
        public float fps;
        public string format;
        /// <summary>
        /// These two fields exist only at runtime: serializers that honour NonSerialized skip them,
        /// so the icon and the selection flag must be rebuilt after loading.
        /// </summary>
        [NonSerialized] public Texture2D icon;
        [NonSerialized] public bool isSelected;
        public float durationSeconds;
        public int durationFrames;

        // Image only
        public int width;
        public int height;

        // Video only
        public int inFrame = -1;
        public int outFrame = -1;

        // Audio only
        public float audioVolume = 1;
    }

    public class MediaPool3 : MonoBehaviour
    {
        /// <summary>
        /// Shared thumbnail size of 310 by 174, close to 16:9 (310 / 174 ≈ 1.78).
        /// </summary>
        public static Vector2Int thumbnailSize = new Vector2Int(310, 174);

        private static MediaPool3 _instance;

        #region Unity API

        private void Awake()
        {
            _instance = this;
        }

        private void OnDestroy()
        {
            _instance = null;
        }

        #endregion

        public static void Initialize(UnityAction onFinish)
        {
            MediaFileHandler3.Initialize();
            onFinish.Invoke();
        }

        public static void ImportImageDialog()
        {
            MediaImporter3.OpenFileBrowser(MediaType3.Image, path =>
            {
                if (string.IsNullOrEmpty(path)) return;
                ImportImage(path);
            });
        }

        public static void ImportVideoDialog()
        {
            MediaImporter3.OpenFileBrowser(MediaType3.Video, path =>
            {
                if(string.IsNullOrEmpty(path)) return;
                ImportVideo(path);
            });
        }

        public static void ImportAudioDialog()
        {
            Debug.Log("<color=red>ImportAudioDialog() not implemented yet</color>");
        }

        #region Importing

        private static void ImportImage(string path)
        {

        }

        private static void ImportVideo(string path)
        {

        }

        #endregion
    }
}
