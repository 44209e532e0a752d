/*
 * Inspector panel for the studio lights of the current project's active light preset, chosen by
 * lightGroupIndex. One selector switches presets by lerping the lighting. A second selector picks
 * which of the five lights the sliders edit. SelectLightGroup rebinds every slider to that light's
 * params, and each slider edit writes there, refreshes the colour swatches and reapplies the
 * current preset. Copy and paste buttons move light settings, spot settings or the whole group
 * through CopyBuffer3, keyed by type. Each paste writes into the active preset, reapplies it,
 * rebinds the sliders and autosaves.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;


using VirtualStudio3.Studio3;
using VirtualStudio3.Base3;
using VirtualStudio3.Project3;
using VirtualStudio3.Ui3.Cg3;

namespace VirtualStudio3.Ui3.Inspector
{
    public class UiEditLighting3 : MonoBehaviour, IInspectorPanel
    {
        /// <summary>
        /// Holds one light's intensity, range and colour, taken when copying. Its own type is the
        /// key used with CopyBuffer3.
        /// </summary>
        private class StudioLightSettings3
        {
            public float intensity;
            public float range;
            public Color color;
        }

        /// <summary>
        /// Holds one light's spot angle, turn and tilt for copying, again keyed by its own type.
        /// </summary>
        public class StudioSpotSettings3
        {
            public float spotAngle;
            public float turn;
            public float tilt;
        }

        [SerializeField] private CgButtonSelection3 _cgSetPreview;
        [SerializeField] private CgButtonSelection3 _cgSetLight;
        [SerializeField] private CgSlider3 _cgBrightness;
        [SerializeField] private CgSlider3 _cgSaturation;
        [SerializeField] private CgSlider3 _cgHue;
        [SerializeField] private CgSlider3 _cgRange;
        [SerializeField] private CgSlider3 _cgSpotAngle;
        [SerializeField] private CgSlider3 _cgTurn;
        [SerializeField] private CgSlider3 _cgTilt;
        [SerializeField] private Image _imageColor;

        [SerializeField] private CgToggle3 _cgCastShadows;
        [SerializeField] private CgToggle3 _cgShowRig;

        /// <summary>
        /// Five swatches, indexed 0 to 4 in the order Center, FrontLeft, FrontRight, BackLeft,
        /// BackRight. UpdateButtonColors needs at least five entries.
        /// </summary>
        [SerializeField] private Image[] _imagesButtonColor;

        [SerializeField] private Button _buttonCopyLightGroup;
        [SerializeField] private Button _buttonPasteLightGroup;

        [SerializeField] private Button _buttonCopyLightSettings;
        [SerializeField] private Button _buttonPasteLightSettings;

        [SerializeField] private Button _buttonCopySpotSettings;
        [SerializeField] private Button _buttonPasteSpotSettings;

        /// <summary>
        /// The light the sliders edit. It starts at Center and is kept when the panel is reopened.
        /// </summary>
        LightGroup3 _selectedLightGroup = LightGroup3.Center;

        /// <summary>
        /// HSV of the selected light's colour, kept in fields so each of the hue and saturation
        /// sliders can change one component while keeping the other. The value component is not
        /// used when writing back.
        /// </summary>
        float _hue;
        float _sat;
        float _val;

        public void OnOpen(InspectorArgs args)
        {
            Initialize();
        }

        public void OnClose()
        {

        }

        /// <summary>
        /// Copy and paste buttons are wired once here and never cleared, unlike the toggles and
        /// selectors, which Initialize rewires on every open.
        /// </summary>
        void Awake()
        {
            _buttonCopyLightGroup.onClick.AddListener(CopyLightGroup);
            _buttonPasteLightGroup.onClick.AddListener(PasteLightGroup);

            _buttonCopyLightSettings.onClick.AddListener(CopyStudioLightSettings);
            _buttonPasteLightSettings.onClick.AddListener(PasteStudioLightSettings);

            _buttonCopySpotSettings.onClick.AddListener(CopyStudioSpotSettings);
            _buttonPasteSpotSettings.onClick.AddListener(PasteStudioSpotSettings);
        }

        void Initialize()
        {
            // For each control the listeners are cleared, the stored project value is set, and
            // only then is the new handler added. Loading a value therefore cannot call an API
            // setter.
            _cgShowRig.onValueChanged.RemoveAllListeners();
            _cgShowRig.isOn = ProjectSystem3.currentProject.projectSettings.showLightRig;
            _cgShowRig.onValueChanged.AddListener(Api3.SetShowLightRig);

            _cgCastShadows.onValueChanged.RemoveAllListeners();
            _cgCastShadows.isOn = ProjectSystem3.currentProject.projectSettings.castShadows;
            _cgCastShadows.onValueChanged.AddListener(Api3.SetCastShadows);

            _cgSetPreview.onValueChanged.RemoveAllListeners();
            // Shows the project's active preset index. Choosing a preset lerps the lighting to it
            // and then rebinds the sliders.
            _cgSetPreview.value = ProjectSystem3.currentProject.lightGroupIndex;
            _cgSetPreview.onValueChanged.AddListener(index =>
            {
                LightingSystem3.LerpToPreset(index);
                SelectLightGroup();
            });

            _cgSetLight.onValueChanged.RemoveAllListeners();
            // Loaded from this panel's own field rather than from the project, so a reopen keeps
            // the previously chosen light.
            _cgSetLight.value = (int)_selectedLightGroup;
            _cgSetLight.onValueChanged.AddListener(index =>
            {
                // The index is cast straight to LightGroup3, so the selector's entries must follow
                // the enum's order.
                _selectedLightGroup = (LightGroup3)index;
                SelectLightGroup();
            });

            SelectLightGroup();
            UpdateButtonColors();
        }

        void UpdateButtonColors()
        {
            var lightGroup = ProjectSystem3.currentProject.lightParams[ProjectSystem3.currentProject.lightGroupIndex].groupLightParams;
            // Each swatch is the light's colour scaled by its intensity. Unity's Color-by-float
            // multiply also scales alpha. Example: colour (1, 0.5, 0, 1) at intensity 0.5 gives
            // (0.5, 0.25, 0, 0.5).
            _imagesButtonColor[0].color = lightGroup[LightGroup3.Center].color * lightGroup[LightGroup3.Center].intensity;
            _imagesButtonColor[1].color = lightGroup[LightGroup3.FrontLeft].color * lightGroup[LightGroup3.FrontLeft].intensity;
            _imagesButtonColor[2].color = lightGroup[LightGroup3.FrontRight].color * lightGroup[LightGroup3.FrontRight].intensity;
            _imagesButtonColor[3].color = lightGroup[LightGroup3.BackLeft].color * lightGroup[LightGroup3.BackLeft].intensity;
            _imagesButtonColor[4].color = lightGroup[LightGroup3.BackRight].color * lightGroup[LightGroup3.BackRight].intensity;
        }

        void SelectLightGroup()
        {
            Debug.Log("SelectLight: " + _selectedLightGroup + " -> lightGroupIndex: " + ProjectSystem3.currentProject.lightGroupIndex);

            // The handlers below write to this lightParams, captured when they are configured.
            // After the preset or the selected light changes, SelectLightGroup must run again so
            // the sliders target the new light.
            var lightParams = ProjectSystem3.currentProject.lightParams[ProjectSystem3.currentProject.lightGroupIndex].groupLightParams[_selectedLightGroup];

            // Each slider handler writes straight into the project's light params and calls
            // ApplyCurrentPreset, so the scene follows the slider live. Only the intensity and
            // colour handlers refresh the swatches, since the swatches depend on nothing else.
            _cgBrightness.Configure(lightParams.intensity, 0, 1.5f, 0, 100, " %", "f1", delegate (float f)
            {
                lightParams.intensity = f;
                UpdateButtonColors();

                LightingSystem3.ApplyCurrentPreset();
            }, null);

            // The colour is split into HSV once per rebind. The hue and saturation handlers
            // rebuild it with value fixed at 1, so brightness lives only in intensity. Example: a
            // stored grey (0.5, 0.5, 0.5) has hue 0, saturation 0 and value 0.5. Moving saturation
            // to 0.2 writes (1, 0.8, 0.8).
            Color.RGBToHSV(lightParams.color, out _hue, out _sat, out _val);
            _imageColor.color = lightParams.color;
            _cgSaturation.Configure(_sat, 0, 1, 0, 100, " %", "f1", delegate (float f)
            {
                _sat = f;
                lightParams.color = Color.HSVToRGB(_hue, _sat, 1);
                _imageColor.color = lightParams.color;
                UpdateButtonColors();

                LightingSystem3.ApplyCurrentPreset();
            }, null);
            _cgHue.Configure(_hue, 0, 1, 0, 1, "", "f1", delegate (float f)
            {
                _hue = f;
                lightParams.color = Color.HSVToRGB(_hue, _sat, 1);
                _imageColor.color = lightParams.color;
                UpdateButtonColors();

                LightingSystem3.ApplyCurrentPreset();
            }, null);

            // The range, spot angle, turn and tilt handlers skip the swatch refresh, because none
            // of them affects colour or intensity.
            _cgRange.Configure(lightParams.range, 5, 50, 20, 1, " m", "f1", delegate (float f)
            {
                lightParams.range = f;
                LightingSystem3.ApplyCurrentPreset();
            }, null);

            _cgSpotAngle.Configure(lightParams.spotAngle, 1, 170, 90, 1, " °", "f1", delegate (float f)
            {
                lightParams.spotAngle = f;
                LightingSystem3.ApplyCurrentPreset();
            }, null);

            _cgTurn.Configure(lightParams.turn, -120, 120, 0, 1, " °", "f1", delegate (float f)
            {
                lightParams.turn = f;
                LightingSystem3.ApplyCurrentPreset();
            }, null);
            _cgTilt.Configure(lightParams.tilt, 0, 90, 30, 1, " °", "f1", delegate (float f)
            {
                lightParams.tilt = f;
                LightingSystem3.ApplyCurrentPreset();
            }, null);

            // Swatches are refreshed at the end of every rebind, including the rebinds that follow
            // each paste.
            UpdateButtonColors();
        }

        void CopyStudioSpotSettings()
        {
            var lightParams = ProjectSystem3.currentProject.lightParams[ProjectSystem3.currentProject.lightGroupIndex].groupLightParams[_selectedLightGroup];

            // Floats are copied into a new object, so later slider edits do not alter what was
            // copied.
            StudioSpotSettings3 spotSettings = new StudioSpotSettings3()
            {
                spotAngle = lightParams.spotAngle,
                turn = lightParams.turn,
                tilt = lightParams.tilt,
            };

            CopyBuffer3.Set(typeof(StudioSpotSettings3), spotSettings);
        }

        void PasteStudioSpotSettings()
        {
            var spotSettings = (StudioSpotSettings3)CopyBuffer3.Get(typeof(StudioSpotSettings3));

            // Paste does nothing when the buffer gives back null for this type.
            if (spotSettings == null) return;

            var lightParams = ProjectSystem3.currentProject.lightParams[ProjectSystem3.currentProject.lightGroupIndex].groupLightParams[_selectedLightGroup];

            lightParams.spotAngle = spotSettings.spotAngle;
            lightParams.turn = spotSettings.turn;
            lightParams.tilt = spotSettings.tilt;
            // Order matters: write the values, apply them to the scene, then rebind the sliders so
            // they show the pasted values, then autosave. Slider edits themselves do not autosave;
            // only pastes do.
            LightingSystem3.ApplyCurrentPreset();
            SelectLightGroup();

            VirtualStudio3.Base3.Api3.AutoSave();
        }

        void CopyStudioLightSettings()
        {
            var lightParams = ProjectSystem3.currentProject.lightParams[ProjectSystem3.currentProject.lightGroupIndex].groupLightParams[_selectedLightGroup];

            // Colour is a struct and the other fields are floats, so this is a snapshot of the
            // light at copy time.
            StudioLightSettings3 settings = new StudioLightSettings3()
            {
                intensity = lightParams.intensity,
                range = lightParams.range,
                color = lightParams.color
            };

            CopyBuffer3.Set(typeof(StudioLightSettings3), settings);
        }

        void PasteStudioLightSettings()
        {
            var settings = (StudioLightSettings3)CopyBuffer3.Get(typeof(StudioLightSettings3));

            if (settings == null) return;

            var lightParams = ProjectSystem3.currentProject.lightParams[ProjectSystem3.currentProject.lightGroupIndex].groupLightParams[_selectedLightGroup];

            lightParams.intensity = settings.intensity;
            lightParams.range = settings.range;
            lightParams.color = settings.color;

            LightingSystem3.ApplyCurrentPreset();
            SelectLightGroup();

            VirtualStudio3.Base3.Api3.AutoSave();
        }

        void CopyLightGroup()
        {
            var lightGroup = ProjectSystem3.currentProject.lightParams[ProjectSystem3.currentProject.lightGroupIndex].groupLightParams;

            // Unlike the two per-light copies, no snapshot is taken here. The buffer is handed the
            // active preset's own dictionary object.
            CopyBuffer3.Set(typeof(System.Collections.Generic.Dictionary<LightGroup3, StudioLightParams3>), lightGroup);
        }

        void PasteLightGroup()
        {
            var sourceLightGroup = (System.Collections.Generic.Dictionary<LightGroup3, StudioLightParams3>) CopyBuffer3.Get(typeof(System.Collections.Generic.Dictionary<LightGroup3, StudioLightParams3>));
            if (sourceLightGroup == null) return;

            var lightGroup = ProjectSystem3.currentProject.lightParams[ProjectSystem3.currentProject.lightGroupIndex].groupLightParams;

            // Each of the five lights is copied field by field into the existing target params,
            // leaving the dictionary's entries in place. If the source lacks any of the five keys,
            // the dictionary indexer throws KeyNotFoundException.
            CopyStudioLightParams(sourceLightGroup[LightGroup3.Center], lightGroup[LightGroup3.Center]);
            CopyStudioLightParams(sourceLightGroup[LightGroup3.FrontLeft], lightGroup[LightGroup3.FrontLeft]);
            CopyStudioLightParams(sourceLightGroup[LightGroup3.FrontRight], lightGroup[LightGroup3.FrontRight]);
            CopyStudioLightParams(sourceLightGroup[LightGroup3.BackLeft], lightGroup[LightGroup3.BackLeft]);
            CopyStudioLightParams(sourceLightGroup[LightGroup3.BackRight], lightGroup[LightGroup3.BackRight]);

            LightingSystem3.ApplyCurrentPreset();
            SelectLightGroup();

            VirtualStudio3.Base3.Api3.AutoSave();
        }

        /// <summary>
        /// Copies seven fields, including shadowStrength, which neither the light copy nor the spot
        /// copy carries.
        /// </summary>
        void CopyStudioLightParams(StudioLightParams3 source, StudioLightParams3 target)
        {
            target.intensity = source.intensity;
            target.spotAngle = source.spotAngle; 
            target.turn = source.turn;
            target.tilt = source.tilt;
            target.range = source.range;
            target.shadowStrength = source.shadowStrength;
            target.color = source.color;
        }
    }
}
