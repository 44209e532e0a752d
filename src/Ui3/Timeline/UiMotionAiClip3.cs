/*
 * Places one motion sequence part on the timeline. Its x is startFrame times pixelsPerFrame and
 * its width is durationFrames times pixelsPerFrame; for example, start 60 and 30 frames at 2 px
 * per frame give x 120 and width 60. For curve types other than FullMotion, it also shows a range
 * slider loaded with the start marker's normalized motion start and length. Edits on that slider
 * are written back to the marker, and finishing an edit raises OnMarkerChanged.
 */
using UnityEngine;
using VirtualStudio3.Base3;
using VirtualStudio3.MotionAi3;
using VirtualStudio3.Ui3.Cg3;

namespace VirtualStudio3.Ui3.Timeline
{
    public class UiMotionAiClip3 : MonoBehaviour
    {
        [SerializeField]
        private RectTransform _rect;

        [SerializeField]
        private CgRangeSlider _rangeSlider;

        public void Configure(MotionSequencePart3 part)
        {
            // The y position is always reset to 0, and the height stays as set on the template.
            _rect.anchoredPosition = Vector2.right * (part.startFrame * UiTimeline3.pixelsPerFrame); 
            _rect.sizeDelta = new Vector2(part.durationFrames * UiTimeline3.pixelsPerFrame, _rect.sizeDelta.y);

            bool showRangeSlider = (part.markerStart.motionAiParams.motionCurveType != MotionCurveType3.FullMotion);
            _rangeSlider.gameObject.SetActive(showRangeSlider);
            if(showRangeSlider)
            {
                _rangeSlider.SetValues(part.markerStart.motionAiParams.motionStartNormalized,
                                       part.markerStart.motionAiParams.motionLengthNormalized);

                // Listeners are added on every call; UiDrawMotions3 configures each new clone
                // once.
                _rangeSlider.onNormalizedValueChanged.AddListener((start, length) => {
                    part.markerStart.motionAiParams.motionStartNormalized  = start;
                    part.markerStart.motionAiParams.motionLengthNormalized = length;
                });

                _rangeSlider.onEndEdit.AddListener((a, b) => ApiEvents3.OnMarkerChanged());
            }
        }
    }
}
