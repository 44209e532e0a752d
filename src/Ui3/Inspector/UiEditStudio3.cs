/*
 * Inspector panel for the studio set. Opening it asks each of the five settings groups (floor,
 * counter, counter logo, backdrop and background image) to configure itself, passing no arguments.
 * Closing it does nothing.
 */
using VirtualStudio3.Ui3.Cg3;
using UnityEngine;

namespace VirtualStudio3.Ui3.Inspector
{
	public class UiEditStudio3 : MonoBehaviour, IInspectorPanel
	{
		[SerializeField] private CgGroup_FloorSettings3 _cgFloorSettings;
		[SerializeField] private CgGroup_CounterSettings3 _cgCounterSettings;
		[SerializeField] private CgGroup_CounterLogoSettings3 _cgCounterLogoSettings;
		[SerializeField] private CgGroup_StudioBackdropSettings3 _cgbBackdropSettings;
		[SerializeField] private CgGroup_BackgroundImage3 _cgbBackgroundSettings;
		public void OnOpen(InspectorArgs args)
		{
			Initialize();
		}

		public void OnClose()
		{
		}
		
		/// <summary>
		/// These groups are configured in the same fixed order every time the panel opens.
		/// </summary>
		private void Initialize()
		{
			_cgFloorSettings.Configure();
			_cgCounterSettings.Configure();
			_cgCounterLogoSettings.Configure();
			_cgbBackdropSettings.Configure();
			_cgbBackgroundSettings.Configure();
		}
	}
}
