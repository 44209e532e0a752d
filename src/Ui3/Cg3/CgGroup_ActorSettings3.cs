/*
 * Builds the settings panel for one actor clip. Initialize stores the shared ActorParams3 and the
 * actor index. InitializeControls then binds every control to the values stored in
 * _param.actorSettings[_actorIndex]. Each control change goes to an Api3 setter with that index,
 * and the panel never writes into the settings object itself. The group menu's paste and reset
 * callbacks push a whole set of values through the same setters and then rebuild all controls. The
 * adjustment view (with its camera) and the mask view are kept mutually exclusive, and both are
 * hidden whenever the component wakes or is disabled.
 */
namespace VirtualStudio3.Ui3.Cg3 {
    using UnityEngine;
    using UnityEngine.UI;
    using VirtualStudio3.Actor3;
    using VirtualStudio3.Base3;

    public class CgGroup_ActorSettings3 : MonoBehaviour {
        [SerializeField] CgGroupMenu3 _cgGroupMenu;
        [SerializeField] CgArrowSelection3 _cgActorPosition;
        [SerializeField] CgSlider3 _cgBodySize;
        [SerializeField] CgSlider3 _cgFitScale;
        [SerializeField] CgSlider3 _cgFitHorizontal;
        [SerializeField] CgSlider3 _cgFitVertical;
        [SerializeField] CgToggle3 _cgToggleAdjustmentView;
        [SerializeField] GameObject _adjustmentView;
        [SerializeField] Camera _adjustmentViewCamera;
        [SerializeField] CgButtonSelectionLabel3 _cgBackgroundType;
        [SerializeField] CgSlider3 _cgKeyColor;
        [SerializeField] Image _imageKeyColor;
        [SerializeField] CgSlider3 _cgKeyBackground;
        [SerializeField] CgSlider3 _cgKeyForeground;
        [SerializeField] CgSlider3 _cgKeyEdgeSoftness;
        [SerializeField] CgSlider3 _cgKeySpillSuppress;
        [SerializeField] CgCrop _cgCropEdges;
        [SerializeField] CgToggle3 _cgToggleMaskView;
        [SerializeField] GameObject _maskView;
        [SerializeField] CgSlider3 _cgColorBrightness;
        [SerializeField] CgSlider3 _cgColorContrast;
        [SerializeField] CgSlider3 _cgColorSaturation;
        [SerializeField] CgSlider3 _cgColorTemperature;
        [SerializeField] CgSlider3 _cgSharpen;

        /// <summary>
        /// Set by Initialize. InitializeControls, OnPaste and OnReset all dereference it, so
        /// Initialize must run before any of them.
        /// </summary>
        ActorParams3 _param;
        /// <summary>
        /// Index into _param.actorSettings and the first argument of every Api3 setter. OnReset
        /// also uses it to choose the default position.
        /// </summary>
        int _actorIndex;

        /// <summary>
        /// Start with both previews hidden and the adjustment camera off, so nothing renders until
        /// a toggle turns it on.
        /// </summary>
        void Awake () {
            _adjustmentView.SetActive(false);
            _adjustmentViewCamera.enabled = false;
            _maskView.SetActive(false);
        }

        public void Initialize (ActorParams3 param, int actorIndex) {
            _param = param;
            _actorIndex = actorIndex;
            InitializeControls();
        }

        /// <summary>
        /// Hiding the views again here stops a preview from staying visible after the panel is
        /// closed. The toggles themselves are set back to off the next time InitializeControls
        /// runs.
        /// </summary>
        void OnDisable () {
            _adjustmentView.SetActive(false);
            _adjustmentViewCamera.enabled = false;
            _maskView.SetActive(false);
        }

