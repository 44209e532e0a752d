/*
 * Holds the start and end rig settings that a marker's motion drifts between. Initialize copies
 * one base setting into both, plus a private original, before MotionAiVariations3 adjusts start
 * and end.
 */
namespace VirtualStudio3.MotionAi3
{
	public class MotionRigSettingGroup3
	{
		private readonly MotionRigSetting3 original = new MotionRigSetting3();

		/// <summary>
		/// The references are readonly but the fields inside stay mutable; the variation code edits
		/// them in place.
		/// </summary>
		public readonly MotionRigSetting3 start = new MotionRigSetting3();
		public readonly MotionRigSetting3 end = new MotionRigSetting3();

		/// <summary>
		/// Copies every channel into all three settings, so any channel the variation code leaves
		/// alone stays equal to the base.
		/// </summary>
		public void Initialize(MotionRigSetting3 rigSetting)
		{
			original.dollyX = start.dollyX = end.dollyX = rigSetting.dollyX;
			original.dollyZ = start.dollyZ = end.dollyZ = rigSetting.dollyZ;
			original.lift = start.lift = end.lift = rigSetting.lift;

			original.boomTurn = start.boomTurn = end.boomTurn = rigSetting.boomTurn;
			original.boomTilt = start.boomTilt = end.boomTilt = rigSetting.boomTilt;
			original.boomLength = start.boomLength = end.boomLength = rigSetting.boomLength;

			original.headTurn = start.headTurn = end.headTurn = rigSetting.headTurn;
			original.headTilt = start.headTilt = end.headTilt = rigSetting.headTilt;

			original.fieldOfView = start.fieldOfView = end.fieldOfView = rigSetting.fieldOfView;
			original.focusDistance = start.focusDistance = end.focusDistance = rigSetting.focusDistance;
			original.aperture = start.aperture = end.aperture = rigSetting.aperture;

			original.shakeSize = start.shakeSize = end.shakeSize = rigSetting.shakeSize;
			original.shakeSmooth = start.shakeSmooth = end.shakeSmooth = rigSetting.shakeSmooth;
		}
	}
}
