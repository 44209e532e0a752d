/*
 * Hosts the project manager screen, where a button selection picks one of five panels and a button
 * opens a file browser to import a project archive. Selection indices are cast straight to
 * PMState3, so the order of the selection's buttons must match the enum order. OpenPanel shows the
 * matching panel and initializes its view. Choosing NewProject opens the project info editor,
 * whose confirm callback creates the project and returns to UserProjects.
 */
using System.Diagnostics;
using UnityEngine;
using UnityEngine.UI;
using VirtualStudio3.Base3;
using VirtualStudio3.Project3;
using VirtualStudio3.Ui3.Cg3;
using VirtualStudio3.Ui3.Overlays;

namespace VirtualStudio3.Ui3.Project {
    public class UiProjectsManager3 : MonoBehaviour {
        [SerializeField] CgButtonSelection3 _selection;
        [SerializeField] GameObject _panelNewProject;
        [SerializeField] GameObject _panelUserProjects;
        [SerializeField] GameObject _panelTutorials;
        [SerializeField] GameObject _panelProjectTemplates;
        [SerializeField] GameObject _panelUserTemplates;
        [SerializeField] Button _buttonShowInFinder;
        [SerializeField] Button _buttonImportArchive;

        /// <summary>
        /// Key under which the last import directory is stored, and from which it is read back so
        /// the file browser opens there.
        /// </summary>
        string _lastImportKey = "_lastArchiveImportDirectory";

        private void Awake() {
            _selection.onValueChanged.AddListener((int index) => {
                OpenPanel((PMState3)index);
            });

            _buttonShowInFinder.onClick.AddListener(() => {
                Helpers3.OpenInFileBrowser(ProjectsFileManager3.userProjectsPath);
            });

            _buttonImportArchive.onClick.AddListener(() => {
                // The handler is attached just before the asynchronous dialog opens and removes
                // itself when it runs, so one completion is handled per click.
                Crosstales.Common.Util.Singleton<Crosstales.FB.FileBrowser>.Instance.OnOpenFilesComplete += OnOpenArchiveComplete;

                var exts = new[] {
                    ProjectsFileManager3.archiveExtension
                };

                string lastPath = Helpers3.ReadDirectoryFromPrefs(_lastImportKey);

                Crosstales.Common.Util.Singleton<Crosstales.FB.FileBrowser>.Instance.OpenFilesAsync("Import Archive", lastPath, "", false, exts);
            });
        }

        void OnOpenArchiveComplete(bool selected, string singlePath, string[] multiPaths) {
            Crosstales.Common.Util.Singleton<Crosstales.FB.FileBrowser>.Instance.OnOpenFilesComplete -= OnOpenArchiveComplete;

            // An empty path means nothing was chosen, so the stored directory and the shown panel
            // stay as they were.
            if (string.IsNullOrEmpty(singlePath)) {
                return;
            }

            Helpers3.SaveDirectoryToPrefs(_lastImportKey, singlePath);

            ProjectsFileManager3.ImportProjectFromArchive(singlePath);

            OpenPanel(PMState3.UserProjects);
        }

        void Start() {
            _selection.value = (int)PMState3.UserProjects;
            OpenPanel(PMState3.UserProjects);

            // Caps the render rate at 30 frames per second.
            Application.targetFrameRate = 30;
        }

        /// <summary>
        /// Each panel is active only when its state matches, so for any of the five states exactly
        /// one panel is shown.
        /// </summary>
        void OpenPanel(PMState3 state) {
            _panelNewProject.SetActive(state == PMState3.NewProject);
            _panelUserProjects.SetActive(state == PMState3.UserProjects);
            _panelTutorials.SetActive(state == PMState3.Tutorials);
            _panelProjectTemplates.SetActive(state == PMState3.ProjectTemplates);
            _panelUserTemplates.SetActive(state == PMState3.UserTemplates);

            if (state == PMState3.NewProject) {
                UiEditProjectInfo3.Open(new ProjectInfo3(), projectInfo => {
                    // New projects start with a duration of 900 frames.
                    ProjectsFileManager3.CreateProject(projectInfo.name, projectInfo.info, 900);
                    _selection.value = (int)PMState3.UserProjects;
                    OpenPanel(PMState3.UserProjects);
                }, true);
            }

            if (state == PMState3.Tutorials) {
                _panelTutorials.GetComponent<UiServerProjectsView3>().Initialize();
            }

            if (state == PMState3.ProjectTemplates) {
                _panelProjectTemplates.GetComponent<UiServerProjectsView3>().Initialize();
            }

            if (state == PMState3.UserProjects) {
                _panelUserProjects.GetComponent<UiProjectsView3>().Initialize();
            }
        }
    }
}
