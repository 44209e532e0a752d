/*
 * Central switch for the inspector, keeping at most one panel open at a time. The scene instance
 * stores itself in a static field in Awake so the static methods can reach its panel references;
 * it then opens the None panel and listens for doUpdateInspector. UpdateInspector picks a panel
 * from the current clip selection. OpenPanel closes every panel, opens the requested one with its
 * args, and broadcasts the result through onPanelChanged. The static methods need a live instance,
 * and OnDestroy clears it and removes the listener.
 */
using VirtualStudio3.Base3;
using VirtualStudio3.Dve3;
using VirtualStudio3.Overlays3;
using VirtualStudio3.Composition3;
using VirtualStudio3.Media3;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using VirtualStudio3.Ui3.Cg3;
using VirtualStudio3.Ui3.Timeline;

namespace VirtualStudio3.Ui3.Inspector
{
	public class UiInspector3 : MonoBehaviour
	{
		/// <summary>
		/// Set in Awake and cleared in OnDestroy. Every static method that opens or closes panels
		/// dereferences it.
		/// </summary>
		private static UiInspector3 _instance;

		/// <summary>
		/// Holds the last requested panel, including values that fall to the default branch of
		/// OpenPanel.
		/// </summary>
		private static InspectorPanel currentPanel = InspectorPanel.None;
		public static readonly UnityEvent<InspectorPanel> onPanelChanged = new UnityEvent<InspectorPanel>();

		public UiInspectorPanel3 _blockMultiEdit;
		
		public UiInspectorPanel3 _editNone;
		public UiInspectorPanel3 _editMediaPoolItem;
		public UiInspectorPanel3 _editActorClip;
		public UiInspectorPanel3 _editDisplayClip;
		public UiInspectorPanel3 _editOverlayClip;
		public UiInspectorPanel3 _editMarker;
		public UiInspectorPanel3 _editTransition;
		public UiInspectorPanel3 _editPostProcessing;
		public UiInspectorPanel3 _editLighting;
		public UiInspectorPanel3 _editStudio;
		public UiInspectorPanel3 _editProjectSettings;

		private void Awake()
		{
			_instance = this;
			OpenPanel(InspectorPanel.None);
			ApiEvents3.doUpdateInspector.AddListener(UpdateInspector);
		}

		private void OnDestroy()
		{
			_instance = null;
			ApiEvents3.doUpdateInspector.RemoveListener(UpdateInspector);
		}

		public static void UpdateFromSelection()
		{
			UpdateInspector();
		}

		private static void UpdateInspector()
		{
			// An empty selection shows the None panel.
			if (ClipSelection3.selection.Count == 0)
			{
				OpenPanel(InspectorPanel.None);
				return;
			}

			// A mixed-type multi-selection blocks editing. A multi-selection of a single type
			// falls through and edits the last clip.
			if ((ClipSelection3.selection.Count > 1) && !ClipSelection3.allClipsAreOfSameType)
			{
				OpenPanel(InspectorPanel.BlockMultiEdit);
				return;
			}

			// For example, with three Overlay clips selected, the OverlayClip panel opens for the
			// last one.
			var lastClip = ClipSelection3.GetLastClipInSelection();
			// Clip types without a case here call no OpenPanel, so the current panel stays as it
			// is.
			switch (lastClip.clipType)
			{
				case CompositionClipType3.Actor:
					OpenPanel(InspectorPanel.ActorClip, new InspectorArgs{clip = lastClip});
					break;
				case CompositionClipType3.Motion:
					// OpenPanel has no case for MotionClip, so it takes the default branch. No
					// panel opens, yet currentPanel and the event still report MotionClip.
					OpenPanel(InspectorPanel.MotionClip, new InspectorArgs{clip = lastClip});
					break;
				case CompositionClipType3.Display:
					OpenPanel(InspectorPanel.DisplayClip, new InspectorArgs{clip = lastClip});
					break;
				case CompositionClipType3.Overlay:
					OpenPanel(InspectorPanel.OverlayClip, new InspectorArgs{clip = lastClip});
					break;
				case CompositionClipType3.Marker:
					OpenPanel(InspectorPanel.Marker, new InspectorArgs{clip = lastClip});
					break;
			}
		}

		public static void OpenTransitionEditor(DveTransition3 transition)
		{
			OpenPanel(InspectorPanel.Transition, new InspectorArgs{transition = transition});
		}

		public static void OpenPanel(InspectorPanel panel, InspectorArgs args = null)
		{
			// Closing first leaves only the requested panel's viewport active and gives each
			// previous panel its OnClose call.
			CloseAllPanels();

			currentPanel = panel;
			switch (panel)
			{
				case InspectorPanel.None:
					_instance._editNone.Open(args);
					break;
				case InspectorPanel.BlockMultiEdit:
					_instance._blockMultiEdit.Open(args);
					break;
				case InspectorPanel.MediaPoolItem:
					_instance._editMediaPoolItem.Open(args);
					break;
				case InspectorPanel.ActorClip:
					_instance._editActorClip.Open(args);
					break;
				case InspectorPanel.DisplayClip:
					_instance._editDisplayClip.Open(args);
					break;
				case InspectorPanel.OverlayClip:
					_instance._editOverlayClip.Open(args);
					break;
				case InspectorPanel.Marker:
					_instance._editMarker.Open(args);
					break;
				case InspectorPanel.Transition:
					_instance._editTransition.Open(args);
					break;
				case InspectorPanel.PostProcessing:
					_instance._editPostProcessing.Open(args);
					break;
				case InspectorPanel.Lighting:
					_instance._editLighting.Open(args);
					break;
				case InspectorPanel.Studio:
					_instance._editStudio.Open(args);
					break;
				case InspectorPanel.ProjectSettings:
					_instance._editProjectSettings.Open(args);
					break;
				default:
					// For unmatched panels nothing opens. The panels were already closed above.
					CloseAllPanels();
					break;
			}

			// Fires after the open, with the requested value even when the default branch ran.
			onPanelChanged.Invoke(currentPanel);
		}

		private static void CloseAllPanels()
		{
			_instance._editNone.Close();
			_instance._blockMultiEdit.Close();
			_instance._editMediaPoolItem.Close();
			_instance._editActorClip.Close();
			_instance._editDisplayClip.Close();
			_instance._editOverlayClip.Close();
			_instance._editMarker.Close();
			_instance._editTransition.Close();
			_instance._editPostProcessing.Close();
			_instance._editLighting.Close();
			_instance._editStudio.Close();
			_instance._editProjectSettings.Close();
		}
	}
}
