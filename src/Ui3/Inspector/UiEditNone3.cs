/*
 * Inspector panel with no controls: both OnOpen and OnClose do nothing.
 */
using UnityEngine;

namespace VirtualStudio3.Ui3.Inspector
{
    public class UiEditNone3 : MonoBehaviour, IInspectorPanel
    {
        public void OnOpen(InspectorArgs args)
        {

        }

        public void OnClose()
        {

        }
    }
}
