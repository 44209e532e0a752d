/*
 * Binds a marker clip's view setting to four selection controls: centre of interest, view size,
 * alignment and direction. Initialize registers the setting object with the group menu and builds
 * the controls. Each control's change event calls the matching Api3 setter with its index cast to
 * the enum. Paste copies all four values from another ViewSetting3, and reset restores Studio,
 * WideAngleView, Center and Straight. Both then rebuild the controls from _param.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VirtualStudio3.MotionAi3;
using static VirtualStudio3.Base3.Api3;

namespace VirtualStudio3.Ui3.Cg3
{
    public class CgGroup_ViewSetting3 : MonoBehaviour
    {
        [SerializeField] private CgGroupMenu3 _cgGroupMenu;
        [SerializeField] private CgButtonSelection3 _cgCenterOfInterest;
        [SerializeField] private CgArrowSelection3 _cgViewSize;
        [SerializeField] private CgArrowSelection3 _cgViewAlignment;
        [SerializeField] private CgArrowSelection3 _cgViewDirection;

        private ViewSetting3 _param;

        public void Initialize(ViewSetting3 param)
        {
            _param = param;

            _cgGroupMenu.Initialize(typeof(ViewSetting3), _param, 
                OnPaste, OnReset);

            InitializeControls();
        }

        private void InitializeControls()
        {
            // Listeners are cleared before the control is set up and its value assigned, and are
            // added back only afterwards. Rebuilding after paste or reset therefore doesn't stack
            // handlers, and any event raised while loading _param reaches no setter.
            _cgCenterOfInterest.onValueChanged.RemoveAllListeners();
            // These buttons come from ConfigureButtons rather than a label list. Because the index
            // is cast to CenterOfInterest3, the button order must follow that enum's values.
            _cgCenterOfInterest.ConfigureButtons();
            _cgCenterOfInterest.value = (int)_param.centerOfInterest;
            _cgCenterOfInterest.onValueChanged.AddListener(index =>
            {
                Set_MarkerClip_ViewSetting_CenterOfInterest((CenterOfInterest3)index);
            });

            _cgViewSize.onValueChanged.RemoveAllListeners();
            // Each label's position is the integer of its ViewSize3 value. For example, choosing
            // index 2, "Full View", calls the setter with (ViewSize3)2, so this list must keep the
            // enum's order.
            _cgViewSize.Configure(new[]
            {
                "Wide-Angle View",
                "Large View",
                "Full View",
                "Medium View",
                "Medium Close-Up",
                "Close-Up",
            }, (int) _param.viewSize);
            _cgViewSize.onValueChanged.AddListener(index =>
            {
                Set_MarkerClip_ViewSetting_ViewSize((ViewSize3)index);
            });

            _cgViewAlignment.onValueChanged.RemoveAllListeners();
            // The same index-to-enum rule applies here: three entries cast to ViewAlignment3.
            _cgViewAlignment.Configure(new[]
            {
                "Golden Ratio Left",
                "Center",
                "Golden Ratio Right"
            }, (int)_param.viewAlignment);
            _cgViewAlignment.onValueChanged.AddListener(index =>
            {
                Set_MarkerClip_ViewSetting_ViewAlignment((ViewAlignment3)index);
            });

            _cgViewDirection.onValueChanged.RemoveAllListeners();
            // Five entries cast to ViewDirection3, in that enum's order.
            _cgViewDirection.Configure(new[]
            {
                "Far Left",
                "Medium Left",
                "Straight",
                "Medium Right",
                "Far Right",
            }, (int)_param.viewDirection);
            _cgViewDirection.onValueChanged.AddListener(index =>
            {
                Set_MarkerClip_ViewSetting_SetViewDirection((ViewDirection3)index);
            });
        }

        private void OnPaste(object data)
        {
            // The cast requires a ViewSetting3, the type registered in Initialize.
            var viewSetting = (ViewSetting3)data;
            
            Set_MarkerClip_ViewSetting_CenterOfInterest(viewSetting.centerOfInterest);
            Set_MarkerClip_ViewSetting_ViewSize(viewSetting.viewSize);
            Set_MarkerClip_ViewSetting_ViewAlignment(viewSetting.viewAlignment);
            Set_MarkerClip_ViewSetting_SetViewDirection(viewSetting.viewDirection);
            InitializeControls();
        }

        private void OnReset()
        {
            Set_MarkerClip_ViewSetting_CenterOfInterest(CenterOfInterest3.Studio);
            Set_MarkerClip_ViewSetting_ViewSize(ViewSize3.WideAngleView);
            Set_MarkerClip_ViewSetting_ViewAlignment(ViewAlignment3.Center);
            Set_MarkerClip_ViewSetting_SetViewDirection(ViewDirection3.Straight);
            InitializeControls();
        }
    }
}
