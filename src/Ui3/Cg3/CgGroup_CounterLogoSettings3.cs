/*
 * Binds the counter logo panel to the current project's logoSettings, writing each changed value
 * into that object and then calling StudioSystem3.ApplyCounterLogo. Only the image-load path
 * passes true, and it then rebuilds the controls by calling Configure again. The toggle and the
 * sliders pass false.
 */
namespace VirtualStudio3.Ui3.Cg3 {
    using UnityEngine;
    using VirtualStudio3.Project3;
    using VirtualStudio3.Studio3;

    public class CgGroup_CounterLogoSettings3 : MonoBehaviour {
        [SerializeField] CgLoadImageButton3 _cgLoadImage;
        [SerializeField] CgSlider3 _cgEmission;
        [SerializeField] CgSlider3 _cgWidth;
        [SerializeField] CgSlider3 _cgHeight;
        [SerializeField] CgSlider3 _cgHorizontalPosition;
        [SerializeField] CgSlider3 _cgVerticalPosition;

        public void Configure () {
            StudioCounterLogoSettings3 settings = ProjectSystem3.currentProject.studioSetting.logoSettings;
            // Accepts png and jpg files. After a load, useImage is forced on, so the new image is
            // used even if the toggle was off.
            _cgLoadImage.Configure(settings.mediaFileName, settings.useImage, new string[] {"png", "jpg"}, delegate() {
                settings.useImage = true;
                StudioSystem3.ApplyCounterLogo(true);
                Configure();
            }, delegate(bool isOn) {
                settings.useImage = isOn;
                StudioSystem3.ApplyCounterLogo(false);
            });
            // Emission has 0 as its fourth argument here, where the background image panel uses 1.
            _cgEmission.Configure(settings.emission, 0.0f, 1.0f, 0.0f, 100.0f, " %", "f0", delegate(float f) {
                settings.emission = f;
                StudioSystem3.ApplyCounterLogo(false);
            });
            // The size and position sliders use factor 100 and " cm" with whole numbers. Width
            // spans 0.1 to 4.0 and height only 0.1 to 0.9.
            _cgWidth.Configure(settings.width, 0.1f, 4.0f, 0.5f, 100.0f, " cm", "f0", delegate(float f) {
                settings.width = f;
                StudioSystem3.ApplyCounterLogo(false);
            });
            _cgHeight.Configure(settings.height, 0.1f, 0.9f, 0.5f, 100.0f, " cm", "f0", delegate(float f) {
                settings.height = f;
                StudioSystem3.ApplyCounterLogo(false);
            });
            _cgHorizontalPosition.Configure(settings.horizontalPosition, -2.0f, 2.0f, 0.0f, 100.0f, " cm", "f0", delegate(float f) {
                settings.horizontalPosition = f;
                StudioSystem3.ApplyCounterLogo(false);
            });
            _cgVerticalPosition.Configure(settings.verticalPosition, -0.5f, 0.5f, 0.0f, 100.0f, " cm", "f0", delegate(float f) {
                settings.verticalPosition = f;
                StudioSystem3.ApplyCounterLogo(false);
            });
        }
    }
}
