/*
 * Each frame, assembles a rich-text report on the motion AI from static state in MotionAiBase3,
 * MotionAiCompute3, MotionAiCamera3 and TimeBase3, and shows it in a TMP text field. Three public
 * toggles choose which sections appear. The sections always come in the order view settings,
 * sequence parts, then motion frame.
 */
using TMPro;
using UnityEngine;
using VirtualStudio3.MotionAi3;
using VirtualStudio3.Timing3;

namespace VirtualStudio3.Debugging
{
    public class DevMotionAiDebugger : MonoBehaviour
    {
        [SerializeField] private TMP_Text _textInfo;

        /// <summary>
        /// Inspector switches. Each one adds its section to the report on the next Update.
        /// </summary>
        public bool debugViewSettings = true;
        public bool debugSequenceParts = true;
        public bool debugMotionFrame = true;

        private void Update()
        {
            string debugString = "<b>Motion Ai Debugger</b>\n\n";
            
            if (debugViewSettings) debugString += DebugViewSetting(); 
            if (debugSequenceParts) debugString += DebugSequenceParts();
            if (debugMotionFrame) debugString += DebugMotionFrame();
            
            _textInfo.text = debugString;
        }
        
        /// <summary>
        /// Prints the timeline frame and the camera position and angles of the current motion
        /// frame, with vectors formatted to three decimals by "f3".
        /// </summary>
        private string DebugMotionFrame()
        {
            string debugString = "";
            
            debugString += 
                "motion frame: " + TimeBase3.currentFrame + "\n" +
                "\nposition : " + MotionAiCamera3.motionFrame.cameraPosition.ToString("f3") +
                "\nangle    : " + MotionAiCamera3.motionFrame.cameraAngles.ToString("f3") +
                "\n\n";
            
            return debugString;
        }

        /// <summary>
        /// Writes one line per sequence part with its index, start frame, length and the names of
        /// its start and end marker clips. Both markers must be set, because their names are read
        /// directly.
        /// </summary>
        private string DebugSequenceParts()
        {
            string debugString = "sequence parts:\n";

            for (int i = 0; i < MotionAiCompute3._sequenceParts.Count; i++)
            {
                MotionSequencePart3 sp = MotionAiCompute3._sequenceParts[i];
                debugString += "\n" + i + " : " +
                               "start: " + sp.startFrame +
                               " -> duration: " + sp.durationFrames;
                debugString += " marker start: " + sp.markerStart.clipParams.name;
                debugString += " marker end: " +  sp.markerEnd.clipParams.name;
            }

            debugString += "\n\n";
            
            return debugString;
        }

        /// <summary>
        /// Dumps the view setting enums, the five view offset values to three decimals, and the
        /// motion AI strength, speed, stress and variant.
        /// </summary>
        private string DebugViewSetting()
        {
            string debugString = "";

            debugString +=
                "view setting:\n" +
                "\n  center of interest : " + MotionAiBase3.motionAiParams.viewSetting.centerOfInterest.ToString() +
                "\n  view size          : " + MotionAiBase3.motionAiParams.viewSetting.viewSize.ToString() +
                "\n  view alignment     : " + MotionAiBase3.motionAiParams.viewSetting.viewAlignment.ToString() +
                "\n  view direction     : " + MotionAiBase3.motionAiParams.viewSetting.viewDirection.ToString() +
                "\n\nview offset:\n" +
                "\n  horizontal  : " + MotionAiBase3.motionAiParams.viewOffset.horizontal.ToString("f3") +
                "\n  height      : " + MotionAiBase3.motionAiParams.viewOffset.height.ToString("f3") +
                "\n  distance    : " + MotionAiBase3.motionAiParams.viewOffset.distance.ToString("f3") +
                "\n  direction   : " + MotionAiBase3.motionAiParams.viewOffset.direction.ToString("f3") +
                "\n  lineOfSight : " + MotionAiBase3.motionAiParams.viewOffset.lineOfSight.ToString("f3") +
                "\n\nmotion ai:\n" +
                "\n  strength : " + MotionAiBase3.motionAiParams.motionAi.strength.ToString() +
                "\n  speed    : " + MotionAiBase3.motionAiParams.motionAi.speed.ToString() +
                "\n  stress   : " + MotionAiBase3.motionAiParams.motionAi.stress.ToString() +
                "\n  variant  : " + MotionAiBase3.motionAiParams.motionAi.variant.ToString() +
                "\n\n";

            return debugString;
        }
    }
}
