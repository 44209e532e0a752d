/*
 * Inspector panel for overlay clips. On open it binds the clip parameters, the media file info,
 * and the opacity, key and remove-black controls to the clip's overlayParams. Video clips also
 * show the in/out and audio editors, while other media types hide them. Slider and toggle changes
 * are passed to Api3 setters, which receive only the new value and not the clip.
 */
using System.IO;
using VirtualStudio3.Base3;
using VirtualStudio3.Composition3;
using VirtualStudio3.Ui3.Cg3;
using VirtualStudio3.Project3;
using VirtualStudio3.Ui3.Timeline;
using UnityEngine;

namespace VirtualStudio3.Ui3.Inspector
{
	public class UiEditOverlayClip3 : MonoBehaviour, IInspectorPanel
	{
		[SerializeField] private CgClipParams3 _cgClipParams;

		private CompositionClip3 _clip;

		[SerializeField] private CgMediaFile3 _cgMediaInfo;

		[SerializeField] private CgMediaInOutEditor3 _cgInOutEditor;

		[SerializeField] private CgGroup_MediaAudio3 _cgGroupAudio;

		[SerializeField] private CgSlider3 _cgOpacity;

		[SerializeField] private CgToggle3 _cgKeyActive;

		[SerializeField] private CgSlider3 _cgRemoveBlack;

		public void OnOpen(InspectorArgs args)
		{
			Initialize(args.clip);
		}

		public void OnClose()
		{
		}

		private void Initialize(CompositionClip3 clip)
		{
			_clip = clip;
			_cgClipParams.Initialize(_clip);
			// The media file path is the project's media folder joined with the clip's media pool
			// file name.
			var mediaFilename = Path.Combine(ProjectSystem3.currentProjectInfo.mediaPath,
				_clip.mediaParams.mediaPoolFileName);
			_cgMediaInfo.Configure(mediaFilename);
			if (_clip.mediaParams.type == MediaType3.Video)
			{
				_cgInOutEditor.gameObject.SetActive(true);
				_cgGroupAudio.gameObject.SetActive(true);
				_cgGroupAudio.Initialize(_clip.mediaAudioParams);
				_cgInOutEditor.Configure(_clip, () =>
				{
					// After in/out edits, the timeline entry keyed by the clip's uid is told to
					// apply the changes.
					UiTimeline3.timelineClips[clip.uid].ApplyChanges();
				});
			}
			else
			{
				_cgGroupAudio.gameObject.SetActive(false);
				_cgInOutEditor.gameObject.SetActive(false);
			}

			var overlayParams = _clip.overlayParams;
			// The values 0 and 1 bound the slider. The factor 100, the " %" suffix and the "f1"
			// format shape its label.
			_cgOpacity.Configure(overlayParams.opacity, 0f, 1f, 1f, 100f, " %", "f1",f=>{Api3.Set_OverlayClip_Opacity(f); });
			_cgKeyActive.Configure(overlayParams.keyActive, isOn => { Api3.Set_OverlayClip_KeyActive(isOn); });
			_cgRemoveBlack.Configure(overlayParams.removeBlack, 0f, 1f, 0f, 100f, " %", "f1", f => { Api3.Set_OverlayClip_RemoveBlack(f); });
		}
	}
}
