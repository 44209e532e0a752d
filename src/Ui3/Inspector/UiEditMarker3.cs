/*
 * Inspector panel for a marker clip's motion settings. Initialize gives the clip's view setting,
 * view offset and motion AI params to their groups. It also fills a curve selector whose chosen
 * index is passed to Api3. From Awake until OnDestroy the panel listens for changes to the
 * marker's centre of interest. When one arrives it reloads only the view setting group.
 */
using UnityEngine;

using VirtualStudio3.Base3;
using VirtualStudio3.Composition3;
using VirtualStudio3.Ui3.Cg3;


namespace VirtualStudio3.Ui3.Inspector
{
    public class UiEditMarker3 : MonoBehaviour, IInspectorPanel
    {
        [SerializeField] private CgClipParams3 _cgClipParams;

        [SerializeField] private CgGroup_ViewSetting3 _cgViewSetting;
        [SerializeField] private CgGroup_ViewOffset3 _cgViewOffset;
        [SerializeField] private CgGroup_MotionAi3 _cgMotionAi;

        [SerializeField] private CgButtonSelectionLabel3 _cgSelectCurve;

        private CompositionClip3 _clip;

        void Awake()
        {
            ApiEvents3.onMarkerCenterOfInterestChanged.AddListener(Refresh);
        }

        void OnDestroy()
        {
            // The listener is removed here because it was added in Awake. Without this, the event
            // would keep calling Refresh on a destroyed panel.
            ApiEvents3.onMarkerCenterOfInterestChanged.RemoveListener(Refresh);
        }

        public void OnOpen(InspectorArgs args)
        {
            Initialize(args.clip);
        }

        public void OnClose()
        {

        }

        void Initialize(CompositionClip3 clip)
        {
            _clip = clip;
            _cgClipParams.Initialize(_clip);

            _cgViewSetting.Initialize(_clip.motionAiParams.viewSetting);
            _cgViewOffset.Initialize(_clip.motionAiParams.viewOffset);
            _cgMotionAi.Initialize(_clip.motionAiParams.motionAi);

            // The labels must follow the integer order of the motion curve type. The stored type
            // is cast to the selected index, and the chosen index is passed back unchanged.
            _cgSelectCurve.Configure(new string[] { "None", "Smooth In and Out", "Smooth In", "Smooth Out", "Linear" }, (int)clip.motionAiParams.motionCurveType, delegate (int index)
            {
                Api3.Set_MotionClip_MotionSetting_Curve(index);
            });


        }

        void Refresh()
        {
            // Refresh rereads the last clip in the selection instead of using the clip given to
            // OnOpen. It updates the view setting group only.
            _clip = ClipSelection3.GetLastClipInSelection();
            _cgViewSetting.Initialize(_clip.motionAiParams.viewSetting);
        }
    }
}