        void InitializeControls () {
            // Listeners are removed before isOn is reset, so the reset does not run a stale
            // handler and repeated calls from OnPaste and OnReset do not stack handlers.
            _cgToggleAdjustmentView.onValueChanged.RemoveAllListeners();
            _cgToggleAdjustmentView.isOn = false;
            // The camera follows the view, so it renders only while the adjustment view is shown.
            // Turning this on switches the mask view and its toggle off, so at most one preview is
            // visible.
            _cgToggleAdjustmentView.onValueChanged.AddListener(delegate(bool isOn) {
                _adjustmentView.SetActive(isOn);
                _adjustmentViewCamera.enabled = isOn;
                if (isOn) {
                    _maskView.SetActive(false);
                    _cgToggleMaskView.isOn = false;
                }
            });

            _cgToggleMaskView.onValueChanged.RemoveAllListeners();
            _cgToggleMaskView.isOn = false;
            // Mirror of the adjustment handler: turning the mask view on hides the adjustment
            // view, disables its camera and clears its toggle.
            _cgToggleMaskView.onValueChanged.AddListener(delegate(bool isOn) {
                _maskView.SetActive(isOn);
                if (isOn) {
                    _adjustmentView.SetActive(false);
                    _adjustmentViewCamera.enabled = false;
                    _cgToggleAdjustmentView.isOn = false;
                }
            });

            // Read fresh on every call, so after a paste or reset the controls show whatever is
            // now stored at this index.
            ActorSettings3 setting = _param.actorSettings[_actorIndex];
            // The type tells the group menu what it copies and pastes. OnPaste casts its argument
            // back to ActorSettings3.
            _cgGroupMenu.Initialize(typeof(ActorSettings3), setting, OnPaste, OnReset);

            // Clearing listeners before Configure keeps the initial index from being sent back to
            // Api3 and prevents duplicate handlers on re-initialisation.
            _cgActorPosition.onValueChanged.RemoveAllListeners();
            // The index is cast straight to and from ActorPosition3, so the label order has to
            // match that enum's order.
            _cgActorPosition.Configure(new string[] {"Left", "Center", "Right"}, (int)setting.baseSettings.actorPosition);
            _cgActorPosition.onValueChanged.AddListener(delegate(int index) {
                Api3.Set_ActorClip_Base_Position(_actorIndex, (ActorPosition3)index);
            });
            // Each slider's fourth argument matches the value OnReset writes; for body size that
            // is 1.75, between the bounds 1.0 and 2.5.
            _cgBodySize.Configure(setting.baseSettings.bodySize, 1.0f, 2.5f, 1.75f, 100.0f, " cm", "f0", delegate(float f) {
                Api3.Set_ActorClip_Base_BodySize(_actorIndex, f);
            });
            _cgFitScale.Configure(setting.baseSettings.fitScale, 0.5f, 2.0f, 1.0f, 100.0f, " %", "f1", delegate(float f) {
                Api3.Set_ActorClip_Base_FitScale(_actorIndex, f);
            });
            _cgFitHorizontal.Configure(setting.baseSettings.fitHorizontal, -1.0f, 1.0f, 0.0f, 100.0f, " %", "f1", delegate(float f) {
                Api3.Set_ActorClip_Base_FitHorizontal(_actorIndex, f);
            });
            _cgFitVertical.Configure(setting.baseSettings.fitVertical, -1.0f, 1.0f, 0.0f, 100.0f, " %", "f1", delegate(float f) {
                Api3.Set_ActorClip_Base_FitVertical(_actorIndex, f);
            });

            _cgKeyColor.Configure(setting.keyerSettings.keyHue, 0.0f, 1.0f, 0.33f, 100.0f, " %", "f0", delegate(float f) {
                // The swatch uses full saturation and value, so only the hue changes. The default
                // 0.33 gives about 119 degrees, a green.
                _imageKeyColor.color = Color.HSVToRGB(f, 1.0f, 1.0f);
                Api3.Set_ActorClip_Keyer_Hue(_actorIndex, f);
            });
            // Set once here as well, because the slider callback updates the swatch only when the
            // value changes.
            _imageKeyColor.color = Color.HSVToRGB(setting.keyerSettings.keyHue, 1.0f, 1.0f);

            // The index is cast to ActorBackgroundType3, so "Greenscreen" at index 0 must line up
            // with the enum's first value, which OnReset also uses as GreenScreen.
            _cgBackgroundType.Configure(new string[] {"Greenscreen", "Bluescreen"}, (int)setting.keyerSettings.backgroundType, delegate(int index) {
                Api3.Set_ActorClip_Keyer_BackgroundType(_actorIndex, (ActorBackgroundType3)index);
            });
            _cgKeyBackground.Configure(setting.keyerSettings.background, 0.0f, 1.0f, 0.25f, 100.0f, " %", "f1", delegate(float f) {
                Api3.Set_ActorClip_Keyer_Background(_actorIndex, f);
            });
            _cgKeyForeground.Configure(setting.keyerSettings.foreground, 0.0f, 1.0f, 0.15f, 100.0f, " %", "f1", delegate(float f) {
                Api3.Set_ActorClip_Keyer_Foreground(_actorIndex, f);
            });
            _cgKeyEdgeSoftness.Configure(setting.keyerSettings.edgeSoftness, 0.0f, 1.0f, 0.1f, 100.0f, " %", "f1", delegate(float f) {
                Api3.Set_ActorClip_Keyer_EdgeSoftness(_actorIndex, f);
            });
            _cgKeySpillSuppress.Configure(setting.keyerSettings.spillSuppress, 0.0f, 1.0f, 0.5f, 100.0f, " %", "f1", delegate(float f) {
                Api3.Set_ActorClip_Keyer_SpillSuppress(_actorIndex, f);
            });

            _cgCropEdges.Configure(setting.keyerSettings.edgeCrop, delegate(EdgeCrop3 edgeCrop) {
                Api3.Set_ActorClip_Keyer_EdgeCrop(_actorIndex, edgeCrop);
            });

            _cgColorBrightness.Configure(setting.colorSettings.brightness, 0.0f, 4.0f, 1.0f, 100.0f, " %", "f1", delegate(float f) {
                Api3.Set_ActorClip_Color_Brightness(_actorIndex, f);
            });
            _cgColorSaturation.Configure(setting.colorSettings.saturation, 0.0f, 2.0f, 1.0f, 100.0f, " %", "f1", delegate(float f) {
                Api3.Set_ActorClip_Color_Saturation(_actorIndex, f);
            });
            _cgColorContrast.Configure(setting.colorSettings.contrast, 0.0f, 2.0f, 1.0f, 100.0f, " %", "f1", delegate(float f) {
                Api3.Set_ActorClip_Color_Contrast(_actorIndex, f);
            });
            _cgColorTemperature.Configure(setting.colorSettings.colorTemperature, -1.0f, 1.0f, 0.0f, 100.0f, " %", "f1", delegate(float f) {
                Api3.Set_ActorClip_Color_Temperature(_actorIndex, f);
            });
            // Sharpen spans 0 to 10 with a factor of 10 and whole-number format, where the other
            // colour sliders use 100 and one decimal.
            _cgSharpen.Configure(setting.colorSettings.sharpen, 0.0f, 10.0f, 1.5f, 10.0f, " %", "f0", delegate(float f) {
                Api3.Set_ActorClip_Color_Sharpen(_actorIndex, f);
            });
        }

