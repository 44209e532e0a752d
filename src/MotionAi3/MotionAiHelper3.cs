/*
 * Turns a rig setting into a camera pose by driving one hidden transform through the rig's steps:
 * dolly, lift, boom turn and tilt, boom extension, then head turn and tilt. The transform is
 * created in Awake, so an instance must have woken before ConvertRigToMotionFrame is called.
 */
using UnityEngine;

namespace VirtualStudio3.MotionAi3
{
    public class MotionAiHelper3 : MonoBehaviour
    {
        private static Transform _helper;

        void Awake()
        {
            _helper = new GameObject("_motionAiHelper").transform;
        }

        public static MotionFrame3 ConvertRigToMotionFrame(MotionRigSetting3 rigSetting)
        {
            // Rotation is reset first because the shared helper keeps its pose from the previous
            // call.
            _helper.rotation = Quaternion.identity;
            _helper.position = new Vector3(rigSetting.dollyX, 0, rigSetting.dollyZ);
            _helper.Translate(Vector3.up * rigSetting.lift, Space.World);

            // Both rotations are about world axes, so the tilt axis stays world X regardless of
            // the turn just applied.
            _helper.Rotate(Vector3.up * rigSetting.boomTurn, Space.World);
            _helper.Rotate(Vector3.right * rigSetting.boomTilt, Space.World);
            // This Translate uses local space, so the camera backs away along its rotated view
            // direction. With no rotation, dolly z 5 and lift 1.5, a boom length of 5 puts the
            // camera at (0, 1.5, 0).
            _helper.Translate(Vector3.back * rigSetting.boomLength);

            _helper.Rotate(Vector3.up * rigSetting.headTurn, Space.World);
            _helper.Rotate(Vector3.right * rigSetting.headTilt, Space.World);

            return new MotionFrame3
            {
                cameraPosition = _helper.position,
                cameraAngles = _helper.eulerAngles,
                fieldOfView = rigSetting.fieldOfView,
                aperture = rigSetting.aperture,
                focusDistance = rigSetting.focusDistance
            };
        }
    }
}
