/*
 * Shows a media file's name and flags it when no file with that name exists in the current
 * project's media folder. Its button hands the file to the system. On macOS player and editor it
 * uses the "open" command, and on the Windows player it uses Process.Start. On any other platform,
 * including the Windows editor, the click does nothing.
 */
using System.Diagnostics;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VirtualStudio3.Project3;

namespace VirtualStudio3.Ui3.Cg3
{
    public class CgMediaFile3 : MonoBehaviour
    {
        [SerializeField] private Button _buttonOpenInPreview;
        [SerializeField] private TMP_Text _textInfo;
        [SerializeField] private GameObject _fileNotFoundInfo;

        public void Configure(string filePath)
        {
            // Only the file name is kept, and the file is looked up in mediaPath, whatever
            // directory filePath named.
            var fileName = Path.GetFileName(filePath);
            _textInfo.text = fileName;

            var defaultPath = Path.Combine(ProjectSystem3.currentProjectInfo.mediaPath, fileName);
            // The existence check runs once per Configure, so a file added or removed later shows
            // only after the next call.
            _fileNotFoundInfo.SetActive(!File.Exists(defaultPath));
            
            _buttonOpenInPreview.onClick.RemoveAllListeners();
            _buttonOpenInPreview.onClick.AddListener(() =>
            {
                var openPath = Path.Combine(ProjectSystem3.currentProjectInfo.mediaPath, defaultPath);
                if (Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.OSXEditor)
                {
                    Process.Start(new ProcessStartInfo("open") { ArgumentList = { openPath } });
                    return;
                }
                if (Application.platform == RuntimePlatform.WindowsPlayer)
                {
                    Process.Start(openPath);
                }
            });
        }
    }
}