        void OnPaste (object data) {
            // The cast throws if the pasted object is not an ActorSettings3, which is the type the
            // menu was registered with.
            ActorSettings3 setting = (ActorSettings3)data;

            // Every field goes through the same setters the controls use, so a paste has the same
            // effect as changing each control by hand.
            Api3.Set_ActorClip_Base_Position(_actorIndex, setting.baseSettings.actorPosition);
            Api3.Set_ActorClip_Base_BodySize(_actorIndex, setting.baseSettings.bodySize);
            Api3.Set_ActorClip_Base_FitScale(_actorIndex, setting.baseSettings.fitScale);
            Api3.Set_ActorClip_Base_FitHorizontal(_actorIndex, setting.baseSettings.fitHorizontal);
            Api3.Set_ActorClip_Base_FitVertical(_actorIndex, setting.baseSettings.fitVertical);

            Api3.Set_ActorClip_Keyer_Hue(_actorIndex, setting.keyerSettings.keyHue);
            Api3.Set_ActorClip_Keyer_BackgroundType(_actorIndex, setting.keyerSettings.backgroundType);
            Api3.Set_ActorClip_Keyer_Background(_actorIndex, setting.keyerSettings.background);
            Api3.Set_ActorClip_Keyer_Foreground(_actorIndex, setting.keyerSettings.foreground);
            Api3.Set_ActorClip_Keyer_EdgeSoftness(_actorIndex, setting.keyerSettings.edgeSoftness);
            Api3.Set_ActorClip_Keyer_SpillSuppress(_actorIndex, setting.keyerSettings.spillSuppress);
            Api3.Set_ActorClip_Keyer_EdgeCrop(_actorIndex, setting.keyerSettings.edgeCrop);

            Api3.Set_ActorClip_Color_Brightness(_actorIndex, setting.colorSettings.brightness);
            Api3.Set_ActorClip_Color_Contrast(_actorIndex, setting.colorSettings.contrast);
            Api3.Set_ActorClip_Color_Saturation(_actorIndex, setting.colorSettings.saturation);
            Api3.Set_ActorClip_Color_Temperature(_actorIndex, setting.colorSettings.colorTemperature);
            Api3.Set_ActorClip_Color_Sharpen(_actorIndex, setting.colorSettings.sharpen);

            // Rebuilding last re-reads the stored settings, so the controls show the pasted values
            // rather than their old positions.
            InitializeControls();
        }

