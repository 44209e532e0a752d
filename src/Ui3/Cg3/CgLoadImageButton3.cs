/*
 * Lets the user pick an image, converts it to PNG and writes it into the project's media folder
 * under a fixed file name. The load button opens an asynchronous file dialog. Its completion
 * handler remembers the chosen folder in PlayerPrefs, writes the PNG, invokes the change callback
 * and triggers AutoSave. A second button opens the stored media file through Helpers3, and a
 * toggle reports whether the image is used.
 */
using System.Diagnostics;
using System.IO;
using Crosstales.Common.Util;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using VirtualStudio3.Base3;
using VirtualStudio3.Project3;
using static VirtualStudio3.Base3.Api3;

namespace VirtualStudio3.Ui3.Cg3
{
    public class CgLoadImageButton3 : MonoBehaviour
    {
        [SerializeField] private Button _buttonLoad;
        [SerializeField] private Button _buttonOpenInPreview;
        [SerializeField] private CgToggle3 _toggleUseImage;
        private UnityAction _onChange;
        /// <summary>
        /// The key is the same for every instance, so all load buttons share one remembered folder.
        /// </summary>
        private string _prefsKey = "cgLoadImagePath";

        private string _mediaFileName;

        public void Configure(string mediaFileName, bool use, string[] extensions, UnityAction onChange, UnityAction<bool> onUseChange)
        {
            _onChange = onChange;
            _mediaFileName = mediaFileName;

            _buttonLoad.onClick.RemoveAllListeners();
            _buttonLoad.onClick.AddListener(() =>
            {
                var path = "";
                
                if (PlayerPrefs.HasKey(_prefsKey))
                {
                    path = PlayerPrefs.GetString(_prefsKey);
                }

                // An empty saved folder, or one that no longer exists, falls back to the desktop.
                if (string.IsNullOrEmpty(path) || !Directory.Exists(path))
                {
                    path = System.Environment.GetFolderPath(
                        System.Environment.SpecialFolder.Desktop);
                }
                
                // The handler is attached before the dialog opens, so it is in place when the
                // asynchronous result arrives. It detaches itself, so each click handles one
                // result.
                Singleton<Crosstales.FB.FileBrowser>.Instance.OnOpenFilesComplete += OnOpenImageComplete;
                Singleton<Crosstales.FB.FileBrowser>.Instance.OpenSingleFileAsync( "Load Image", path, "", extensions);
            });

            _buttonOpenInPreview.onClick.RemoveAllListeners();
            _buttonOpenInPreview.onClick.AddListener(() =>
            {
                var openPath = Path.Combine(ProjectSystem3.currentProjectInfo.mediaPath, _mediaFileName);
                Helpers3.OpenInFileBrowser(openPath);
                UnityEngine.Debug.Log("Open Preview: " + openPath);
            });

            _toggleUseImage.Configure(use, onUseChange.Invoke);
        }

        private void OnOpenImageComplete(bool selected, string path, string[] paths)
        {
            // Unsubscribing comes before the empty-path check, so a cancelled dialog also detaches
            // the handler.
            Singleton<Crosstales.FB.FileBrowser>.Instance.OnOpenFilesComplete -= OnOpenImageComplete;
            
            // An empty path means nothing was chosen, so the folder, the file and the callbacks
            // are left untouched.
            if (string.IsNullOrEmpty(path)) return;

            var directoryName = Path.GetDirectoryName(path);
            PlayerPrefs.SetString(_prefsKey, directoryName);
            
            ConvertToPngAndSave(path);
            _onChange.Invoke();
            AutoSave();
        }

        private void ConvertToPngAndSave(string sourceFileName)
        {
            // The destination is always mediaPath plus the configured name, whatever the source
            // extension. A chosen JPG is therefore stored as PNG bytes under that name, replacing
            // the previous file.
            var destFileName = Path.Combine(ProjectSystem3.currentProjectInfo.mediaPath, _mediaFileName);
            var bytes = File.ReadAllBytes(sourceFileName);
            // The 2×2 size is only a starting size, because LoadImage resizes the texture to the
            // decoded image. Destroy releases the texture once its PNG bytes exist.
            var texture = new Texture2D(2, 2);
            texture.LoadImage(bytes);
            var png = texture.EncodeToPNG();
            Destroy(texture);
            File.WriteAllBytes(destFileName, png);
        }
    }
}
