/*
 * Fills one row of a project list, either from a downloadable bundle or from a locally stored
 * project, and reports clicks to the owning list along with the row itself. The row only shows or
 * hides its own checkmark; the owner clears the other rows.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using VirtualStudio3.Project3;

namespace VirtualStudio3.Ui3.Project
{
    public class UiProjectViewItem3 : MonoBehaviour
    {
        [SerializeField] Button _buttonSelect;
        [SerializeField] RawImage _rawImageIcon;
        [SerializeField] TMP_Text _textName;
        [SerializeField] TMP_Text _textInfo;
        [SerializeField] GameObject _checkmark;

        public void Initialize(ProjectBundleInfo3 bundleInfo, UnityAction<ProjectBundleInfo3, UiProjectViewItem3> onSelect)
        {
            // A listener is added on every call, so each row should be initialized once.
            _buttonSelect.onClick.AddListener(() =>
            {
                onSelect.Invoke(bundleInfo, this);
            });
            _rawImageIcon.texture = bundleInfo.icon;
            _textName.text = bundleInfo.name;
            // Bundle sizes show in megabytes with one decimal, e.g. 12.34 reads "Size: 12.3 MB".
            _textInfo.text = "Size: " + bundleInfo.bundleMegabytes.ToString("f1") + " MB";
            _checkmark.SetActive(false);
        }

        public void Initialize(ProjectInfo3 projectInfo, System.Action<ProjectInfo3,UiProjectViewItem3> onSelect)
        {
            _buttonSelect.onClick.AddListener(() =>
            {
                onSelect(projectInfo, this);
            });
            // The icon of a local project is loaded through ProjectsFileManager3, not read from
            // the info object.
            _rawImageIcon.texture = ProjectsFileManager3.LoadProjectIcon(projectInfo);
            _textName.text = projectInfo.name;
            // Local projects show gigabytes with two decimals, e.g. 1.234 reads "Size: 1.23 GB".
            _textInfo.text = "Size: " + projectInfo.projectGigaBytes.ToString("f2") + " GB";
            _checkmark.SetActive(false);
        }

        public void Select(bool active)
        {
            _checkmark.SetActive(active);
        }
    }
}