        void OnReset () {
            // Actor 0 defaults to Left and any other index to Right; Center is never a reset
            // value.
            Api3.Set_ActorClip_Base_Position(_actorIndex, (_actorIndex == 0) ? ActorPosition3.Left : ActorPosition3.Right);
            Api3.Set_ActorClip_Base_BodySize(_actorIndex, 1.75f);
            Api3.Set_ActorClip_Base_FitScale(_actorIndex, 1.0f);
            Api3.Set_ActorClip_Base_FitHorizontal(_actorIndex, 0.0f);
            Api3.Set_ActorClip_Base_FitVertical(_actorIndex, 0.0f);

            Api3.Set_ActorClip_Keyer_Hue(_actorIndex, 0.33f);
            Api3.Set_ActorClip_Keyer_BackgroundType(_actorIndex, ActorBackgroundType3.GreenScreen);
            Api3.Set_ActorClip_Keyer_Background(_actorIndex, 0.25f);
            Api3.Set_ActorClip_Keyer_Foreground(_actorIndex, 0.15f);
            Api3.Set_ActorClip_Keyer_EdgeSoftness(_actorIndex, 0.1f);
            Api3.Set_ActorClip_Keyer_SpillSuppress(_actorIndex, 0.5f);
            // A default-constructed EdgeCrop3 serves as the reset crop.
            Api3.Set_ActorClip_Keyer_EdgeCrop(_actorIndex, new EdgeCrop3());

            Api3.Set_ActorClip_Color_Brightness(_actorIndex, 1.0f);
            Api3.Set_ActorClip_Color_Contrast(_actorIndex, 1.0f);
            Api3.Set_ActorClip_Color_Saturation(_actorIndex, 1.0f);
            Api3.Set_ActorClip_Color_Temperature(_actorIndex, 0.0f);
            Api3.Set_ActorClip_Color_Sharpen(_actorIndex, 1.5f);

            // As after a paste, the controls are rebuilt from the stored settings only after all
            // setters have run.
            InitializeControls();
        }
    }
}
