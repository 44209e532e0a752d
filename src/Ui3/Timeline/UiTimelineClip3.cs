/*
 * Draws one clip on the timeline and ties it to the drag handler UiTimelineClipEvents3. Only the
 * clip uid is kept, and each method looks the clip up again through CompositionSystem3, so the
 * view follows the clip's current state. Selecting the clip turns on drag handling unless the clip
 * is locked, and drags are forwarded to Api3 calls that act on the selected clips. ApplyChanges
 * repositions and resizes the view and updates its status marks.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VirtualStudio3.Base3;
using VirtualStudio3.Composition3;
using VirtualStudio3.Media3;

namespace VirtualStudio3.Ui3.Timeline {
    public class UiTimelineClip3 : MonoBehaviour {
        [SerializeField] UiTimelineClipEvents3 _events;
        [SerializeField] RectTransform _rect;
        [SerializeField] TMP_Text _textName;
        [SerializeField] RawImage _icon;
        [SerializeField] GameObject _checkmark;
        [SerializeField] GameObject _checkmarkMisplaced;
        [SerializeField] GameObject _checkmarkNotActive;
        [SerializeField] GameObject _checkmarkLocked;
        [SerializeField] Button _buttonSelect;

        string _clipUid;

        /// <summary>
        /// Starts with drag handling off and every mark hidden. Initialize and ApplyChanges turn
        /// them on from the clip's state.
        /// </summary>
        private void Awake() {
            if (_events != null) {
                _events.enabled = false;
            }

            if (_checkmark != null) {
                _checkmark.SetActive(false);
            }

            if (_checkmarkMisplaced != null) {
                _checkmarkMisplaced.SetActive(false);
            }
            if (_checkmarkNotActive != null) {
                _checkmarkNotActive.SetActive(false);
            }
            if (_checkmarkLocked != null) {
                _checkmarkLocked.SetActive(false);
            }
        }

        public void Initialize(CompositionClip3 clip) {
            _clipUid = clip.uid;

            if (_buttonSelect != null) {
                _buttonSelect.onClick.AddListener(() => {
                    var selectedClip = CompositionSystem3.GetClipByUid(_clipUid);

                    // Moving to the last sibling draws this clip above neighbouring clips.
                    transform.SetAsLastSibling();

                    ClipSelection3.Select(selectedClip);

                    if (_events != null) {
                        if (selectedClip.clipParams.isLocked) {
                            _events.enabled = false;
                            _events.Clear();
                        }
                        else {
                            _events.enabled = true;
                            _events.Activate();
                        }
                    }

                    if (_checkmark != null) {
                        _checkmark.SetActive(selectedClip.isSelected);
                    }

                    // Once the clip is selected, the button stops reacting, which leaves clicks to
                    // the drag handler's OnPointerUp path.
                    _buttonSelect.enabled = false;
                });

                _buttonSelect.enabled = true;
            }

            ApplyChanges();
        }

        public void ApplyChanges() {
            var clip = CompositionSystem3.GetClipByUid(_clipUid);
            if (_checkmark != null) {
                _checkmark.SetActive(clip.isSelected);
            }
            if (_buttonSelect != null) {
                _buttonSelect.enabled = !clip.isSelected;
            }
            if (_events != null) {
                if (clip.isSelected == false) {
                    _events.enabled = false;
                    _events.Clear();
                }
                else {
                    _events.Activate();
                    _events.enabled = true;
                }
            }
            if (_buttonSelect != null) {
                _buttonSelect.enabled = !clip.isSelected;
            }
            if (_checkmark != null) {
                _checkmark.SetActive(clip.isSelected);
            }

            _textName.text = clip.clipParams.name;
            // Position and width scale frames by UiTimeline3.pixelsPerFrame. With startFrame 60,
            // duration 30 and 2 pixels per frame, the clip sits at x 120 and is 60 wide. Markers
            // keep their prefab width.
            _rect.anchoredPosition = Vector2.right * (clip.clipParams.startFrame * UiTimeline3.pixelsPerFrame);
            if (clip.clipType != CompositionClipType3.Marker)
                _rect.sizeDelta = new Vector2(clip.clipParams.duration * UiTimeline3.pixelsPerFrame, _rect.sizeDelta.y);

            // Misplaced clips are drawn above the others.
            if (clip.isMisplaced == true) {
                transform.SetAsLastSibling();
            }

            if (_checkmarkMisplaced != null) {
                _checkmarkMisplaced.SetActive(clip.isMisplaced);
            }
            if (_checkmark != null) {
                _checkmark.SetActive(clip.isSelected);
            }

            if (_checkmarkNotActive != null) {
                _checkmarkNotActive.SetActive(!clip.clipParams.isActive);
            }
            if (_checkmarkLocked != null) {
                _checkmarkLocked.SetActive(clip.clipParams.isLocked);
            }

            // Runs after the selection block, so a locked clip has drag handling off even when it
            // is selected.
            if (clip.clipParams.isLocked && _events != null) {
                _events.enabled = false;
                _events.Clear();
            }

            // Only actor, display and overlay clips load an icon. Other types keep the texture
            // they already have.
            switch (clip.clipType) {
                case CompositionClipType3.Actor:
                case CompositionClipType3.Display:
                case CompositionClipType3.Overlay:
                    _icon.texture = MediaImporter3.LoadIcon(clip.mediaParams.iconPath);
                    break;
            }
        }

        public void OnBeginDrag(UiTimelineClipEvents3.DragTarget3 dragTarget) {

        }

        /// <summary>
        /// deltaFrames is the whole-frame step since the previous call, and the target picks which
        /// Api3 drag call receives it.
        /// </summary>
        public void OnDrag(UiTimelineClipEvents3.DragTarget3 dragTarget, int deltaFrames) {
            if (dragTarget == UiTimelineClipEvents3.DragTarget3.Clip) {
                Api3.SelectedClips_DragMoveClip(deltaFrames);
            }
            if (dragTarget == UiTimelineClipEvents3.DragTarget3.Start) {
                Api3.SelectedClips_DragMoveStart(deltaFrames);
            }
            if (dragTarget == UiTimelineClipEvents3.DragTarget3.End) {
                Api3.SelectedClips_DragMoveEnd(deltaFrames);
            }
        }

        public void OnEndDrag(UiTimelineClipEvents3.DragTarget3 dragTarget) {
            Api3.OnEndDragClips();
        }

        /// <summary>
        /// Reached on a click that did not turn into a drag, and selects this clip.
        /// </summary>
        public void OnPointerUp() {
            ClipSelection3.Select(CompositionSystem3.GetClipByUid(_clipUid));
        }
    }

}
