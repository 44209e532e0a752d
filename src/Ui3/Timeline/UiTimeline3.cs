/*
 * Timeline view, with one live instance in _instance and a static pixelsPerFrame that the other
 * timeline widgets read. The zoom slider maps 0..1 through a curve to 1 + 29 × curve pixels per
 * frame, then redraws. DrawTimeline sizes the composition area to duration × pixelsPerFrame and
 * draws the Marker, Actor, Display and Overlay tracks. Widgets are keyed by clip uid, so a redraw
 * updates existing ones and clones only new ones; DrawNew clears everything first to force a full
 * rebuild.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using VirtualStudio3.Base3;
using VirtualStudio3.Composition3;
using VirtualStudio3.Project3;

namespace VirtualStudio3.Ui3.Timeline
{
    public class UiTimeline3 : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake and cleared in OnDestroy; DrawNew and GetFrameForPosition use it, so they
        /// need a live timeline.
        /// </summary>
        private static UiTimeline3 _instance;

        [SerializeField]
        private float _initialZoomValue = 0.25f;

        [SerializeField]
        private Button _buttonDeleteSelectedClips;

        [SerializeField]
        private Button _buttonAddMarker;

        [SerializeField]
        private Slider _sliderZoom;

        [SerializeField]
        private AnimationCurve _sliderZoomCurve;

        [SerializeField]
        private RectTransform _compositionArea;

        [SerializeField]
        private GameObject _markerTemplate;

        [SerializeField]
        private GameObject _actorClipTemplate;

        [SerializeField]
        private GameObject _displayClipTemplate;

        [SerializeField]
        private GameObject _overlayClipTemplate;

        /// <summary>
        /// Holds 2 until Awake computes it from the initial zoom value.
        /// </summary>
        public static float pixelsPerFrame = 2f;

        /// <summary>
        /// Static, so the clone list outlives any one timeline; OnDestroy and DrawNew empty it
        /// through ClearAll.
        /// </summary>
        private static readonly List<GameObject> _items = new List<GameObject>();

        public static readonly Dictionary<string, UiTimelineClip3> timelineClips = new Dictionary<string, UiTimelineClip3>();

        private void Awake()
        {
            _instance = this;

            _actorClipTemplate.SetActive(false);
            _displayClipTemplate.SetActive(false);
            _overlayClipTemplate.SetActive(false);
            _markerTemplate.SetActive(false);

            _buttonDeleteSelectedClips.onClick.AddListener(Api3.DeleteSelectedClips);
            _buttonAddMarker.onClick.AddListener(Api3.AddViewMarkerAtCurrentFrame);

            _sliderZoom.minValue = 0f;
            _sliderZoom.maxValue = 1f;
            // The value is set before the listener is added, so it does not trigger a redraw; the
            // next line computes the starting scale directly instead.
            _sliderZoom.value = _initialZoomValue;
            _sliderZoom.onValueChanged.AddListener(f => {
                // A curve output of 0 gives 1 px per frame, and an output of 1 gives 30.
                pixelsPerFrame = 1f + 29f * _sliderZoomCurve.Evaluate(f);
                DrawTimeline();

                // The timeline is redrawn before the transition and zoom listeners run, so they
                // read the new pixelsPerFrame.
                ApiEvents3.doUpdateTransitions.Invoke();
                ApiEvents3.onTimelineZoom.Invoke();
            });
            pixelsPerFrame = 1f + 29f * _sliderZoomCurve.Evaluate(_initialZoomValue);

            ApiEvents3.doRedrawTimeline.AddListener(DrawTimeline);
        }

        private void OnDestroy()
        {
            _instance = null;
            ApiEvents3.doRedrawTimeline.RemoveListener(DrawTimeline);
            ClearAll();
        }

        public static void DrawNew()
        {
            ClearAll();
            _instance.DrawTimeline();
        }

        private void DrawTimeline()
        {
            // For example, 300 frames at 2 px per frame make the area 600 wide; the height is
            // kept.
            float width = pixelsPerFrame * ProjectSystem3.currentProject.projectSettings.projectDurationFrames;
            _compositionArea.sizeDelta = new Vector2(width, _compositionArea.rect.height);

            DrawTrack(CompositionClipType3.Marker,  _markerTemplate);
            DrawTrack(CompositionClipType3.Actor,   _actorClipTemplate);
            DrawTrack(CompositionClipType3.Display, _displayClipTemplate);
            DrawTrack(CompositionClipType3.Overlay, _overlayClipTemplate);

            UiTimelineGrid3.Draw();
        }

        private void DrawTrack(CompositionClipType3 clipType, GameObject template)
        {
            foreach(CompositionClip3 clip in CompositionSystem3.GetClips(clipType))
            {
                // An unseen uid gets a new clone; a known uid only has ApplyChanges called on its
                // existing widget.
                if(!timelineClips.ContainsKey(clip.uid))
                {
                    GameObject go = Instantiate(template, template.transform.parent);
                    go.SetActive(true);

                    // The widget is registered under its uid before Initialize runs.
                    timelineClips[clip.uid] = go.GetComponent<UiTimelineClip3>();
                    timelineClips[clip.uid].Initialize(clip);

                    _items.Add(go);
                }
                else
                {
                    timelineClips[clip.uid].ApplyChanges();
                }
            }
        }

        public static void ClearAll()
        {
            Extensions3.ClearAll(_items);
            timelineClips.Clear();
        }

        public static int GetFrameForPosition(Vector2 position)
        {
            Vector2 localPoint;
            // Passing null as the camera is how Unity handles screen-space overlay canvases.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(
                _instance._compositionArea, position,
                null, out localPoint
            );

            // For example, local x 101 at 4 px per frame gives 25.25, which rounds to frame 25.
            return Mathf.RoundToInt(localPoint.x / pixelsPerFrame);
        }

        public static void RemoveUiClip(string clipUid)
        {
            // An unknown uid is ignored.
            if(!timelineClips.ContainsKey(clipUid))
                return;

            Destroy(timelineClips[clipUid].gameObject);
            timelineClips.Remove(clipUid);
        }
    }
}
