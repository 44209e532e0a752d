/*
 * Edits a project's name and description in a shared panel and hands the edited object to a save
 * callback. Open fills the fields, or blanks them when clearInputs is true, and rewires the save
 * button on every call. The panel hides only after a successful save.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using VirtualStudio3.Project3;

namespace VirtualStudio3.Ui3.Overlays
{
    public class UiEditProjectInfo3 : MonoBehaviour
    {
        private static UiEditProjectInfo3 _instance;
        
        [SerializeField] GameObject    _viewport;
        [SerializeField] TMP_InputField _inputName;
        [SerializeField] TMP_InputField _inputInfo;
        [SerializeField] Button        _buttonSave;

        private void Awake()
        {
            _instance = this;
            _viewport.SetActive(false);
        }

        private void OnDestroy()
        {
            _instance = null;
        }

        public static void Open(ProjectInfo3 projectInfo, UnityAction<ProjectInfo3> onSave, bool clearInputs)
        {
            _instance._viewport.SetActive(true);
            _instance._inputName.text = clearInputs ? "" : projectInfo.name;
            _instance._inputInfo.text = clearInputs ? "" : projectInfo.info;
            // Old listeners are removed, so an earlier project's save callback can't fire.
            _instance._buttonSave.onClick.RemoveAllListeners();
            _instance._buttonSave.onClick.AddListener(()=>
            {
                // An empty name shows a message and keeps the panel open; nothing is written.
                if (string.IsNullOrEmpty(_instance._inputName.text))
                {
                    UiDialog3.Open("Please enter a name for your project.", "Ok");
                    return;
                }
                // The ProjectInfo3 passed to Open is changed in place before it is handed to
                // onSave.
                projectInfo.name = _instance._inputName.text;
                projectInfo.info = _instance._inputInfo.text;
                onSave.Invoke(projectInfo);
                _instance._viewport.SetActive(false);
            });
        }
    }
}
