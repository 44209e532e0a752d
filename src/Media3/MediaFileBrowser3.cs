/*
 * Opens the file picker asynchronously and passes the picked path to a single callback from the
 * caller. A scene instance must exist, because its Start attaches the completion handler to the
 * shared FileBrowser. OpenFileAsync stores the callback, and the completion handler delivers it
 * once and then clears it.
 */
using Crosstales.Common.Util;
using UnityEngine.Events;
using UnityEngine;
using Crosstales.FB;

namespace VirtualStudio3.Media3
{
    public class MediaFileBrowser3 : MonoBehaviour
    {
        private const string _lastImportImageKey = "_lastImportDirectory";
        private const string _lastImportVideoKey = "_lastImportVideo";

        /// <summary>
        /// Only one callback can be pending. Calling OpenFileAsync again before the first completes
        /// replaces the earlier callback, which then never runs.
        /// </summary>
        private static UnityAction<string> _onFileSelect;

        void Start()
        {
            Singleton<FileBrowser>.Instance.OnOpenFilesComplete += OnOpenFilesComplete;
        }

        void OnDestroy()
        {
            Singleton<FileBrowser>.Instance.OnOpenFilesComplete -= OnOpenFilesComplete;
        }

        public static void OpenFileAsync(string title, string directory, string[] extensions,
            UnityAction<string> onFileSelect)
        {
            _onFileSelect = onFileSelect;
            Singleton<FileBrowser>.Instance.OpenFilesAsync(title, directory, "", false, extensions);
        }

        private static void OnOpenFilesComplete(bool selected, string singleFile, string[] files)
        {
            if (_onFileSelect == null) return;
            // This runs whether or not selected is true. Clearing the callback afterwards makes
            // any later completion do nothing until a new request is made.
            _onFileSelect(singleFile);
            _onFileSelect = null;
        }
    }
}
