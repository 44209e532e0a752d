/*
 * Transport bar with a play/stop toggle, single-frame and 30-frame stepping, jumps to the start
 * and end, frame and time readouts, and a live fps display. Clicks go to Api3, and the display
 * follows the onFrameChanged, onBeginPlay and onStop events. Every step or jump button stops
 * playback first, then sets a frame kept within 0..projectDurationFrames.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using VirtualStudio3.Base3;
using VirtualStudio3.Composition3;

namespace VirtualStudio3.Ui3.Transport
{
    public class UiTransport3 : MonoBehaviour
    {
        [SerializeField]
        private TMP_Text _textFrame;

        [SerializeField]
        private TMP_Text _textTime;

        [SerializeField]
        private TMP_Text _textFps;

        [SerializeField]
        private Color _fpsWarningColor = Color.red;

        [SerializeField]
        private Button _buttonPlay;

        [SerializeField]
        private Button _buttonStop;

        [SerializeField]
        private Button _buttonNextFrame;

        [SerializeField]
        private Button _buttonPreviousFrame;

        [SerializeField]
        private Button _buttonStartFrame;

        [SerializeField]
        private Button _buttonEndFrame;

        /// <summary>
        /// Taken from the text's starting color in Awake, so the fps readout can switch back from
        /// the warning color.
        /// </summary>
        private Color _fpsNormalColor;

        private void Awake()
        {
            _fpsNormalColor = _textFps.color;

            ApiEvents3.onFrameChanged.AddListener(OnFrameChanged);
            _buttonPlay.onClick.AddListener(Api3.Play);
            _buttonStop.onClick.AddListener(Api3.Stop);

            // Play and Stop share one spot, and only one of them is shown at a time.
            ApiEvents3.onBeginPlay.AddListener((int i) => {
                _buttonPlay.gameObject.SetActive(false);
                _buttonStop.gameObject.SetActive(true);
            });

            ApiEvents3.onStop.AddListener(frame => {
                _buttonPlay.gameObject.SetActive(true);
                _buttonStop.gameObject.SetActive(false);

                // Refreshes the readouts with the frame where playback stopped.
                OnFrameChanged(frame);
            });

            // The bar starts in the stopped state.
            _buttonPlay.gameObject.SetActive(true);
            _buttonStop.gameObject.SetActive(false);

            _buttonNextFrame.onClick.AddListener(() => {
                Api3.Stop();

                int frame = Timing3.TimeBase3.currentFrame + 1;
                // Holding Shift steps 30 frames; from frame 290 of 300, the result 320 is clamped
                // to 300.
                if(KeyboardInput3.holdShift)
                    frame = Timing3.TimeBase3.currentFrame + 30;

                if(frame > Project3.ProjectSystem3.currentProject.projectSettings.projectDurationFrames)
                    frame = Project3.ProjectSystem3.currentProject.projectSettings.projectDurationFrames;

                Api3.SetCurrentFrame(frame);
            });

            _buttonPreviousFrame.onClick.AddListener(() => {
                Api3.Stop();

                int frame = Timing3.TimeBase3.currentFrame - 1;
                if(KeyboardInput3.holdShift)
                    frame = Timing3.TimeBase3.currentFrame - 30;
   
                // From frame 10, Shift-previous gives -20, which becomes 0.
                if(frame < 0)
                    frame = 0;

                Api3.SetCurrentFrame(frame);
            });

            _buttonStartFrame.onClick.AddListener(() => {
                Api3.Stop();
                Api3.SetCurrentFrame(0);
            });

            _buttonEndFrame.onClick.AddListener(() => {
                Api3.Stop();
                Api3.SetCurrentFrame(Project3.ProjectSystem3.currentProject.projectSettings.projectDurationFrames);
            });
        }
        
        private void OnDestroy()
        {
            // RemoveAllListeners removes every listener on these three events, including any added
            // by other components.
            ApiEvents3.onFrameChanged.RemoveAllListeners();
            ApiEvents3.onBeginPlay.RemoveAllListeners();
            ApiEvents3.onStop.RemoveAllListeners();
        }

        private void Update()
        {
            // The fps readout turns to the warning color when the rounded update rate is below the
            // project's frame rate, for example 24 against 25.
            int fps = Mathf.RoundToInt(Timing3.UpdateTimer3.frameRate);
            _textFps.text = fps.ToString();

            _textFps.color = (fps < Timing3.TimeBase3.frameRate) ? _fpsWarningColor : _fpsNormalColor;
        }

        private void OnFrameChanged(int frame)
        {
            _textFrame.text = frame.ToString();
            _textTime.text  = Base3.Helpers3.FormatTime(frame, Timing3.TimeBase3.frameRate);
        }
    }
}
