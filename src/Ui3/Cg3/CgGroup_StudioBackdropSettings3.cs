/*
 * Edits the current project's studio backdrop through two controls: an image loaded from disk with
 * a use toggle, and an emission slider from 0 to 1 shown as a percentage. Each change writes into
 * the project's backdrop settings and then calls StudioSystem3.ApplyStudioBackdrop.
 */
using UnityEngine;
using VirtualStudio3.Project3;
using VirtualStudio3.Studio3;
using static VirtualStudio3.Base3.Api3;

namespace VirtualStudio3.Ui3.Cg3
{
    public class CgGroup_StudioBackdropSettings3 : MonoBehaviour
    {
        [SerializeField] private CgLoadImageButton3 _cgLoadImage;
        [SerializeField] private CgSlider3 _cgEmission;

        public void Configure()
        {
            var settings = ProjectSystem3.currentProject.studioSetting.backdropSettings;

            _cgLoadImage.Configure(settings.mediaFileName, settings.useImage, new [] {"png", "jpg"}, () =>
            {
                // After a new image loads, it is switched on, and Configure runs again so the
                // controls re-read the settings.
                settings.useImage = true;
                StudioSystem3.ApplyStudioBackdrop(true);
                Configure();
            }, isOn =>
            {
                settings.useImage = isOn;
                StudioSystem3.ApplyStudioBackdrop(false);
            });

            _cgEmission.Configure(settings.emission, 0f, 1f, 0f, 100, " %", "f0", f =>
            {
                settings.emission = f;
                StudioSystem3.ApplyStudioBackdrop(false);
            });
        }
    }
}
