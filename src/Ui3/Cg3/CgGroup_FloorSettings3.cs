/*
 * Binds the floor panel to the current project's floorSettings and reapplies the floor through
 * StudioSystem3.ApplyFloor after each change. The two flags depend on the source of the change. A
 * material choice passes false, false and an image load passes true, true, and both then re-run
 * Configure to refresh every control. The toggle and the sliders pass false, true. Hue, saturation
 * and brightness also recolour a swatch.
 */
namespace VirtualStudio3.Ui3.Cg3 {
    using UnityEngine;
    using UnityEngine.UI;
    using VirtualStudio3.Project3;
    using VirtualStudio3.Studio3;
    using VirtualStudio3.Ui3.Overlays;

    public class CgGroup_FloorSettings3 : MonoBehaviour {
        [SerializeField] CgMaterialBrowser3 _cgFloorMaterial;
        [SerializeField] CgLoadImageButton3 _cgLoadImage;
        [SerializeField] CgSlider3 _cgFloorReflectivity;
        [SerializeField] CgSlider3 _cgFloorSmoothness;
        [SerializeField] CgSlider3 _cgFloorSurfaceRelief;
        [SerializeField] CgSlider3 _cgFloorHue;
        [SerializeField] CgSlider3 _cgFloorSaturation;
        [SerializeField] CgSlider3 _cgFloorBrightness;
        [SerializeField] Image _imageFloorHue;

        public void Configure () {
            StudioFloorSettings3 settings = ProjectSystem3.currentProject.studioSetting.floorSettings;
            // The material is an index in the Floor category. Re-running Configure afterwards
            // makes the controls show the settings as they stand after ApplyFloor.
            _cgFloorMaterial.Configure(MaterialCategory.Floor, settings.materialIndex, delegate(int index) {
                settings.materialIndex = index;
                StudioSystem3.ApplyFloor(false, false);
                Configure();
            });
            // After a load, useImage is forced on so the loaded file is used.
            _cgLoadImage.Configure(settings.mediaFileName, settings.useImage, new string[] {"png", "jpg"}, delegate() {
                settings.useImage = true;
                StudioSystem3.ApplyFloor(true, true);
                Configure();
            }, delegate(bool isOn) {
                settings.useImage = isOn;
                StudioSystem3.ApplyFloor(false, true);
            });
            _cgFloorReflectivity.Configure(settings.reflectivity, 0.0f, 1.0f, 0.05f, 100.0f, " %", "f0", delegate(float f) {
                settings.reflectivity = f;
                StudioSystem3.ApplyFloor(false, true);
            });
            // This slider edits reflectionBlur. Its bound of 2.0 times the factor 50 gives 100, as
            // does the surface relief bound of 0.2 times 500 below.
            _cgFloorSmoothness.Configure(settings.reflectionBlur, 0.0f, 2.0f, 0.1f, 50.0f, " %", "f0", delegate(float f) {
                settings.reflectionBlur = f;
                StudioSystem3.ApplyFloor(false, true);
            });
            _cgFloorSurfaceRelief.Configure(settings.surfaceRelief, 0.0f, 0.2f, 0.01f, 500.0f, " %", "f0", delegate(float f) {
                settings.surfaceRelief = f;
                StudioSystem3.ApplyFloor(false, true);
            });
            _cgFloorHue.Configure(settings.hue, 0.0f, 1.0f, 0.0f, 100.0f, " %", "f0", delegate(float f) {
                settings.hue = f;
                // The swatch uses all three stored components. Hue 0, saturation 1 and brightness
                // 1 gives pure red, while brightness 0 gives black whatever the hue.
                _imageFloorHue.color = Color.HSVToRGB(settings.hue, settings.saturation, settings.brightness);
                StudioSystem3.ApplyFloor(false, true);
            });
            _cgFloorSaturation.Configure(settings.saturation, 0.0f, 1.0f, 0.0f, 100.0f, " %", "f0", delegate(float f) {
                settings.saturation = f;
                // All three colour handlers share this formula, so the swatch matches every stored
                // component after any one slider moves.
                _imageFloorHue.color = Color.HSVToRGB(settings.hue, settings.saturation, settings.brightness);
                StudioSystem3.ApplyFloor(false, true);
            });
            _cgFloorBrightness.Configure(settings.brightness, 0.0f, 1.0f, 1.0f, 100.0f, " %", "f0", delegate(float f) {
                settings.brightness = f;
                _imageFloorHue.color = Color.HSVToRGB(settings.hue, settings.saturation, settings.brightness);
                StudioSystem3.ApplyFloor(false, true);
            });
        }
    }
}
