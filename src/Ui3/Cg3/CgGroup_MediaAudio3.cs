/*
 * Binds a media clip's audio settings to two sliders: volume in decibels and sync delay in frames.
 * Initialize stores the parameter object, registers it with the group menu together with the paste
 * and reset handlers, and then fills the sliders from it. Slider changes, paste and reset all
 * write through the Api3 setters. Paste and reset then rebuild the sliders from _param.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VirtualStudio3.Audio3;
using static VirtualStudio3.Base3.Api3;

namespace VirtualStudio3.Ui3.Cg3
{
    public class CgGroup_MediaAudio3 : MonoBehaviour
    {
        [SerializeField] private CgGroupMenu3 _cgGroupMenu;
        [SerializeField] private CgSlider3 _cgVolume;
        [SerializeField] private CgSlider3 _cgDelay;

        private MediaAudioParams3 _param;

        public void Initialize(MediaAudioParams3 param)
        {
            _param = param;

            _cgGroupMenu.Initialize(typeof(MediaAudioParams3), _param,
                OnPaste, OnReset);

            InitializeControls();
        }

        private void InitializeControls()
        {
            // The fourth argument, 0, on both sliders equals what OnReset writes, so change the
            // two together.
            _cgVolume.Configure(_param.volume, -80, 20, 0f, 1, " dB", "f1", Set_MediaClip_Audio_Volume);
            _cgDelay.Configure(_param.syncDelayFrames, -3f, 3f, 0f, 1, " frm", "f0", Set_MediaClip_Audio_DelayFrames);
            // Set after Configure, this limits the delay to whole frames from -3 to 3.
            _cgDelay.wholeNumbers = true;
        }

        private void OnPaste(object data)
        {
            var mediaAudioParams = (MediaAudioParams3)data;

            Set_MediaClip_Audio_Volume(mediaAudioParams.volume);
            Set_MediaClip_Audio_DelayFrames(mediaAudioParams.syncDelayFrames);

            // The sliders are reconfigured from _param only after both setters have run.
            InitializeControls();
        }

        private void OnReset()
        {
            Set_MediaClip_Audio_Volume(0);
            Set_MediaClip_Audio_DelayFrames(0);

            InitializeControls();
        }
    }
}
