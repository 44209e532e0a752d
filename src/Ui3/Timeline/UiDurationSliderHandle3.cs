/*
 * Forwards drag and end-drag events from the object it sits on to the UiDurationSlider3 set in the
 * inspector, so the slider gets pointer input through this handle.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace VirtualStudio3.Ui3.Timeline
{
    public class UiDurationSliderHandle3 : MonoBehaviour,
        IDragHandler, IEndDragHandler
    {
        [SerializeField]
        private UiDurationSlider3 _durationSlider;

        public void OnDrag(PointerEventData eventData)
        {
            _durationSlider.OnDrag(eventData);
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            _durationSlider.OnEndDrag(eventData);
        }
    }
}
