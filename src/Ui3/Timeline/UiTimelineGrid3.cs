/*
 * Draws the timeline ruler, with a labelled line every 30 frames and an unlabelled line every 5
 * frames between them. All lines go into a new copy of the group template, which replaces the
 * previous copy. Draw is static and uses _instance, which Awake sets.
 */
using TMPro;
using UnityEngine;
using VirtualStudio3.Project3;

namespace VirtualStudio3.Ui3.Timeline {
    public class UiTimelineGrid3 : MonoBehaviour {
        static UiTimelineGrid3 _instance;
        static readonly int _gridSubStep = 5;
        static readonly int _gridFrameStep = 30;

        [SerializeField] GameObject _lineTemplate;
        [SerializeField] GameObject _subTemplate;
        [SerializeField] GameObject _groupTemplate;

        static GameObject _linesGroup;

        private void Awake() {
            _instance = this;
            _lineTemplate.SetActive(false);
            _subTemplate.SetActive(false);
        }

        private void OnDestroy() {
            _instance = null;
        }

        void Start() {
            Draw();
        }

        public static void Draw() {
            if (_linesGroup != null) {
                Destroy(_linesGroup);
            }

            _linesGroup = Instantiate(_instance._groupTemplate, _instance._groupTemplate.transform.parent);

            // Lines sit at f times pixelsPerFrame and stop before the duration, so for 100 frames
            // the labels are 0, 30, 60 and 90.
            for (int f = 0; f < ProjectSystem3.currentProject.projectSettings.projectDurationFrames; f += _gridFrameStep) {
                var line = Instantiate(_instance._lineTemplate, _linesGroup.transform);
                line.SetActive(true);
                line.GetComponent<RectTransform>().anchoredPosition = Vector3.right * (f * UiTimeline3.pixelsPerFrame);
                line.transform.Find("Text").GetComponent<TMP_Text>().text = f.ToString();
            }
            for (int f = 0; f < ProjectSystem3.currentProject.projectSettings.projectDurationFrames; f += _gridSubStep) {
                // Skipping multiples of 30 keeps minor lines off the labelled ones, so 100 frames
                // get 16 minor lines.
                if (f % _gridFrameStep != 0) {
                    var line = Instantiate(_instance._subTemplate, _linesGroup.transform);
                    line.SetActive(true);
                    line.GetComponent<RectTransform>().anchoredPosition = Vector3.right * (f * UiTimeline3.pixelsPerFrame);
                }
            }
        }
    }

}
