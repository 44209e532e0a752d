/*
 * Binds a marker clip's view offset (horizontal, height, distance, direction and line of sight) to
 * five sliders. Initialize registers the offset object with the group menu for paste and reset,
 * then fills the sliders from it. Slider changes, paste and reset all go through the matching Api3
 * setters. Paste and reset rebuild the sliders from _param afterwards.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VirtualStudio3.MotionAi3;
using static VirtualStudio3.Base3.Api3;

namespace VirtualStudio3.Ui3.Cg3
{
    public class CgGroup_ViewOffset3 : MonoBehaviour
    {
        [SerializeField] private CgGroupMenu3 _cgGroupMenu;
        [SerializeField] private CgSlider3 _cgSliderHorizontal;
        [SerializeField] private CgSlider3 _cgSliderHeight;
        [SerializeField] private CgSlider3 _cgSliderDistance;
        [SerializeField] private CgSlider3 _cgSliderDirection;
        [SerializeField] private CgSlider3 _cgSliderLineOfSight;
        
        private ViewOffset3 _param;

        public void Initialize(ViewOffset3 param)
        {
            _param = param;

            _cgGroupMenu.Initialize(typeof(ViewOffset3), _param, 
                OnPaste, OnReset);

            InitializeControls();
        }

        private void InitializeControls()
        {
            // Every slider covers -1 to 1 with factor 100, a " %" suffix and "f0" format. The
            // fourth argument, 0, equals the value OnReset writes, so change both together.
            _cgSliderHorizontal.Configure(_param.horizontal, -1f, 1f, 0.0f, 100, " %", "f0",
                Set_MarkerClip_ViewOffset_Horizontal);

            _cgSliderHeight.Configure(_param.height, -1f, 1f, 0.0f, 100, " %", "f0",
                Set_MarkerClip_ViewOffset_Height);

            _cgSliderDistance.Configure(_param.distance, -1f, 1f, 0.0f, 100, " %", "f0",
                Set_MarkerClip_ViewOffset_Distance);

            _cgSliderDirection.Configure(_param.direction, -1f, 1f, 0.0f, 100, " %", "f0",
                Set_MarkerClip_ViewOffset_Direction);

            _cgSliderLineOfSight.Configure(_param.lineOfSight, -1f, 1f, 0.0f, 100, " %", "f0",
                Set_MarkerClip_ViewOffset_LineOfSight);
        }

        private void OnPaste(object data)
        {
            // The cast requires the group menu to pass a ViewOffset3, matching the type registered
            // in Initialize.
            var offset = (ViewOffset3)data;
            
            Set_MarkerClip_ViewOffset_Horizontal(offset.horizontal);
            Set_MarkerClip_ViewOffset_Height(offset.height);
            Set_MarkerClip_ViewOffset_Distance(offset.distance);
            Set_MarkerClip_ViewOffset_Direction(offset.direction);
            Set_MarkerClip_ViewOffset_LineOfSight(offset.lineOfSight);
            // The sliders are reconfigured from _param only after all five setters have run.
            InitializeControls();
        }

        private void OnReset()
        {
            // Reset returns every offset to 0, the middle of each -1 to 1 range.
            Set_MarkerClip_ViewOffset_Horizontal(0);
            Set_MarkerClip_ViewOffset_Height(0);
            Set_MarkerClip_ViewOffset_Distance(0);
            Set_MarkerClip_ViewOffset_Direction(0);
            Set_MarkerClip_ViewOffset_LineOfSight(0);
            InitializeControls();
        }
    }
}
