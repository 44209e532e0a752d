/*
 * Inspector panel for a transition between clips. It binds the effect, softness, invert and flip
 * controls to the DveTransition3 and hides the duration slider. Each callback first updates the
 * transition object, then mirrors the value into a clip's media params. For Start and Cross
 * transitions the value goes into the foreground clip's startTransition; for any other type it
 * goes into the background clip's endTransition. The callback then reports that clip as changed. A
 * new control needs the same two writes, or the clip data and the transition object will disagree.
 */
using VirtualStudio3.Base3;
using VirtualStudio3.Dve3;
using VirtualStudio3.Ui3.Cg3;
using UnityEngine;

namespace VirtualStudio3.Ui3.Inspector
{
	public class UiEditTransition3 : MonoBehaviour, IInspectorPanel
	{
		[SerializeField] private CgSelectTransition3 _cgSelectTransition;

		[SerializeField] private CgSlider3 _cgDuration;

		[SerializeField] private CgSlider3 _cgSoftness;

		[SerializeField] private CgToggle3 _cgInvert;

		[SerializeField] private CgToggle3 _cgFlipH;

		[SerializeField] private CgToggle3 _cgFlipV;

		private DveTransition3 _transition;

		public void OnOpen(InspectorArgs args)
		{
			Initialize(args.transition);
		}

		public void OnClose()
		{
		}

		private void Initialize(DveTransition3 transition)
		{
			_transition = transition;

			_cgSelectTransition.Configure(_transition, effect =>
			{
				_transition.effect = effect;
				// Start and Cross write to the foreground clip's start transition. Every other
				// type writes to the background clip's end transition.
				if (_transition.type == DveTransitionType3.Start || _transition.type == DveTransitionType3.Cross)
				{
					_transition.foregroundClip.mediaParams.startTransition.effect = _transition.effect;
					// The change event is raised only for the clip whose params were just written.
					ApiEvents3.OnClipValuesChanged(_transition.foregroundClip);
				}
				else
				{
					_transition.backgroundClip.mediaParams.endTransition.effect = _transition.effect;
					ApiEvents3.OnClipValuesChanged(_transition.backgroundClip);
				}
			});

			// The duration slider is hidden and is not configured here.
			_cgDuration.gameObject.SetActive(false);

			// Softness stays in 0 to 1 and is labeled as a whole percent, so 0.5 reads as 50 %.
			_cgSoftness.Configure(_transition.softness, 0f, 1f, 0f, 100f, " %", "f0", f =>
			{
				_transition.softness = f;
				if (_transition.type == DveTransitionType3.Start || _transition.type == DveTransitionType3.Cross)
				{
					_transition.foregroundClip.mediaParams.startTransition.softness = _transition.softness;
					ApiEvents3.OnClipValuesChanged(_transition.foregroundClip);
				}
				else
				{
					_transition.backgroundClip.mediaParams.endTransition.softness = _transition.softness;
					ApiEvents3.OnClipValuesChanged(_transition.backgroundClip);
				}
			});
			
			// The three toggles follow the same pattern as effect and softness: update the
			// transition, then mirror the value into the chosen clip.
			_cgInvert.Configure(_transition.invert, isOn =>
			{
				_transition.invert = isOn;
				if (_transition.type == DveTransitionType3.Start || _transition.type == DveTransitionType3.Cross)
				{
					_transition.foregroundClip.mediaParams.startTransition.invert = _transition.invert;
					ApiEvents3.OnClipValuesChanged(_transition.foregroundClip);
				}
				else
				{
					_transition.backgroundClip.mediaParams.endTransition.invert = _transition.invert;
					ApiEvents3.OnClipValuesChanged(_transition.backgroundClip);
				}
			});
			

			_cgFlipH.Configure(_transition.flipH, isOn =>
			{
				_transition.flipH = isOn;
				if (_transition.type == DveTransitionType3.Start || _transition.type == DveTransitionType3.Cross)
				{
					_transition.foregroundClip.mediaParams.startTransition.flipH = _transition.flipH;
					ApiEvents3.OnClipValuesChanged(_transition.foregroundClip);
				}
				else
				{
					_transition.backgroundClip.mediaParams.endTransition.flipH = _transition.flipH;
					ApiEvents3.OnClipValuesChanged(_transition.backgroundClip);
				}
			});

			_cgFlipV.Configure(_transition.flipV, isOn =>
			{
				_transition.flipV = isOn;
				if (_transition.type == DveTransitionType3.Start || _transition.type == DveTransitionType3.Cross)
				{
					_transition.foregroundClip.mediaParams.startTransition.flipV = _transition.flipV;
					ApiEvents3.OnClipValuesChanged(_transition.foregroundClip);
				}
				else
				{
					_transition.backgroundClip.mediaParams.endTransition.flipV = _transition.flipV;
					ApiEvents3.OnClipValuesChanged(_transition.backgroundClip);
				}
			});
		}
	}
}
