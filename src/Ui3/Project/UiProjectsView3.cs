/*
 * Lists the locally stored projects sorted by name and lets the user open, delete, archive or
 * duplicate the selected one. BuildView recreates one row per project from a hidden template. When
 * the saved init info records a selected project, BuildView selects that project again. Selecting
 * a row stores its uid with ScenesHandler3, so the choice survives a rebuild; deleting a project
 * resets that record. Every button action reads _selectedProjectInfo, which stays null until a row
 * is selected.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VirtualStudio3.Project3;
using VirtualStudio3.Scenes3;
using VirtualStudio3.Ui3.Overlays;

namespace VirtualStudio3.Ui3.Project
{
    public class UiProjectsView3 : MonoBehaviour
    {
        [SerializeField] GameObject _itemTemplate;
        [SerializeField] CanvasGroup _canvasButton;
        [SerializeField] Button _buttonLoad;
        [SerializeField] Button _buttonRemove;
        [SerializeField] Button _buttonArchive;
        [SerializeField] Button _buttonDuplicate;
        [SerializeField] TMP_Text _textInfo;

        int _itemCount;
        private List<UiProjectViewItem3> _items = new List<UiProjectViewItem3>();
        /// <summary>
        /// Set by OnSelect and cleared after a deletion.
        /// </summary>
        private ProjectInfo3 _selectedProjectInfo;

        private void Awake()
        {
            _itemTemplate.SetActive(false);

            // The canvas group stays enabled until a selection is made; OnSelect disables it.
            _canvasButton.enabled = true;
            _buttonLoad.onClick.AddListener(OpenProject);
            _buttonRemove.onClick.AddListener(RemoveProject);
            _buttonArchive.onClick.AddListener(ArchiveProject);
            _buttonDuplicate.onClick.AddListener(DuplicateProject);
        }

        private void DuplicateProject()
        {
            // Duplicating adds a project, so the list is rebuilt; archiving does not rebuild.
            ProjectsFileManager3.DuplicateProject(_selectedProjectInfo);
            BuildView();
        }

        private void ArchiveProject()
        {
            ProjectsFileManager3.ArchiveProject(_selectedProjectInfo);
        }

        private void OpenProject()
        {
            Debug.Log("Open Project: " + _selectedProjectInfo.name);

            // Hands the project path to the editor scene through InitInfo with the OpenProject
            // command.
            ScenesHandler3.LoadEditor(new InitInfo
            {
                command = InitCommand.OpenProject,
                path    = _selectedProjectInfo.path
            });
        }

        private void RemoveProject()
        {
            // Deletion happens only in the submit callback; the empty cancel callback still makes
            // the dialog show its cancel button.
            UiDialog3.Open("Do you really want to delete the project \"" + _selectedProjectInfo.name + "\"?\nAll data will be lost.",
                "Delete Project",
                () =>
                {
                    ProjectsFileManager3.RemoveProject(_selectedProjectInfo);
                    BuildView();
                    // Clears the stored selection, so later rebuilds don't try to reselect the
                    // deleted project.
                    ScenesHandler3.SaveInitInfo(new InitInfo
                    {
                        uid     = "",
                        command = InitCommand.None
                    });
                    _selectedProjectInfo = null;
                    _canvasButton.enabled = true;
                },
                () =>
                {
                }
            );
        }

        public void Initialize()
        {
            BuildView();
        }

        private void BuildView()
        {
            ClearItems();

            var initInfo = ScenesHandler3.GetInitInfo();
            var projects = ProjectsFileManager3.ReadProjects();
            // The ordinal comparison is case-sensitive, so "Zoo" sorts before "apple" because
            // uppercase letters have lower code values.
            projects.Sort((x,y) => string.CompareOrdinal(x.name, y.name));

            foreach (var projectInfo in projects)
            {
                var go = Instantiate(_itemTemplate, _itemTemplate.transform.parent);
                go.SetActive(true);
                var item = go.GetComponent<UiProjectViewItem3>();
                _items.Add(item);
                item.Initialize(projectInfo, OnSelect);
                // Restores the selection stored by OnSelect; a matching uid under any other
                // command selects nothing.
                if (projectInfo.uid == initInfo.uid && initInfo.command == InitCommand.SelectProject)
                {
                    OnSelect(projectInfo, item);
                }
            }
        }

        private void OnSelect(ProjectInfo3 projectInfo, UiProjectViewItem3 item)
        {
            Debug.Log("OnSelect: " + projectInfo.name);
            _selectedProjectInfo = projectInfo;

            foreach (var projectViewItem3 in _items)
            {
                projectViewItem3.Select(false);
            }
            item.Select(true);
            _textInfo.text = projectInfo.info;

            // _selectedProjectInfo was just set from a row, so this disables the canvas group
            // component and its settings stop applying.
            _canvasButton.enabled = _selectedProjectInfo == null;

            // Saves the choice so BuildView can reselect it on a later rebuild.
            ScenesHandler3.SaveInitInfo(new InitInfo
            {
                uid     = projectInfo.uid,
                command = InitCommand.SelectProject
            });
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
