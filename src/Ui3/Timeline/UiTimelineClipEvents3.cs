/*
 * Turns pointer input over a timeline clip into edge highlights and frame-step drags. While the
 * clip is hovered and not pressed, each Update picks the drag target from the mouse position. A
 * press records the mouse x, and moving more than 2 units starts a drag that keeps that target
 * until release. During the drag, pixel movement becomes whole frames, with the fractional rest
 * carried over, and each step goes to UiTimelineClip3.OnDrag. A release without a drag counts as a
 * click.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace VirtualStudio3.Ui3.Timeline {
    public class UiTimelineClipEvents3 : MonoBehaviour, IPointerEnterHandler, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler, IDragHandler {
        [SerializeField] GameObject _checkMarkClip;
        [SerializeField] GameObject _checkMarkStart;
        [SerializeField] GameObject _checkMarkEnd;

        [SerializeField] bool _canDragStart = true;
        [SerializeField] bool _canDragEnd = true;

        readonly float _dragEdgeWidth = 20f;
        /// <summary>
        /// Filled by GetWorldCorners in the order bottom-left, top-left, top-right, bottom-right,
        /// so [3].x minus [0].x is the width.
        /// </summary>
        readonly Vector3[] _worldCorners = new Vector3[4];
        readonly float _dragDistance = 2f;

        public enum DragTarget3 {
            Start,
            End,
            Clip
        }

        UiTimelineClip3 _uiClip;
        RectTransform _rect;
        DragTarget3 _dragTarget;
        float _width;

        bool _entered;
        bool _down;
        bool _drag;
        float _dragDelta;
        float _lastDragDelta;
        /// <summary>
        /// Fraction of a frame left over from rounding. It is added to the next step and reset on
        /// release.
        /// </summary>
        float _frameDragOverhead;

        float _clickPosition;

        private void Awake() {
            _uiClip = GetComponent<UiTimelineClip3>();
            _rect = GetComponent<RectTransform>();

            _checkMarkStart.SetActive(false);
            _checkMarkEnd.SetActive(false);
            _checkMarkClip.SetActive(false);
        }

        private void Update() {
            if (_entered == true && _down == false) {
                _dragTarget = ComputeDragTarget();

                _checkMarkStart.SetActive(_dragTarget == DragTarget3.Start);
                _checkMarkEnd.SetActive(_dragTarget == DragTarget3.End);
            }

            if (_down == true && _drag == false) {
                _dragDelta = _clickPosition - Input.mousePosition.x;

                if (Mathf.Abs(_dragDelta) > _dragDistance) {
                    _uiClip.OnBeginDrag(_dragTarget);
                    _drag = true;
                }
            }

            if (_drag == true) {
                _dragDelta = Input.mousePosition.x - _clickPosition;

                // Skips the frame while the delta stays within one unit of the last applied delta.
                if (Math.Abs(_dragDelta - _lastDragDelta) < 1f) {
                    return;
                }

                _lastDragDelta = _dragDelta;

                // Resetting the reference point makes each delta relative to the previous step
                // rather than to the press.
                _clickPosition = Input.mousePosition.x;

                // At 4 pixels per frame, a 10-unit move gives 2.5, which RoundToInt takes to 2,
                // leaving 0.5. A following 6-unit move gives 1.5 + 0.5 = 2 with nothing left over.
                float deltaFrames = (_dragDelta / UiTimeline3.pixelsPerFrame) + _frameDragOverhead;

                int deltaFrame = Mathf.RoundToInt(deltaFrames);

                _frameDragOverhead = deltaFrames - deltaFrame;

                _uiClip.OnDrag(_dragTarget, deltaFrame);
            }
        }

        public void OnPointerEnter(PointerEventData eventData) {
            if (_drag == true) {
                return;
            }

            Activate();
        }

        public void OnPointerDown(PointerEventData eventData) {
            _clickPosition = Input.mousePosition.x;
            _down = true;
        }

        public void OnPointerUp(PointerEventData eventData) {
            if (_drag == false) {
                _uiClip.OnPointerUp();
            }
            else {
                _rect.GetWorldCorners(_worldCorners);
                _width = _worldCorners[3].x - _worldCorners[0].x;

                _uiClip.OnEndDrag(_dragTarget);
            }

            _down = false;
            _drag = false;
            _frameDragOverhead = 0f;
        }

        public void OnPointerExit(PointerEventData eventData) {
            // Leaving the clip mid-drag is ignored, so the drag and its marks continue.
            if (_drag == true) {
                return;
            }

            this.Clear();
        }

        public void Clear() {
            _entered = false;

            _checkMarkStart.SetActive(false);
            _checkMarkEnd.SetActive(false);
            _checkMarkClip.SetActive(false);
        }

        public void Activate() {
            _rect.GetWorldCorners(_worldCorners);
            _width = _worldCorners[3].x - _worldCorners[0].x;

            _checkMarkClip.SetActive(true);

            _entered = true;
        }

        /// <summary>
        /// Clips at most 25 units wide are treated as a single edge, which is End when allowed. For
        /// a 100-wide clip, a mouse 10 units in selects Start, 85 units in selects End, and 50
        /// units in moves the whole clip.
        /// </summary>
        DragTarget3 ComputeDragTarget() {
            if (_canDragStart == true || _canDragEnd == true) {
                if (_width <= _dragEdgeWidth + 5f) {
                    return _canDragEnd == true ? DragTarget3.End : DragTarget3.Start;
                }

                var mousePos = Input.mousePosition.x - _worldCorners[0].x;

                if (_canDragStart == true && mousePos <= _dragEdgeWidth) {
                    return DragTarget3.Start;
                }
                else if (_canDragEnd == true && _width - _dragEdgeWidth <= mousePos) {
                    return DragTarget3.End;
                }
            }

            return DragTarget3.Clip;
        }

        /// <summary>
        /// Movement is read from Input.mousePosition in Update, so this handler does nothing.
        /// </summary>
        public void OnDrag(PointerEventData eventData) {
            return;
        }
    }

}
