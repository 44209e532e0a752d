/*
 * Binds the counter panel to the current project's counterSettings. Every control writes its value
 * into that object and then calls StudioSystem3.ApplyCounter with no arguments, so each change
 * reapplies the whole counter. Unlike the image panels, no callback re-runs Configure. The accent
 * hue and saturation sliders also recolour a swatch image.
 */
namespace VirtualStudio3.Ui3.Cg3 {
    using UnityEngine;
    using UnityEngine.UI;
    using VirtualStudio3.Project3;
    using VirtualStudio3.Studio3;
    using VirtualStudio3.Ui3.Overlays;

    public class CgGroup_CounterSettings3 : MonoBehaviour {
        [SerializeField] CgToggle3 _cgCounterEnabled;
        [SerializeField] CgCounterBrowser3 _cgCounterType;
        [SerializeField] CgSlider3 _cgCounterHeight;
        [SerializeField] CgMaterialBrowser3 _cgTopMaterial;
        [SerializeField] CgMaterialBrowser3 _cgBodyMaterial;
        [SerializeField] CgSlider3 _cgCounterAccentHue;
        [SerializeField] CgSlider3 _cgCounterAccentSaturation;
        [SerializeField] CgSlider3 _cgCounterAccentIllumination;
        [SerializeField] Image _imageCounterHue;
        [SerializeField] CgSlider3 _cgReflectivity;

        public void Configure () {
            StudioCounterSettings3 settings = ProjectSystem3.currentProject.studioSetting.counterSettings;
            _cgCounterEnabled.Configure(settings.isActive, delegate(bool isActive) {
                settings.isActive = isActive;
                StudioSystem3.ApplyCounter();
            });
            // The counter browser returns an index, which is stored as counterIndex before the
            // counter is reapplied.
            _cgCounterType.Configure(settings.counterIndex, delegate(int index) {
                settings.counterIndex = index;
                StudioSystem3.ApplyCounter();
            });
            // Height is a scale between 0.8 and 1.2, with 1.0 as the fourth argument.
            _cgCounterHeight.Configure(settings.heightScale, 0.8f, 1.2f, 1.0f, 100.0f, " cm", "f0", delegate(float f) {
                settings.heightScale = f;
                StudioSystem3.ApplyCounter();
            });
            // Top and body both browse the Counter material category but store separate indices.
            _cgTopMaterial.Configure(MaterialCategory.Counter, settings.topMaterialIndex, delegate(int index) {
                settings.topMaterialIndex = index;
                StudioSystem3.ApplyCounter();
            });
            _cgBodyMaterial.Configure(MaterialCategory.Counter, settings.bodyMaterialIndex, delegate(int index) {
                settings.bodyMaterialIndex = index;
                StudioSystem3.ApplyCounter();
            });
            _cgCounterAccentHue.Configure(settings.accentHue, 0.0f, 1.0f, 0.0f, 100.0f, " %", "f0", delegate(float f) {
                settings.accentHue = f;
                // Hue and saturation come from the stored settings and value is fixed at 1.0, so
                // the swatch ignores accentIllumination. For example, hue 0.5 with saturation 1
                // shows cyan.
                _imageCounterHue.color = Color.HSVToRGB(settings.accentHue, settings.accentSaturation, 1.0f);
                StudioSystem3.ApplyCounter();
            });
            _cgCounterAccentSaturation.Configure(settings.accentSaturation, 0.0f, 1.0f, 0.0f, 100.0f, " %", "f1", delegate(float f) {
                settings.accentSaturation = f;
                // Same swatch formula as the hue handler, so moving either slider leaves the
                // swatch consistent with both stored values.
                _imageCounterHue.color = Color.HSVToRGB(settings.accentHue, settings.accentSaturation, 1.0f);
                StudioSystem3.ApplyCounter();
            });
            _cgCounterAccentIllumination.Configure(settings.accentIllumination, 0.0f, 1.0f, 0.0f, 100.0f, " %", "f1", delegate(float f) {
                settings.accentIllumination = f;
                StudioSystem3.ApplyCounter();
            });
            // Besides height, reflectivity is the only slider here with a nonzero fourth argument,
            // 0.1.
            _cgReflectivity.Configure(settings.reflectivity, 0.0f, 1.0f, 0.1f, 100.0f, " %", "f1", delegate(float f) {
                settings.reflectivity = f;
                StudioSystem3.ApplyCounter();
            });
        }
    }
}
