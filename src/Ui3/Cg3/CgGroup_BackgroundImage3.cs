/*
 * Binds the background image panel to the current project's backgroundImageSettings. Each control
 * writes its new value straight into that settings object and then calls
 * StudioSystem3.ApplyBackgroundImage. Only the path that runs after a new image is loaded passes
 * true. Loading an image also re-runs Configure, so every control re-reads the settings.
 */
namespace VirtualStudio3.Ui3.Cg3 {
    using UnityEngine;
    using VirtualStudio3.Project3;
    using VirtualStudio3.Studio3;

    public class CgGroup_BackgroundImage3 : MonoBehaviour {
        [SerializeField] CgLoadImageButton3 _cgLoadImage;
        [SerializeField] CgSlider3 _cgEmission;
        [SerializeField] CgSlider3 _cgWidth;
        [SerializeField] CgSlider3 _cgHeight;
        [SerializeField] CgSlider3 _cgDepthPosition;
        [SerializeField] CgSlider3 _cgVerticalPosition;
        [SerializeField] CgSlider3 _cgBend;

        public void Configure () {
            // Read on each call, and every callback below writes into this settings object before
            // reapplying.
            StudioBackgroundImageSettings3 settings = ProjectSystem3.currentProject.studioSetting.backgroundImageSettings;
            // The first callback runs after an image is loaded. The second follows the use-image
            // toggle and reapplies without the load flag.
            _cgLoadImage.Configure(settings.mediaFileName, settings.useImage, new string[] {"png", "jpg"}, delegate() {
                settings.useImage = true;
                StudioSystem3.ApplyBackgroundImage(true);
                // Re-running Configure refreshes all controls, including the file name and toggle
                // state passed to the load button.
                Configure();
            }, delegate(bool isOn) {
                settings.useImage = isOn;
                StudioSystem3.ApplyBackgroundImage(false);
            });
            _cgEmission.Configure(settings.emission, 0.0f, 1.0f, 1.0f, 100.0f, " %", "f0", delegate(float f) {
                settings.emission = f;
                StudioSystem3.ApplyBackgroundImage(false);
            });
            // Width, height and the two positions use a factor of 1 with two decimals and " m",
            // where emission uses 100. Bend uses 200, so its bound of 0.5 times 200 gives 100.
            _cgWidth.Configure(settings.width, 0.1f, 20.0f, 4.0f, 1.0f, " m", "f2", delegate(float f) {
                settings.width = f;
                StudioSystem3.ApplyBackgroundImage(false);
            });
            _cgHeight.Configure(settings.height, 0.1f, 5.0f, 2.25f, 1.0f, " m", "f2", delegate(float f) {
                settings.height = f;
                StudioSystem3.ApplyBackgroundImage(false);
            });
            _cgDepthPosition.Configure(settings.depthPosition, -3.0f, 3.0f, 0.0f, 1.0f, " m", "f2", delegate(float f) {
                settings.depthPosition = f;
                StudioSystem3.ApplyBackgroundImage(false);
            });
            _cgVerticalPosition.Configure(settings.verticalPosition, 0.0f, 2.0f, 0.2f, 1.0f, " m", "f2", delegate(float f) {
                settings.verticalPosition = f;
                StudioSystem3.ApplyBackgroundImage(false);
            });
            _cgBend.Configure(settings.bend, -0.5f, 0.5f, 0.0f, 200.0f, " %", "f0", delegate(float f) {
                settings.bend = f;
                StudioSystem3.ApplyBackgroundImage(false);
            });
        }
    }
}
