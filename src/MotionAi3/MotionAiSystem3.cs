/*
 * Computes a base rig setting for a marker by framing one target quad. Parameters pick the quad by
 * centre of interest and view size. A helper transform is placed at the distance where the quad's
 * height fills the camera's vertical field of view and is shifted sideways for golden-ratio
 * alignment. Those positions are written into the MotionAiRig3 and read back into a
 * MotionRigSetting3. The static entry point needs the instance set in Awake and the helper created
 * in Start.
 */
using System.Collections.Generic;
using UnityEngine;

namespace VirtualStudio3.MotionAi3
{
	public class MotionAiSystem3 : MonoBehaviour
	{
		/// <summary>
		/// The last instance to wake handles every static call. OnDestroy clears it.
		/// </summary>
		private static MotionAiSystem3 _instance;

		public MotionViewTarget3[] viewTargets;

		[SerializeField] private Camera _camera;
		public static Camera camera => _instance._camera;

		[SerializeField] private MotionAiRig3 _motionAiRig;

		/// <summary>
		/// Boom turn in degrees for each view direction. Left directions are positive and right
		/// directions negative.
		/// </summary>
		public static Dictionary<ViewDirection3, float> _directions = new Dictionary<ViewDirection3, float>
		{
			{ ViewDirection3.Straight, 0 },
			{ ViewDirection3.MediumLeft, 15 },
			{ ViewDirection3.MediumRight, -15 },
			{ ViewDirection3.FarLeft, 30 },
			{ ViewDirection3.FarRight, -30 },
		};

		private readonly MotionRigSetting3 setting = new MotionRigSetting3();

		private Renderer _quadRenderer;
		private Transform _cameraTransform;
		private Transform _cameraHelperTransform;
		private Transform _targetTransform;

		void Awake()
		{
			_instance = this;
		}

		void OnDestroy()
		{
			_instance = null;
		}

		void Start()
		{
			_cameraTransform = _camera.transform;
			_cameraHelperTransform = new GameObject("Helper").transform;
			_cameraTransform.parent = transform;
		}

		public static MotionRigSetting3 ComputeRigSetting(MotionAiParams3 motionAiParams)
		{
			return _instance.i_ComputeRigSetting(motionAiParams);
		}

		private MotionRigSetting3 i_ComputeRigSetting(MotionAiParams3 motionAiParams)
		{
			var rigSetting = new MotionRigSetting3();

			var idx = (int)motionAiParams.viewSetting.centerOfInterest;

			// An empty slot yields a default-constructed setting and leaves the rig untouched.
			if (viewTargets[idx] == null)
			{
				return rigSetting;
			}

			var viewSize = motionAiParams.viewSetting.viewSize;
			// Each target's array is indexed by the view size enum value.
			_quadRenderer = viewTargets[idx].targets[(int)viewSize].GetComponent<Renderer>();
			_targetTransform = viewTargets[idx].targets[(int)viewSize].transform;

			// The order matters: the camera helper must be placed before ApplyToRig reads its
			// position, and the rig must be set before ApplyRigToSettings reads it back.
			PositionCameraForQuad(motionAiParams);
			ApplyToRig(motionAiParams);

			ApplyRigToSettings(rigSetting);

			return rigSetting;
		}


		private void ApplyRigToSettings(MotionRigSetting3 rigSetting)
		{
			rigSetting.dollyX = _motionAiRig.dollyX;
			rigSetting.dollyZ = _motionAiRig.dollyZ;
			rigSetting.lift = _motionAiRig.lift;
			rigSetting.boomTurn = _motionAiRig.turn;
			rigSetting.boomTilt = _motionAiRig.tilt;
			rigSetting.boomLength = _motionAiRig.boomLength;
			rigSetting.headTilt = 0;
			rigSetting.headTurn = 0;
			rigSetting.aperture = 0;
			rigSetting.fieldOfView = 35;
			// Head angles, aperture and field of view are fixed here. Focus distance equals the
			// boom length, which ApplyToRig set to the camera-to-target depth.
			rigSetting.focusDistance = rigSetting.boomLength;
		}

		private void ApplyToRig(MotionAiParams3 motionAiParams)
		{
			var goc = _cameraHelperTransform.position;

			_motionAiRig.dollyX = goc.x;

			// The dolly sits at the target's depth and the boom reaches back to the helper. With
			// the target at z 5 and the helper at z 3.27, boomLength = 1.73.
			var foi = _targetTransform.position;
			_motionAiRig.dollyZ = foi.z;

			_motionAiRig.lift = goc.y;
			_motionAiRig.boomLength = foi.z - goc.z;
			_motionAiRig.turn = _directions[motionAiParams.viewSetting.viewDirection];
		}


		private void PositionCameraForQuad(MotionAiParams3 motionAiParams)
		{
			if (_cameraHelperTransform == null)
				return;

			// Reads the bounds of the quad selected in i_ComputeRigSetting, so this method depends
			// on that selection having just run.
			var bounds = _quadRenderer.bounds;
			var height = bounds.size.y;
			var halfWidth = bounds.size.x / 2;


			// This is the distance at which the quad's height fills the vertical field of view.
			// Height 2 at 60° gives 2 / (2·tan 30°) ≈ 1.73.
			var perspectiveZ =
				height / (2 * Mathf.Tan(0.5f * _camera.fieldOfView * Mathf.Deg2Rad));

			var foi = _targetTransform.position;

			_cameraHelperTransform.position = new Vector3(foi.x, foi.y, foi.z - perspectiveZ);

			var goldenRatio = 0.5f * (1.0f + Mathf.Sqrt(5.0f));
			// This equals halfWidth·(1/φ − 1) ≈ −0.382·halfWidth, so for halfWidth 1 the offset is
			// −0.382.
			var halfWidthGoldenRatio = halfWidth / goldenRatio - halfWidth;

			// GoldenRatioRight moves the camera toward −X by that amount, GoldenRatioLeft toward
			// +X, and any other alignment leaves it centred.
			var offset = motionAiParams.viewSetting.viewAlignment == ViewAlignment3.GoldenRatioRight
				? halfWidthGoldenRatio
				: (motionAiParams.viewSetting.viewAlignment == ViewAlignment3.GoldenRatioLeft)
					? -halfWidthGoldenRatio
					: 0.0f;

			_cameraHelperTransform.Translate(new Vector3(offset, 0, 0), Space.World);
		}
	}
}
