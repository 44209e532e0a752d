/*
 * Inspector panel for project-wide settings. It binds the duration, logo opacity and logo file
 * controls to the current project's projectSettings. Each callback writes its setting and then
 * triggers the matching update, either the duration-change event or an OverlaySystem3 refresh, so
 * the change takes effect at once.
 */
using VirtualStudio3.Base3;
using VirtualStudio3.Overlays3;
using VirtualStudio3.Project3;
using VirtualStudio3.Ui3.Cg3;
using UnityEngine;

namespace VirtualStudio3.Ui3.Inspector
{
	public class UiEditProjectSettings3 : MonoBehaviour, IInspectorPanel
	{
		[SerializeField] private CgIntField3 _cgProjectDuration;

		[SerializeField] private CgSlider3 _cgLogoOpacity;

		[SerializeField] private CgLoadImageButton3 _cgLogoLoad;

		public void OnOpen(InspectorArgs args)
		{
			InitializeControls();
		}

		public void OnClose()
		{
		}

		private void InitializeControls()
		{
			// Duration is counted in frames and bounded by 30 and 10000, with 30 as the default.
			// Each change raises the project-duration event.
			_cgProjectDuration.Configure(ProjectSystem3.currentProject.projectSettings.projectDurationFrames, 30, 10000,
				30,d =>
				{
					ProjectSystem3.currentProject.projectSettings.projectDurationFrames = d;
					ApiEvents3.Do_ChangeProjectDuration();
				});

			_cgLogoOpacity.Configure(ProjectSystem3.currentProject.projectSettings.overlayLogoOpacity, 0f, 1f, 0.5f,
				100f, " %", "f0", f =>
				{
					ProjectSystem3.currentProject.projectSettings.overlayLogoOpacity = f;
					OverlaySystem3.UpdateLogoOpacity();
				});

			// "png" is passed as the only extension. Both loading a file and switching the logo on
			// or off refresh the logo texture.
			_cgLogoLoad.Configure(ProjectSystem3.currentProject.projectSettings.overlayLogoFileName,
				ProjectSystem3.currentProject.projectSettings.useOverlayLogo,
				new[] { "png" }, () => { OverlaySystem3.UpdateLogoTexture(); },
				isOn =>
				{
					// The flag is stored before the texture refresh is requested.
					ProjectSystem3.currentProject.projectSettings.useOverlayLogo = isOn;
					OverlaySystem3.UpdateLogoTexture();

				});
		}
	}
}
