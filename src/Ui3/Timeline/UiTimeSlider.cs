/*
 * Keeps the timeline slider and a time marker in step with playback, and lets the user scrub.
 * _sendChanges is cleared whenever the slider is moved from code, so only moves by the user stop
 * playback and seek. The slider is disabled during playback.
 */
using UnityEngine;
using UnityEngine.UI;
using VirtualStudio3.Base3;
using VirtualStudio3.Project3;
using VirtualStudio3.Timing3;

namespace VirtualStudio3.Ui3.Timeline {
    public class UiTimeSlider : MonoBehaviour {
        [SerializeField] Slider _sliderFrame;
        [SerializeField] RectTransform _scrollSliderTimeMarker;

        bool _sendChanges = true;

        private void Awake() {
            ApiEvents3.onBeginPlay.AddListener((int a) => {
                _sendChanges = false;
                _sliderFrame.enabled = false;
            });

            ApiEvents3.onStop.AddListener((int a) => {
                _sliderFrame.enabled = true;
                _sendChanges = true;
            });

            ApiEvents3.onDurationChanged.AddListener((int duration) => {
                _sendChanges = false;
                _sliderFrame.enabled = false;
                // The value is brought down before the maximum shrinks, so it stays inside the new
                // range.
                if (_sliderFrame.value > duration) {
                    _sliderFrame.value = duration;
                }
                _sliderFrame.maxValue = duration;
                _sliderFrame.enabled = true;
                _sendChanges = true;
            });

            ApiEvents3.onFrameChanged.AddListener((int frame) => {
                _sendChanges = false;
                _sliderFrame.enabled = false;
                _sliderFrame.value = frame;
                _sliderFrame.enabled = true;
                _sendChanges = true;
            });

            _sliderFrame.onValueChanged.AddListener((float f) => {
                if (_sendChanges == true) {
                    Api3.Stop();
                    Api3.SetCurrentFrame(Mathf.RoundToInt(f));
                }

                // Runs on every value change, whether from the user or from code. The marker maps
                // the current frame onto 0–2880, so frame 450 of 900 lands at 1440.
                _scrollSliderTimeMarker.anchoredPosition = Vector2.right * (2880f / (ProjectSystem3.currentProject.projectSettings.projectDurationFrames) * TimeBase3.currentFrame);
            });
        }

        private void OnDestroy() {
            // Clears every listener on these four shared events, not only the ones added in Awake.
            ApiEvents3.onBeginPlay.RemoveAllListeners();
            ApiEvents3.onStop.RemoveAllListeners();
            ApiEvents3.onDurationChanged.RemoveAllListeners();
            ApiEvents3.onFrameChanged.RemoveAllListeners();
        }
    }

}
