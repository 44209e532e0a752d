/*
 * Binds a motion clip's curve type to a four-option selection control and writes each choice
 * through an Api3 setter. Paste copies the curve from another parameter object, and reset restores
 * SmoothInOut. Both then rebuild the control from _param.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VirtualStudio3.MotionAi3;
using static VirtualStudio3.Base3.Api3;

namespace VirtualStudio3.Ui3.Cg3
{
    public class CgGroup_MotionSetting3 : MonoBehaviour
    {
        [SerializeField] private CgGroupMenu3 _cgGroupMenu;
        [SerializeField] private CgButtonSelectionLabel3 _cgCurve;

        private MotionAiParams3 _param;

        public void Initialize(MotionAiParams3 param)
        {
            _param = param;

            _cgGroupMenu.Initialize(typeof(MotionAiParams3), _param,
                OnPaste, OnReset);

            InitializeControls();
        }

        private void InitializeControls()
        {
            // The selected index is the enum's integer value, so the labels must stay in
            // MotionCurveType3's value order.
            _cgCurve.Configure(new[]
            {
                "Smooth In And Out",
                "Smooth In",
                "Smooth Out",
                "Linear"
            }, (int)_param.motionCurveType, Set_MotionClip_MotionSetting_Curve);
        }

        private void OnPaste(object data)
        {
            // The data is cast to MotionAiParams3, so the group menu must hand over the type
            // registered in Initialize.
            Set_MotionClip_MotionSetting_Curve((int) ((MotionAiParams3)data).motionCurveType);
            InitializeControls();
        }

        private void OnReset()
        {
            Set_MotionClip_MotionSetting_Curve((int)MotionCurveType3.SmoothInOut);
            InitializeControls();
        }
    }
}
