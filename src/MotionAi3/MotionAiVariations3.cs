/*
 * Adds deterministic variation to a marker's base rig. A start and an end copy are pushed apart on
 * five channels by seeded random amounts scaled by view size and AI strength. The marker's manual
 * view offsets are then added to both copies. ShakeMotionFrame adds a sine-based position wobble
 * to computed frames, fading it out near the part's ends.
 */
using System;
using UnityEngine;
using VirtualStudio3.Composition3;

namespace VirtualStudio3.MotionAi3
{
	public static class MotionAiVariations3
	{
		public static MotionRigSettingGroup3 ComputeRigGroup(MotionRigSetting3 rigSetting, MotionSequencePart3 part)
		{
			var group = new MotionRigSettingGroup3();
			group.Initialize(rigSetting);
			ApplyMotionVariationToRigs(group, part);
			
			return group;
		}

		private static void ApplyMotionVariationToRigs(MotionRigSettingGroup3 group, MotionSequencePart3 part)
		{
			var marker = part.markerStart;
			var viewOffset = marker.motionAiParams.viewOffset;

			var viewSize = marker.motionAiParams.viewSetting.viewSize;

			var aiStrength = marker.motionAiParams.motionAi.strength;
			var variant = marker.motionAiParams.motionAi.variant;

			// Each channel adds its own constant to the variant seed, so the five channels get
			// different random values. The same variant still reproduces the same motion.
			var boomLengthDelta = ComputeDelta(0.05f, 1.5f, viewSize, variant, 0) * aiStrength;
			var boomTurnDelta = ComputeDelta(1f, 20f, viewSize, variant, 1) * aiStrength;
			var boomTiltDelta = ComputeDelta(0.1f, 10f, viewSize, variant, 2) * aiStrength;
			var dollyXDelta = ComputeDelta(0.01f, 0.2f, viewSize, variant, 3) * aiStrength;
			var liftDelta = ComputeDelta(0.01f, 1f, viewSize, variant, 4) * aiStrength;

			// Every weight is currently 0.5, which splits each delta evenly: the start moves by
			// +delta/2 and the end by −delta/2, so they sit symmetrically around the base.
			var boomLengthWeight = ComputeWeightBoomLength(marker, part);
			var boomTurnWeight = ComputeWeightBoomTurn(marker, part);
			var boomTiltWeight = ComputeWeightBoomTilt(marker, part);
			var dollyXWeight = ComputeWeightDollyX(marker, part);
			var liftWeight = ComputeWeightLift(marker, part);

			group.start.dollyX += dollyXDelta * dollyXWeight;
			group.start.lift += liftDelta * liftWeight;
			group.start.boomTurn += boomTurnDelta * boomTurnWeight;
			group.start.boomTilt += boomTiltDelta * boomTiltWeight;
			group.start.boomLength += boomLengthDelta * boomLengthWeight;

			// With weight w, start and end are always a full delta apart. For a boom turn delta of
			// 8.5, start is +4.25° and end is −4.25°.
			group.end.dollyX -= dollyXDelta * (1 - dollyXWeight);
			group.end.lift -= liftDelta * (1 - liftWeight);
			group.end.boomTurn -= boomTurnDelta * (1 - boomTurnWeight);
			group.end.boomTilt -= boomTiltDelta * (1 - boomTiltWeight);
			group.end.boomLength -= boomLengthDelta * (1 - boomLengthWeight);

			// View offsets shift start and end equally, so they move the whole motion without
			// changing its range. Direction is scaled to 20° per unit and line of sight to 5° per
			// unit.
			group.start.dollyX += viewOffset.horizontal * 1;
			group.start.lift += viewOffset.height * 1;
			group.start.boomTurn += viewOffset.direction * 20;
			group.start.boomTilt += viewOffset.lineOfSight * 5;
			group.start.boomLength += viewOffset.distance * 1;

			group.end.dollyX += viewOffset.horizontal * 1;
			group.end.lift += viewOffset.height * 1;
			group.end.boomTurn += viewOffset.direction * 20;
			group.end.boomTilt += viewOffset.lineOfSight * 5;
			group.end.boomLength += viewOffset.distance * 1;
		}

		public static MotionFrame3 ShakeMotionFrame(MotionFrame3 motionFrame, int index, MotionSequencePart3 part)
		{
			// This is the frame's normalized position within its part, clamped to 0..1. A part of
			// duration 0 gives 0.
			var f = Mathf.InverseLerp(0, part.durationFrames, index - part.startFrame);

			var motionAi = part.markerStart.motionAiParams.motionAi;
			// Frequencies grow with speed and differ per axis. The added constants keep each
			// axis's sine from being centred on zero.
			var px = Mathf.Sin(f * (motionAi.speed * 63)) + 0.234f;
			var py = Mathf.Sin(f * (motionAi.speed * 78)) + 0.567f;
			var pz = Mathf.Sin(f * (motionAi.speed * 34)) + 0.890f;

			var positionShake = Vector3.zero;
			// Amplitude is one hundredth of stress on every axis. Only position is shaken; angles,
			// field of view and focus stay as computed.
			positionShake.x = px * (motionAi.stress * 0.01f);
			positionShake.y = py * (motionAi.stress * 0.01f);
			positionShake.z = pz * (motionAi.stress * 0.01f);

			// remove the shake on the start and end of the motion part
			var easeIn = Mathf.Min(f * 10, (1 - f) * 10);
			// The factor ramps over the first and last 10% of the part. At f=0.05 it is 0.5, it is
			// 1 from f=0.1 to 0.9, and it is 0 at both ends.
			easeIn = Mathf.Clamp01(easeIn);
			positionShake *= easeIn;

			var p = motionFrame.cameraPosition;
			p.x += positionShake.x;
			p.y += positionShake.y;
			p.z += positionShake.z;
			motionFrame.cameraPosition = p;

			return motionFrame;
		}

		private static float ComputeDelta(float min, float max, ViewSize3 viewSize, int seed, int extraSeed)
		{
			// Larger view size values give smaller deltas: value 0 gives factor 1 and value 5
			// gives 0. For boom turn at value 1 the amplitude is 20·0.8+1 = 17, so a random 0.5
			// gives 8.5 before strength is applied.
			var distanceFactor = 1 - (int)viewSize / 5f;
			return ((max * distanceFactor) + min) * SeedRandom(seed + extraSeed, -1, 1);
		}

		private static float ComputeWeightBoomLength(CompositionClip3 marker, MotionSequencePart3 part)
		{
			return 0.5f;
		}

		private static float ComputeWeightBoomTurn(CompositionClip3 marker, MotionSequencePart3 part)
		{
			return 0.5f;
		}

		private static float ComputeWeightBoomTilt(CompositionClip3 marker, MotionSequencePart3 part)
		{
			return 0.5f;
		}

		private static float ComputeWeightDollyX(CompositionClip3 marker, MotionSequencePart3 part)
		{
			return 0.5f;
		}

		private static float ComputeWeightLift(CompositionClip3 marker, MotionSequencePart3 part)
		{
			return 0.5f;
		}
		
		private static float SeedRandom(int seed, float min = -1, float max = 1)
		{
			// A new generator seeded each call returns the first value of that seed's sequence,
			// mapped from [0,1) to [min,max).
			var random = new System.Random(seed);
			return (float)random.NextDouble() * (max - min) + min;
		}
	}
}
