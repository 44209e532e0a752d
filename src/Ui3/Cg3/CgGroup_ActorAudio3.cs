/*
 * Binds the actor audio panel's sliders for volume, compressor, three EQ bands and sync delay to
 * the Api3 setters, and connects the group's copy, paste and reset menu to the same parameters.
 * Each slider takes its starting value from the stored ActorAudioParams3 and sends changes
 * straight to its setter. Paste and reset write every parameter through those setters and then
 * reconfigure the sliders. CgGroupMenu3 records the undo step for them after they return.
 */
using UnityEngine;
using VirtualStudio3.Audio3;
using VirtualStudio3.Base3;

namespace VirtualStudio3.Ui3.Cg3
{
    public class CgGroup_ActorAudio3 : MonoBehaviour
    {
        [SerializeField] private CgGroupMenu3 _cgGroupMenu;
        
        [SerializeField] private CgSlider3 _cgVolume;
        [SerializeField] private CgSlider3 _cgCompThreshold;
        [SerializeField] private CgSlider3 _cgCompMakeUp;
        [SerializeField] private CgSlider3 _cgEqLow;
        [SerializeField] private CgSlider3 _cgEqMid;
        [SerializeField] private CgSlider3 _cgEqHigh;
        [SerializeField] private CgSlider3 _cgDelay;

        private ActorAudioParams3 _param;

        public void Initialize(ActorAudioParams3 param)
        {
            _param = param;
            
            _cgGroupMenu.Initialize(typeof(ActorAudioParams3), _param, OnPaste, OnReset);
            
            InitializeControls();
        }

        private void InitializeControls()
        {
            // The fourth argument matches the value OnReset writes for the same parameter. The
            // last string before the setter is a .NET format string: f1 shows one decimal, f2
            // shows two and f0 shows none.
            _cgVolume.Configure(_param.volume, -80.0f, 20.0f, 0.0f, 1.0f, " dB", "f1", Api3.Set_ActorClip_Audio_Volume);
            _cgCompThreshold.Configure(_param.compressorThreshold, -80.0f, 20.0f, 0.0f, 1.0f, " dB", "f1", Api3.Set_ActorClip_Audio_CompressorThreshold);
            _cgCompMakeUp.Configure(_param.compressorMakeUpGain, 0.0f, 30.0f, 0.0f, 1.0f, " dB", "f1", Api3.Set_ActorClip_Audio_CompressorMakeUpGain);
            
            _cgEqLow.Configure(_param.eqLow, 0.05f, 3.0f, 1.0f, 1.0f, "", "f2", Api3.Set_ActorClip_Audio_EqLow);
            _cgEqMid.Configure(_param.eqMid, 0.05f, 3.0f, 1.0f, 1.0f, "", "f2", Api3.Set_ActorClip_Audio_EqMid);
            _cgEqHigh.Configure(_param.eqHigh, 0.05f, 3.0f, 1.0f, 1.0f, "", "f2", Api3.Set_ActorClip_Audio_EqHigh);
            
            _cgDelay.Configure(_param.syncDelayFrames, -3.0f, 3.0f, 0.0f, 1.0f, " frm", "f0", Api3.Set_ActorClip_Audio_DelayFrames);

            // Set after Configure so the delay control uses whole numbers, which fits its f0
            // format.
            _cgDelay.wholeNumbers = true;
        }

        private void OnPaste(object data)
        {
            // The cast requires data to be an ActorAudioParams3.
            var audioData = (ActorAudioParams3) data;
            
            Api3.Set_ActorClip_Audio_Volume(audioData.volume);
            Api3.Set_ActorClip_Audio_CompressorThreshold(audioData.compressorThreshold);
            Api3.Set_ActorClip_Audio_CompressorMakeUpGain(audioData.compressorMakeUpGain);
            Api3.Set_ActorClip_Audio_EqLow(audioData.eqLow);
            Api3.Set_ActorClip_Audio_EqMid(audioData.eqMid);
            Api3.Set_ActorClip_Audio_EqHigh(audioData.eqHigh);
            Api3.Set_ActorClip_Audio_DelayFrames(audioData.syncDelayFrames);

            // Reconfigures every slider from _param after the writes.
            InitializeControls();
        }

        private void OnReset()
        {
            Api3.Set_ActorClip_Audio_Volume(0.0f);
            Api3.Set_ActorClip_Audio_CompressorThreshold(0.0f);
            Api3.Set_ActorClip_Audio_CompressorMakeUpGain(0.0f);
            Api3.Set_ActorClip_Audio_EqLow(1.0f);
            Api3.Set_ActorClip_Audio_EqMid(1.0f);
            Api3.Set_ActorClip_Audio_EqHigh(1.0f);
            Api3.Set_ActorClip_Audio_DelayFrames(0.0f);

            InitializeControls();
        }
    }
}
