/*
 * Binds a marker clip's motion AI values (strength, speed, stress and variant) to four sliders.
 * Initialize registers the value object with the group menu for paste and reset, then configures
 * the sliders from it. Each slider writes back through its Api3 setter. Paste and reset call the
 * same setters and then reconfigure every slider from _param.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VirtualStudio3.MotionAi3;
using static VirtualStudio3.Base3.Api3;

namespace VirtualStudio3.Ui3.Cg3
{
    public class CgGroup_MotionAi3 : MonoBehaviour
    {
        [SerializeField] private CgGroupMenu3 _cgGroupMenu;
        [SerializeField] private CgSlider3 _cgSliderStrength;
        [SerializeField] private CgSlider3 _cgSliderSpeed;
        [SerializeField] private CgSlider3 _cgSliderStress;
        [SerializeField] private CgSlider3 _cgSliderVariant;

        private MotionAiValues3 _param;

        public void Initialize(MotionAiValues3 param)
        {
            _param = param;

            _cgGroupMenu.Initialize(typeof(MotionAiValues3), _param,
                OnPaste, OnReset);

            InitializeControls();
        }

        private void InitializeControls()
        {
            // The first three sliders take 0 to 1 with factor 100 and a " %" suffix. Their fourth
            // arguments (0.5, 0.15, 0) equal the values OnReset writes, so keep both places in
            // step.
            _cgSliderStrength.Configure(_param.strength, 0f, 1f, 0.5f, 100, " %", "f0",
                Set_MarkerClip_MotionAi_Strength);

            _cgSliderSpeed.Configure(_param.speed, 0f, 1f, 0.15f, 100, " %", "f0",
                Set_MarkerClip_MotionAi_Speed);

            _cgSliderStress.Configure(_param.stress, 0f, 1f, 0.0f, 100, " %", "f0",
                Set_MarkerClip_MotionAi_Stress);

            // Variant runs from 0 to 100, but the slider delivers a float, so the value is rounded
            // before the setter is called. For example, 2.6 becomes 3.
            _cgSliderVariant.Configure(_param.variant, 0f, 100f, 0f, 1, "", "f0",
                f => { Set_MarkerClip_MotionAi_Variant(Mathf.RoundToInt(f)); });

            _cgSliderVariant.wholeNumbers = true;
        }

        private void OnPaste(object data)
        {
            // The cast requires the group menu to pass a MotionAiValues3, the type registered in
            // Initialize.
            var motionAiValues = (MotionAiValues3)data;

            Set_MarkerClip_MotionAi_Strength(motionAiValues.strength);
            Set_MarkerClip_MotionAi_Speed(motionAiValues.speed);
            Set_MarkerClip_MotionAi_Stress(motionAiValues.stress);
            Set_MarkerClip_MotionAi_Variant(motionAiValues.variant);
            InitializeControls();
        }

        private void OnReset()
        {
            // These reset values mirror the slider defaults configured above.
            Set_MarkerClip_MotionAi_Strength(0.5f);
            Set_MarkerClip_MotionAi_Speed(0.15f);
            Set_MarkerClip_MotionAi_Stress(0);
            Set_MarkerClip_MotionAi_Variant(0);
            InitializeControls();
        }
    }
}
