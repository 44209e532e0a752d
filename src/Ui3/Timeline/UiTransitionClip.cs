/*
 * Draws a transition on the timeline as a bar from its start frame to its end frame, showing the
 * start mark, the end mark, or both for a cross transition. Clicking it clears other selections,
 * marks this transition selected and opens it in the inspector. Draw must run first, since the
 * click uses the stored transition.
 */
using UnityEngine;
using UnityEngine.UI;
using VirtualStudio3.Base3;
using VirtualStudio3.Dve3;
using VirtualStudio3.Ui3.Inspector;

namespace VirtualStudio3.Ui3.Timeline {
    public class UiTransitionClip : MonoBehaviour {
        [SerializeField] RectTransform _rect;
        [SerializeField] GameObject _start;
        [SerializeField] GameObject _end;
        [SerializeField] Button _button;
        [SerializeField] public GameObject _checkmark;
        DveTransition3 _transition;

        private void Awake() {
            _button.onClick.AddListener(() => {
                Api3.Deselect();

                ApiEvents3.OnTransitionSelect();

                _checkmark.SetActive(true);
                _transition.isSelected = true;

                UiInspector3.OpenTransitionEditor(_transition);
            });

            _checkmark.SetActive(false);
        }

        public void Draw(DveTransition3 transition) {
            _transition = transition;

            _rect.anchoredPosition = Vector2.right * (_transition.startFrame * UiTimeline3.pixelsPerFrame);
            // With startFrame 30, endFrame 60 and 2 pixels per frame, the bar sits at x 60 and is
            // 60 wide.
            _rect.sizeDelta = new Vector2((_transition.endFrame - _transition.startFrame) * UiTimeline3.pixelsPerFrame, _rect.sizeDelta.y);

            _start.SetActive(_transition.type == DveTransitionType3.Start || _transition.type == DveTransitionType3.Cross);
            _end.SetActive(_transition.type == DveTransitionType3.End || _transition.type == DveTransitionType3.Cross);

            _checkmark.SetActive(_transition.isSelected);
        }
    }

}
