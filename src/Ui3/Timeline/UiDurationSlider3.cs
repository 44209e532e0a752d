/*
 * Draggable end marker on the timeline that shows the project length in frames and lets the user
 * change it. Its x position is always the frame number times UiTimeline3.pixelsPerFrame. Zoom,
 * project load and duration change events re-place it and resync the float pixel position used
 * during a drag. Drag input reaches it through UiDurationSliderHandle3. When a drag ends, the
 * frame is clamped to 30..10000, written to the project settings, and announced through
 * Do_ChangeProjectDuration.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using TMPro;
using VirtualStudio3.Base3;
using VirtualStudio3.Project3;

namespace VirtualStudio3.Ui3.Timeline
{
    public class UiDurationSlider3 : MonoBehaviour
    {
        private RectTransform _rect;

        [SerializeField]
        private TMP_Text _textInfo;

        /// <summary>
        /// Used as the length only until a project loads and replaces it with the project's own
        /// value.
        /// </summary>
        private int _initDuration = 300;

        /// <summary>
        /// Unrounded pixel x that builds up from drag deltas, so moves smaller than one frame add
        /// up instead of being lost. Because it is in pixels, it must be recomputed whenever
        /// pixelsPerFrame changes.
        /// </summary>
        private float _position;
        private int _frame;

        private UnityAction _onTimelineZoom;
        private UnityAction _onProjectLoaded;
        private UnityAction<int> _onDurationChanged;

        private void Awake()
        {
            _rect = GetComponent<RectTransform>();

            _onTimelineZoom = () => {
                // Zoom keeps the frame and rescales the pixel position; frame 120 at 2 px per
                // frame is x 240, and after zooming to 4 px it becomes x 480.
                SetToFrame(_frame);
                _position = _frame * UiTimeline3.pixelsPerFrame;
            };
            _onProjectLoaded = () => {
                _initDuration = ProjectSystem3.currentProject.projectSettings.projectDurationFrames;
                SetToFrame(_initDuration);
                _position = _initDuration * UiTimeline3.pixelsPerFrame;
            };
            _onDurationChanged = duration => {
                SetToFrame(duration);
                _position = duration * UiTimeline3.pixelsPerFrame;
            };
            ApiEvents3.onTimelineZoom.AddListener(_onTimelineZoom);
            ApiEvents3.onProjectLoaded.AddListener(_onProjectLoaded);
            ApiEvents3.onDurationChanged.AddListener(_onDurationChanged);
        }

        private void OnDestroy()
        {
            ApiEvents3.onTimelineZoom.RemoveListener(_onTimelineZoom);
            ApiEvents3.onProjectLoaded.RemoveListener(_onProjectLoaded);
            ApiEvents3.onDurationChanged.RemoveListener(_onDurationChanged);
        }

        public void SetToFrame(int frame)
        {
            _frame = frame;
            // Negative frames become 0 here; the upper limit and the 30-frame minimum are applied
            // only when the drag ends.
            if(_frame < 0)
                _frame = 0;
            
            _textInfo.text = _frame.ToString();
            Vector2 p = _rect.anchoredPosition;
            p.x = _frame * UiTimeline3.pixelsPerFrame;
            _rect.anchoredPosition = p;
        }

        public void OnDrag(PointerEventData eventData)
        {
            _position += eventData.delta.x;
            // Rounds up to a whole frame; _position 241 at 2 px per frame gives 120.5, which
            // becomes frame 121.
            int frame = Mathf.CeilToInt(_position / UiTimeline3.pixelsPerFrame);

            SetToFrame(frame);
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            // A drag that stops at frame 12 is snapped to 30 before the value is stored, and a
            // drag past 10000 is snapped to 10000.
            SetToFrame(Mathf.Clamp(_frame, 30, 10000));
            ProjectSystem3.currentProject.projectSettings.projectDurationFrames = _frame;
            ApiEvents3.Do_ChangeProjectDuration();
        }
    }
}
