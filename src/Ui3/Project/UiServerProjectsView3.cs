/*
 * Lists project bundles published in a remote database, then downloads and imports the selected
 * one and opens the editor with it. Initialize clears the rows, shows the spinner and requests the
 * database named by databaseOption. BuildView then fetches every bundle icon, and the rows are
 * created only after all icon callbacks have arrived, in database order. Loading a bundle reports
 * progress through UiDownloadProgress3, imports the downloaded file through ProjectsFileManager3
 * and starts the editor with the serialized command and the imported path. A failure at either
 * stage hides the indicator and shows a dialog.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VirtualStudio3.Project3;
using VirtualStudio3.Scenes3;
using VirtualStudio3.Ui3.Overlays;

namespace VirtualStudio3.Ui3.Project
{
    public class UiServerProjectsView3 : MonoBehaviour
    {
        [SerializeField] GameObject _itemTemplate;
        [SerializeField] CanvasGroup _canvasButton;
        [SerializeField] Button _buttonLoad;
        [SerializeField] TMP_Text _textInfo;
        /// <summary>
        /// Command given to the editor after an import; it is set in the inspector.
        /// </summary>
        [SerializeField] InitCommand _editorCommand;
        /// <summary>
        /// Passed unchanged to DownloadBundlesDb to choose which database is requested.
        /// </summary>
        public string databaseOption;

        /// <summary>
        /// Number of icon downloads still outstanding for the current list.
        /// </summary>
        int _itemCount;
        private List<UiProjectViewItem3> _items = new List<UiProjectViewItem3>();
        private ProjectBundleInfo3 _selectedBundleInfo;

        private void Awake()
        {
            _itemTemplate.SetActive(false);

            _canvasButton.enabled = true;
            _buttonLoad.onClick.AddListener(LoadProjectBundle);
        }

        private void LoadProjectBundle()
        {
            Debug.Log("Load Bundle as project and open it: " + _selectedBundleInfo.bundleUrl);

            // Shows the progress bar at 0 before the first progress callback arrives.
            UiDownloadProgress3.DisplayProgress(0);
            Project3.DownloadHandler3.DownloadProjectBundle(_selectedBundleInfo,
                OnBundleLoadFinished, 
                OnBundleLoadProgress,
                OnBundleLoadError);
        }

        private void OnBundleLoadFinished(string tmpFilePath, ProjectBundleInfo3 bundleInfo)
        {
            // -1 hides the progress bar before the import starts.
            UiDownloadProgress3.DisplayProgress(-1);
            ProjectsFileManager3.ImportProjectBundleFromPath(tmpFilePath, bundleInfo, path =>
            {
                Debug.Log("<color=yellow><size=16>OPEN EDITOR WITH PROJECT HERE</size></color>");
                ScenesHandler3.LoadEditor(new InitInfo
                {
                    command = _editorCommand,
                    path    = path
                });
            });
        }

        private void OnBundleLoadError(string error)
        {
            UiDownloadProgress3.DisplayProgress(-1);
            UiDialog3.Open("Download error:\n" + error, "Dismiss");
        }

        private void OnBundleLoadProgress(float progress)
        {
            UiDownloadProgress3.DisplayProgress(progress);
        }

        public void Initialize()
        {
            ClearItems();
            UiSpinner3.SetActive(true);
            DownloadHandler3.DownloadBundlesDb(databaseOption, BuildView, OnDbLoadError);
        }

        private void OnDbLoadError(string error)
        {
            UiSpinner3.SetActive(false);
            UiDialog3.Open("Server error: Can't reach database.\nPlease check your internet connection.\n\n" + error, "Dismiss");
        }

        private void BuildView(List<ProjectBundleInfo3> bundlesList)
        {
            // One pending icon per bundle; for example, 3 bundles start the count at 3, and the
            // rows appear after the third icon callback.
            _itemCount = bundlesList.Count;
            // An empty database only hides the spinner; no rows are built.
            if (_itemCount == 0)
            {
                UiSpinner3.SetActive(false);
                return;
            }

            foreach (var bundleInfo in bundlesList)
            {
                DownloadHandler3.DownloadImage(bundleInfo.iconUrl, icon =>
                {
                    // The icon is stored on the bundle info so the row can show it when it is
                    // initialized.
                    bundleInfo.icon = icon;
                    OnItemLoaded(bundlesList);
                });
            }
        }

        private void OnItemLoaded(List<ProjectBundleInfo3> bundlesList)
        {
            _itemCount--;
            // Rows are built when the pending count reaches zero; until then the spinner stays
            // visible.
            if (_itemCount <= 0)
            {
                foreach (var bundleInfo in bundlesList)
                {
                    var go = Instantiate(_itemTemplate, _itemTemplate.transform.parent);
                    go.SetActive(true);
                    var item = go.GetComponent<UiProjectViewItem3>();
                    _items.Add(item);
                    item.Initialize(bundleInfo, OnSelect);
                }
                UiSpinner3.SetActive(false);
            }
        }

        private void OnSelect(ProjectBundleInfo3 bundleInfo, UiProjectViewItem3 item)
        {
            _selectedBundleInfo = bundleInfo;

            foreach (var viewItem3 in _items)
            {
                viewItem3.Select(false);
            }
            item.Select(true);
            _textInfo.text = bundleInfo.info;

            Debug.Log("OnSelect: " + bundleInfo.name);
            // The selection was just set from a row's bundle, so this disables the canvas group
            // component and its settings stop applying.
            _canvasButton.enabled = _selectedBundleInfo == null;
        }

        private void ClearItems()
        {
            foreach (var item in _items)
            {
                Destroy(item.gameObject);
            }
            _items.Clear();

            _textInfo.text = "";
        }
    }
}
