/*
 * Every frame, lists the current clip selection by index, name and uid, highlighting last-selected
 * clips in yellow. The panel can also be dragged with the pointer.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using VirtualStudio3.Composition3;

namespace VirtualStudio3.Debugging
{
    public class DevSelectionDebugger : MonoBehaviour, IDragHandler
    {
        [SerializeField] private TMP_Text _textInfo;

        private void Update()
        {
            string text = "<b>Selection Debugger</b>\n\n";

            for (int i = 0; i < ClipSelection3.selection.Count; i++)
            {
                string entry = i + ": " + ClipSelection3.selection[i].clipParams.name + " -> " +
                               ClipSelection3.selection[i].uid;

                if (ClipSelection3.selection[i].isLastSelected) entry = "<color=#ffff00>" + entry + "</color>";

                text += "\n" + entry;
            }

            _textInfo.text = text;
        }

        /// <summary>
        /// Moves the panel by the pointer's movement since the last drag event.
        /// </summary>
        public void OnDrag(PointerEventData eventData)
        {
            transform.Translate(eventData.delta);
        }
    }
}
