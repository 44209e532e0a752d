/*
 * Each frame, rebuilds a rich-text listing of every clip in the current project, grouped by clip
 * type, and writes it to a TMP text field.
 */
using TMPro;
using UnityEngine;
using VirtualStudio3.Composition3;
using VirtualStudio3.Project3;

namespace VirtualStudio3.Debugging
{
    public class DevClipDebugger : MonoBehaviour
    {
        [SerializeField] private TMP_Text _textInfo;
        private void Update()
        {
            string text = "<b>Clip Debugger</b>\n";

            foreach (CompositionClipType3 clipType in ProjectSystem3.currentProject.clips.Keys)
            {
                text += "<b>Clip Type: " + clipType + "</b>\n";
                foreach (CompositionClip3 clip in ProjectSystem3.currentProject.clips[clipType])
                {
                    string clipInfo = "---> Name: " + clip.clipParams.name +
                                      " -> Start Tr: " + clip.clipParams.startFrame +
                                      " -> End Tr: " + clip.clipParams.endFrame + "\n";

                    // Misplaced clips turn red and active markers turn green. A clip that is both
                    // gets nested color tags.
                    if (clip.isMisplaced) clipInfo = "<color=red>" + clipInfo + "</color>";
                    if (clipType == CompositionClipType3.Marker && clip.isActive) clipInfo = "<color=green>" + clipInfo + "</color>";

                    text += clipInfo;
                }
            }

            _textInfo.text = text;
        }
    }
}
