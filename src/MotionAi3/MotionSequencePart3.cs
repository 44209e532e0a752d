/*
 * Describes one timeline part: the marker that defines its motion, the marker it transitions
 * toward (itself for the last part), its first frame and its length. The part covers
 * durationFrames+1 frames.
 */
using System;
using VirtualStudio3.Composition3;

namespace VirtualStudio3.MotionAi3
{
	[Serializable]
	public class MotionSequencePart3
	{
		public CompositionClip3 markerStart;
		public CompositionClip3 markerEnd;

		public int startFrame;

		public int durationFrames;
	}
}
