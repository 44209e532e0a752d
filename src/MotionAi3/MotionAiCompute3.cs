/*
 * Builds a per-frame camera track for the whole project from the active marker clips.
 * UpdateMotionSequence runs when the duration changes or when an update is requested. It filters
 * and sorts the markers and cuts the timeline into parts, one per marker. It stores a rig setting
 * and a start/end variation group on each marker, then fills the static motionFrames array part by
 * part. Each frame blends a slow drift within the part with an optional transition toward the next
 * marker's rig, then adds shake. Listeners to onMotionSequenceUpdated read motionFrames
 * afterwards.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using VirtualStudio3.Base3;
using VirtualStudio3.Composition3;
using VirtualStudio3.Project3;

namespace VirtualStudio3.MotionAi3
{
	public class MotionAiCompute3 : MonoBehaviour
	{
		public static readonly List<MotionSequencePart3>
			_sequenceParts = new List<MotionSequencePart3>();

		public static readonly UnityEvent onMotionSequenceUpdated = new UnityEvent();

		/// <summary>
		/// Sized duration+1 so that frame index duration is valid. It is allocated only in
		/// OnDurationChanged, so the other methods depend on that event having fired first.
		/// </summary>
		public static MotionFrame3[] motionFrames;

		private List<CompositionClip3> filteredMarkers = new List<CompositionClip3>();
		/// <summary>
		/// Reused scratch setting for LerpMotion. Each result is copied into a new MotionFrame3
		/// before the next call overwrites it.
		/// </summary>
		private readonly MotionRigSetting3 _lerpRigSetting = new MotionRigSetting3();

		void Awake()
		{
			ApiEvents3.onDurationChanged.AddListener(OnDurationChanged);
			ApiEvents3.doUpdateMotionSequence.AddListener(UpdateMotionSequence);
		}

		void OnDestroy()
		{
			ApiEvents3.onDurationChanged.RemoveListener(OnDurationChanged);
			ApiEvents3.doUpdateMotionSequence.RemoveListener(UpdateMotionSequence);
		}

		private void OnDurationChanged(int duration)
		{
			motionFrames = new MotionFrame3[duration + 1];
			UpdateMotionSequence();
		}

		private void UpdateMotionSequence()
		{
			var markers = ProjectSystem3.currentProject.clips[CompositionClipType3.Marker];

			if (markers.Count == 0)
			{
				ClearMotionSequence();
				return;
			}

			filteredMarkers.Clear();
			
			foreach (var c in markers)
			{
				// A marker counts only when it is placed, active and starts before the project
				// end. Every later frame index is derived from these start frames.
				if (!c.isMisplaced && c.clipParams.isActive && c.clipParams.startFrame < ProjectSystem3.currentProject.projectSettings.projectDurationFrames)
					filteredMarkers.Add(c);
			}
			
			// Parts are built from neighbouring markers, so they must be in timeline order.
			filteredMarkers = filteredMarkers.OrderBy(o => o.clipParams.startFrame).ToList();

			if (filteredMarkers.Count == 0)
			{
				ClearMotionSequence();
				return;
			}

			_sequenceParts.Clear();

			for (var i = 0; i < filteredMarkers.Count; i++)
			{
				var part = new MotionSequencePart3();

				// Every part except the last ends one frame before the next marker. For markers at
				// 10 and 40 in a 100-frame project, part 0 gets startFrame 10 and duration
				// 40-10-1=29. Two markers on the same frame give duration -1, and ComputeMotion
				// then writes no frames for that part.
				if (i < filteredMarkers.Count - 1)
				{
					part.markerStart = filteredMarkers[i];
					part.startFrame = filteredMarkers[i].clipParams.startFrame;

					part.markerEnd = filteredMarkers[i + 1];
					part.durationFrames =
						filteredMarkers[i + 1].clipParams.startFrame - filteredMarkers[i].clipParams.startFrame - 1;

					// The first part is stretched back to frame 0. With the example above it
					// becomes startFrame 0, duration 39, covering frames 0..39, so no frame before
					// the first marker stays unset.
					if (i == 0)
					{
						part.startFrame = 0;
						part.durationFrames = filteredMarkers[i + 1].clipParams.startFrame - 1;
					}

					_sequenceParts.Add(part);
				}
				else
				{
					part.markerStart = filteredMarkers[i];
					part.startFrame = filteredMarkers[i].clipParams.startFrame;

					// The last part transitions toward its own marker. It covers
					// start..projectDuration: for the marker at 40 that is duration 60, frames
					// 40..100.
					part.markerEnd = filteredMarkers[i];
					part.durationFrames = ProjectSystem3.currentProject.projectSettings.projectDurationFrames -
					                      filteredMarkers[i].clipParams.startFrame;

					if (i == 0)
					{
						part.startFrame = 0;
						part.durationFrames = ProjectSystem3.currentProject.projectSettings.projectDurationFrames;
					}

					_sequenceParts.Add(part);
				}

				// The setup is written onto the start marker, so a marker's motion follows its
				// part's length as well as its own parameters.
				part.markerStart.motionAiParams.durationFrames = part.durationFrames;

				part.markerStart.motionAiParams.baseRigSetting =
					MotionAiSystem3.ComputeRigSetting(part.markerStart.motionAiParams);
				
				part.markerStart.motionAiParams.rigVariationGroupStart =
					MotionAiVariations3.ComputeRigGroup(part.markerStart.motionAiParams.baseRigSetting, part);
			}

			// This runs in a second pass because ComputeMotion reads markerEnd's
			// rigVariationGroupStart. For every part but the last, that marker is the next part's
			// start marker, which the first loop fills only in a later iteration.
			foreach (var part in _sequenceParts)
			{
				ComputeMotion(part);
			}

			onMotionSequenceUpdated.Invoke();
		}

		private void ClearMotionSequence()
		{
			// Used when no marker qualifies: every frame gets the same fixed camera pose and the
			// part list is emptied.
			var frame = new MotionFrame3
			{
				cameraPosition = new Vector3(0 ,1, -10),
				fieldOfView = 35,
				cameraAngles = Vector3.zero
			};

			for (var i = 0; i < motionFrames.Length; i++)
			{
				motionFrames[i] = frame;
			}
			
			_sequenceParts.Clear();
			onMotionSequenceUpdated.Invoke();
		}

		private void ComputeMotion(MotionSequencePart3 part)
		{
			var rigVarStart = part.markerStart.motionAiParams.rigVariationGroupStart;
			var rigVarEnd = part.markerEnd.motionAiParams.rigVariationGroupStart;

			var curveType = part.markerStart.motionAiParams.motionCurveType;
			// Both normalized values scale to the part length. For duration 100, start 0.6 and
			// length 0.3 give startInFrame 60, inTransitionFrames 30 and inTransitionEndFrame 91.
			var startInFrame = Mathf.RoundToInt(part.markerStart.motionAiParams.motionStartNormalized * part.durationFrames);
			var inTransitionFrames = Mathf.RoundToInt(part.markerStart.motionAiParams.motionLengthNormalized * part.durationFrames);
			
			var inTransitionEndFrame = startInFrame + inTransitionFrames + 1;
			
			// The bound is inclusive, so a part writes durationFrames+1 frames, which reach up to
			// the next part's first frame. Parts are computed in order, so the later part
			// overwrites that shared frame.
			for (var i = 0; i <= part.durationFrames; i++)
			{
				var f = part.startFrame + i;

				// SingleMarker parts never transition. They only drift from the variation group's
				// start to its end across the whole part.
				if (curveType == MotionCurveType3.SingleMarker)
				{
					var t = Mathf.InverseLerp(0, part.durationFrames, i);
					motionFrames[f] = LerpMotion(rigVarStart.start, rigVarStart.end, MotionCurveType3.SmoothInOut, t);
					motionFrames[f] = MotionAiVariations3.ShakeMotionFrame(motionFrames[f], f, part);
				}
				else if (i < startInFrame) // not in range
				{
					var t = Mathf.InverseLerp(0, part.durationFrames, i);
					motionFrames[f] = LerpMotion(rigVarStart.start, rigVarStart.end, MotionCurveType3.SmoothInOut, t);
					motionFrames[f] = MotionAiVariations3.ShakeMotionFrame(motionFrames[f], f, part);
				}
				else // in transition
				{
					// Past startInFrame the drift is still computed. ti rises 0..1 over
					// startInFrame..inTransitionEndFrame (InverseLerp clamps), so with the numbers
					// above, frame 75 has ti=15/31≈0.48, and every frame from 91 on uses ti=1.
					var t = Mathf.InverseLerp(0, part.durationFrames, i);
					var vs = LerpMotion(rigVarStart.start, rigVarStart.end, MotionCurveType3.SmoothInOut, t);

					var ti = Mathf.InverseLerp(startInFrame, inTransitionEndFrame, i);
					var rs = LerpMotion(rigVarStart.start, rigVarEnd.start, curveType, ti);
					
					// Blending with the same ti fades from pure drift into the move toward the
					// next marker's start rig, which is shaped by the marker's own curve type.
					motionFrames[f] = LerpMotionFrames(vs, rs, ti);
					motionFrames[f] = MotionAiVariations3.ShakeMotionFrame(motionFrames[f], f, part);
				}
			}
		}

		private MotionFrame3 LerpMotionFrames(MotionFrame3 variationFrame, MotionFrame3 transitionFrame, float t)
		{
			// The blend weight always goes through the SmoothInOut curve, whatever curve shaped
			// the transition itself.
			var v = MotionAiBase3.motionCurves[MotionCurveType3.SmoothInOut].Evaluate(t);

			var angles = new Vector3
			{
				x = Mathf.LerpAngle(variationFrame.cameraAngles.x, transitionFrame.cameraAngles.x, v),
				y = Mathf.LerpAngle(variationFrame.cameraAngles.y, transitionFrame.cameraAngles.y, v),
				z = Mathf.LerpAngle(variationFrame.cameraAngles.z, transitionFrame.cameraAngles.z, v)
			};

			return new MotionFrame3
			{
				cameraAngles = angles,
				cameraPosition = Vector3.Lerp(variationFrame.cameraPosition, transitionFrame.cameraPosition, v),
				fieldOfView = Mathf.Lerp(variationFrame.fieldOfView, transitionFrame.fieldOfView, v),
				aperture = Mathf.Lerp(variationFrame.aperture, transitionFrame.aperture, v),
				focusDistance = Mathf.Lerp(variationFrame.focusDistance, transitionFrame.focusDistance, v)
			};
		}

		private MotionFrame3 LerpMotion(MotionRigSetting3 rigStart, MotionRigSetting3 rigEnd, MotionCurveType3 curveType, float t)
		{
			// The curve remaps t before every channel is interpolated, so all rig channels share
			// one eased progress value.
			var v = MotionAiBase3.motionCurves[curveType].Evaluate(t);
			
			_lerpRigSetting.dollyX = Mathf.Lerp(rigStart.dollyX, rigEnd.dollyX, v);
			_lerpRigSetting.dollyZ = Mathf.Lerp(rigStart.dollyZ, rigEnd.dollyZ, v);
			_lerpRigSetting.lift = Mathf.Lerp(rigStart.lift, rigEnd.lift, v);

			// Rotation channels use LerpAngle for the same wrap reason. Turn values read back from
			// the rig can be, for example, 345 rather than -15.
			_lerpRigSetting.boomTurn = Mathf.LerpAngle(rigStart.boomTurn, rigEnd.boomTurn, v);
			_lerpRigSetting.boomTilt = Mathf.LerpAngle(rigStart.boomTilt, rigEnd.boomTilt, v);
			_lerpRigSetting.boomLength = Mathf.Lerp(rigStart.boomLength, rigEnd.boomLength, v);

			_lerpRigSetting.headTurn = Mathf.LerpAngle(rigStart.headTurn, rigEnd.headTurn, v);
			_lerpRigSetting.headTilt = Mathf.LerpAngle(rigStart.headTilt, rigEnd.headTilt, v);

			_lerpRigSetting.fieldOfView = Mathf.Lerp(rigStart.fieldOfView, rigEnd.fieldOfView, v);
			_lerpRigSetting.focusDistance = Mathf.Lerp(rigStart.focusDistance, rigEnd.focusDistance, v);
			_lerpRigSetting.aperture = Mathf.Lerp(rigStart.aperture, rigEnd.aperture, v);

			_lerpRigSetting.shakeSize = Mathf.Lerp(rigStart.shakeSize, rigEnd.shakeSize, v);
			_lerpRigSetting.shakeSmooth = Mathf.Lerp(rigStart.shakeSmooth, rigEnd.shakeSmooth, v);

			// The dollyZ, lift, boom and head channels go through the helper transform to become a
			// world camera position and angles. fieldOfView, aperture and focusDistance are copied
			// straight into the frame.
			return MotionAiHelper3.ConvertRigToMotionFrame(_lerpRigSetting);
		}
	}
}
