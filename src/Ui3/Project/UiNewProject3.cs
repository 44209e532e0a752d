/*
 * Shows a panel for starting a new project from a saved template, saving the current project as a
 * template, and setting the new project's duration. The static Open methods reach the panel
 * through _instance, which Awake sets, then rebuild the template rows and reload the duration
 * fields. Each template row gets a load button and a delete button, each behind a confirmation
 * dialog, and loading passes the row's uid with _defaultDurationFrames. The three duration fields
 * keep _min, _sec and _frm in step with _defaultDurationFrames, which keeps its value between
 * openings.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VirtualStudio3.Base3;
using VirtualStudio3.Project3;
using VirtualStudio3.Timing3;

namespace VirtualStudio3.Ui3.Project {
    public class UiNewProject3 : MonoBehaviour {
        static UiNewProject3 _instance;
        [SerializeField] GameObject _viewport;
        [SerializeField] Button _buttonSaveTemplate;
        [SerializeField] Button _buttonClose;
        [SerializeField] TMP_InputField _inputTemplateName;
        [SerializeField] TMP_InputField _inputMin;
        [SerializeField] TMP_InputField _inputSec;
        [SerializeField] TMP_InputField _inputFrm;
        [SerializeField] TMP_Text _textFrames;
        [SerializeField] GameObject _template;

        List<GameObject> _items = new List<GameObject>();
        /// <summary>
        /// Frame count handed to LoadTemplate. It starts at 900 and is replaced whenever a duration
        /// field is edited, so an edited value carries into the next opening.
        /// </summary>
        int _defaultDurationFrames = 900;

        int _min;
        int _sec;
        int _frm;

        private void Awake() {
            _instance = this;

            _buttonSaveTemplate.onClick.AddListener(() => {
                ProjectSystem3.SaveCurrentProjectAsTemplate(_inputTemplateName.text);
            });
            _buttonClose.onClick.AddListener(Close);
            _template.SetActive(false);

            ApiEvents3.onTemplatesChanged.AddListener(BuildTemplatesList);

            // Hides the panel at startup, so it is shown only through Open or OpenForced.
            Close();
        }

        private void OnDestroy() {
            ApiEvents3.onTemplatesChanged.RemoveListener(BuildTemplatesList);
        }

        public static void Open() {
            _instance._viewport.SetActive(true);
            _instance.BuildTemplatesList();
            _instance.ConfigureDurationInput();
        }

        public static void OpenForced() {
            _instance._viewport.SetActive(true);
            _instance.BuildTemplatesList();
            _instance.ConfigureDurationInput();
        }

        void Close() {
            _viewport.SetActive(false);
        }

        void BuildTemplatesList() {
            // Rows built on an earlier pass are held in _items and handed to ClearAll before new
            // rows are made from the current template list.
            _items.ClearAll();

            // Each key is a template uid and its value is the label shown on the row. C# foreach
            // gives each iteration its own templateUid, so every button closure keeps the uid of
            // its own row.
            foreach (var templateUid in ProjectSystem3.GetTemplatesList().templates.Keys) {
                var item = Instantiate(_template, _template.transform.parent);
                item.SetActive(true);
                _items.Add(item);

                item.transform.Find("Label").GetComponent<TMP_Text>().text = ProjectSystem3.GetTemplatesList().templates[templateUid];

                item.GetComponent<Button>().onClick.AddListener(delegate () {
                    // The first callback runs on confirm and loads the template with the duration
                    // currently set in the fields. The second runs on cancel and does nothing.
                    Overlays.UiDialog3.Open("Do you really want to create a new project?\nUnsaved changes will be lost.", "Create Project", () => {
                        ProjectSystem3.LoadTemplate(templateUid, _defaultDurationFrames);
                        Close();
                    }, () => {
                        return;
                    });
                });

                item.transform.Find("Icon").GetComponent<RawImage>().texture = ProjectSystem3.LoadTemplateIcon(templateUid);

                item.transform.Find("Button Delete").GetComponent<Button>().onClick.AddListener(delegate () {
                    Overlays.UiDialog3.Open("Do you really want to delete the template \"" + ProjectSystem3.GetTemplatesList().templates[templateUid] + "\"?", "Delete", () => {
                        // The row is not removed here. BuildTemplatesList is subscribed to
                        // onTemplatesChanged in Awake and redraws the list when that event fires.
                        ProjectSystem3.DeleteTemplate(templateUid);
                    }, () => {
                        return;
                    });
                });
            }
        }

        void ConfigureDurationInput() {
            Helpers3.FormatTime(_defaultDurationFrames, TimeBase3.frameRate, out _min, out _sec, out _frm);

            // Clears the handlers from an earlier opening, so each call leaves one handler per
            // field.
            _inputMin.onEndEdit.RemoveAllListeners();
            _inputSec.onEndEdit.RemoveAllListeners();
            _inputFrm.onEndEdit.RemoveAllListeners();

            _inputMin.text = _min.ToString("D2");
            _inputSec.text = _sec.ToString("D2");
            _inputFrm.text = _frm.ToString("D2");

            _textFrames.text = "(" + _defaultDurationFrames + " frames @ " + TimeBase3.frameRate + " fps)";

            // Each handler reparses only its own field and combines it with the cached values of
            // the other two. A failed parse leaves 0, and minutes are clamped to 0–59, so typing
            // 75 shows "59" and typing "x" shows "00".
            _inputMin.onEndEdit.AddListener((string a) => {
                int.TryParse(_inputMin.text, out _min);
                _min = Mathf.Clamp(_min, 0, 59);
                _defaultDurationFrames = Helpers3.ParseTime(_min, _sec, _frm, TimeBase3.frameRate);
                _inputMin.text = _min.ToString("D2");
                _textFrames.text = "(" + _defaultDurationFrames + " frames @ " + TimeBase3.frameRate + " fps)";
            });
            _inputSec.onEndEdit.AddListener((string a) => {
                int.TryParse(_inputSec.text, out _sec);
                _sec = Mathf.Clamp(_sec, 0, 59);
                _defaultDurationFrames = Helpers3.ParseTime(_min, _sec, _frm, TimeBase3.frameRate);
                _inputSec.text = _sec.ToString("D2");
                _textFrames.text = "(" + _defaultDurationFrames + " frames @ " + TimeBase3.frameRate + " fps)";
            });
            _inputFrm.onEndEdit.AddListener((string a) => {
                int.TryParse(_inputFrm.text, out _frm);
                // Frames stay below one second's worth, so at 25 fps an entry of 30 becomes 24.
                _frm = Mathf.Clamp(_frm, 0, TimeBase3.frameRate - 1);
                _defaultDurationFrames = Helpers3.ParseTime(_min, _sec, _frm, TimeBase3.frameRate);
                _inputFrm.text = _frm.ToString("D2");
                _textFrames.text = "(" + _defaultDurationFrames + " frames @ " + TimeBase3.frameRate + " fps)";
            });
        }
    }

}
