/*
 * Static front end for one StudioModel, reached through _instance, which Awake sets. It forwards
 * preset and counter choices. LerpToPreset fades the lights from the current preset to another
 * over a duration in seconds: each frame it writes blended values into the reused _lerpParams and
 * applies them to the live group, then commits the new preset index at the end. Starting a fade
 * stops any fade already running.
 */
using System.Collections;
using UnityEngine;
using VirtualStudio3.Studio3;

namespace VirtualStudio.Studio
{
    public class StudioSystem : MonoBehaviour
    {
        private static StudioSystem _instance;

        /// <summary>
        /// Reused blend buffer that Awake fills with three light entries; LerpLightParams loops
        /// over exactly that many.
        /// </summary>
        private readonly StudioLightGroupParams3 _lerpParams = new StudioLightGroupParams3();

        public StudioModel currentStudioModel;

        private void Awake()
        {
            _instance = this;

            _lerpParams.lightParams = new StudioLightParams3[]
            {
                new StudioLightParams3(),
                new StudioLightParams3(),
                new StudioLightParams3()
            };
        }

        public static void SetLightPresetIndex(int index)
        {
            _instance.currentStudioModel.SetLightPresetIndex(index);
        }

        public static void LerpToPreset(int index, float duration=1f)
        {
            // The index only changes when a fade finishes, so a request for the old preset during
            // a fade returns here and the fade keeps going.
            if (index == _instance.currentStudioModel.currentLightGroupIndex)
                return;

            // A stopped fade leaves the lights at their blended values, and the new fade starts
            // from the stored current preset, not from those blended values.
            _instance.StopAllCoroutines();
            _instance.StartCoroutine(_instance.IeLerpToPreset(index, duration));
        }

        private IEnumerator IeLerpToPreset(int index, float duration)
        {
            StudioLightGroupParams3 start = currentStudioModel.currentLightParams;
            StudioLightGroupParams3 end   = currentStudioModel.GetLightParams(index);

            float t = 0f;
            while(t < 1f)
            {
                // With duration 1 at 60 fps, t rises by about 0.0167 each frame, so the fade takes
                // about 60 frames. A duration of 0 makes t infinite, so the fade ends after one
                // frame.
                t += (Time.deltaTime / duration);
                // SmoothStep clamps t to 0..1 and eases it; t 0.25 becomes 0.15625, and t 0.5
                // stays 0.5.
                float smooth = Mathf.SmoothStep(0f, 1f, t);
                LerpLightParams(start, end, smooth);

                currentStudioModel.SetLightParams(_lerpParams);

                yield return null;
            }

            // Commits the preset, which updates the index and applies the stored end values
            // exactly.
            SetLightPresetIndex(index);
        }

        private void LerpLightParams(StudioLightGroupParams3 start, StudioLightGroupParams3 end, float t)
        {
            // Reads start and end at the same index i, so both need at least three light entries.
            for(int i=0; i<_lerpParams.lightParams.Length; i++)
            {
                _lerpParams.lightParams[i].turn = Mathf.Lerp(start.lightParams[i].turn, end.lightParams[i].turn, t);
                _lerpParams.lightParams[i].tilt = Mathf.Lerp(start.lightParams[i].tilt, end.lightParams[i].tilt, t);
                _lerpParams.lightParams[i].intensity = Mathf.Lerp(start.lightParams[i].intensity, end.lightParams[i].intensity, t);
                _lerpParams.lightParams[i].range = Mathf.Lerp(start.lightParams[i].range, end.lightParams[i].range, t);
                _lerpParams.lightParams[i].spotAngle = Mathf.Lerp(start.lightParams[i].spotAngle, end.lightParams[i].spotAngle, t);
                _lerpParams.lightParams[i].shadowStrength = Mathf.Lerp(start.lightParams[i].shadowStrength, end.lightParams[i].shadowStrength, t);
                _lerpParams.lightParams[i].color = Color.Lerp(start.lightParams[i].color, end.lightParams[i].color, t);
            }
        }

        public static void SetCounterModelIndex(int index)
        {
            _instance.currentStudioModel.SetCounterModelIndex(index);
        }

        public static void SetCounterMaterialsIndex(int index)
        {
            _instance.currentStudioModel.SetCounterMaterialsIndex(index);
        }
    }
}
