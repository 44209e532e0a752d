// Stand-in for UnityEngine.EventSystems (Unity's UI package, not available here): the current EventSystem with the
// selected object and the pointer, pointer event data, the pointer handler interfaces that project classes implement,
// and EventTrigger (a scene's PointerUp callbacks). The host moves, presses and releases the pointer; as Unity's
// input module does, the EventSystem sets Input.mousePosition and raises enter and exit on the control under the
// pointer, down and up on the one pressed, and begin drag, drag and end drag on the one dragged, each on the first
// object up the hierarchy with an enabled handler. The control under the pointer is the topmost active object with
// an enabled handler whose RectTransform holds the point. No layout is computed here, so controls that a layout group
// would set apart may share a rectangle: the host names the control it points at, and the pointer is over the
// topmost one inside it (or over that control itself).
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; private set; }

        public GameObject currentSelectedGameObject { get; private set; }

        private GameObject _over;
        private GameObject _pressed;
        private GameObject _dragged;
        private bool _dragging;

        public void SetSelectedGameObject(GameObject selected)
        {
            currentSelectedGameObject = selected;
        }

        /// <summary>
        /// Moves the pointer to the position, over the control the host points at (or, when null, over whatever is
        /// there). A pressed pointer that moves begins a drag where it was pressed, then drags.
        /// </summary>
        public void MovePointer(Vector2 position, GameObject pointedAt)
        {
            if (_dragged != null && !_dragging)
            {
                _dragging = true;
                Execute<IBeginDragHandler>(_dragged, Data(Vector2.zero), (handler, data) => handler.OnBeginDrag(data), false);
            }
            Vector2 delta = position - (Vector2)Input.mousePosition;
            Input.mousePosition = position;
            PointerEventData moved = Data(delta);
            GameObject over = pointedAt != null ? Topmost(pointedAt, position) ?? pointedAt : Under(position);
            if (over != _over)
            {
                Execute<IPointerExitHandler>(_over, moved, (handler, data) => handler.OnPointerExit(data));
                _over = over;
                Execute<IPointerEnterHandler>(over, moved, (handler, data) => handler.OnPointerEnter(data));
            }
            if (_dragging) Execute<IDragHandler>(_dragged, moved, (handler, data) => handler.OnDrag(data), false);
        }

        /// <summary>
        /// Presses the pointer on the control under it; false when nothing there takes a press, a release or a drag.
        /// </summary>
        public bool PressPointer()
        {
            _pressed = _over;
            _dragged = Handler<IDragHandler>(_over);
            bool down = Execute<IPointerDownHandler>(_over, Data(Vector2.zero), (handler, data) => handler.OnPointerDown(data));
            return down || _dragged != null || Handler<IPointerUpHandler>(_over) != null;
        }

        public void ReleasePointer()
        {
            PointerEventData released = Data(Vector2.zero);
            Execute<IPointerUpHandler>(_pressed, released, (handler, data) => handler.OnPointerUp(data));
            if (_dragging) Execute<IEndDragHandler>(_dragged, released, (handler, data) => handler.OnEndDrag(data), false);
            _pressed = null;
            _dragged = null;
            _dragging = false;
        }

        private PointerEventData Data(Vector2 delta)
        {
            return new PointerEventData(this) { position = Input.mousePosition, delta = delta };
        }

        private static GameObject Under(Vector2 position)
        {
            GameObject over = null;
            foreach (GameObject root in StandIn.Engine.RootObjects()) over = Topmost(root, position) ?? over;
            return over;
        }

        private static GameObject Topmost(GameObject go, Vector2 position)
        {
            if (!go.activeInHierarchy) return null;
            GameObject over = Handles<IEventSystemHandler>(go) && RectTransformUtility.RectangleContainsScreenPoint((RectTransform)go.transform, position) ? go : null;
            foreach (Transform child in go.transform.children.ToArray()) over = Topmost(child.gameObject, position) ?? over;
            return over;
        }

        private static bool Handles<T>(GameObject go)
        {
            return go.components.Exists(component => component is T && ((Behaviour)component).isActiveAndEnabled);
        }

        private static GameObject Handler<T>(GameObject go)
        {
            for (Transform at = go == null ? null : go.transform; at != null; at = at.parent)
            {
                if (Handles<T>(at.gameObject)) return at.gameObject;
            }
            return null;
        }

        // Calls the handlers on the object, or (bubbling) on the first parent that has one; logs what they throw.
        private static bool Execute<T>(GameObject go, PointerEventData data, Action<T, PointerEventData> call, bool bubble = true)
        {
            GameObject target = bubble ? Handler<T>(go) : go;
            if (target == null) return false;
            foreach (Component component in target.components.ToArray())
            {
                if (!(component is T handler) || !((Behaviour)component).isActiveAndEnabled) continue;
                try
                {
                    call(handler, data);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            return true;
        }

        private void OnEnable()
        {
            current = this;
        }

        private void OnDisable()
        {
            if (current == this) current = null;
        }
    }

    public class BaseEventData
    {
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem)
        {
        }

        public Vector2 position { get; set; }

        public Vector2 delta { get; set; }
    }

    public enum EventTriggerType
    {
        PointerUp = 3
    }

    public class EventTrigger : MonoBehaviour, IPointerUpHandler
    {
        [Serializable]
        public class TriggerEvent : UnityEvent<BaseEventData>
        {
        }

        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerUp;
            public TriggerEvent callback = new TriggerEvent();
        }

        public List<Entry> triggers = new List<Entry>();

        public void OnPointerUp(PointerEventData eventData)
        {
            foreach (Entry entry in triggers)
            {
                if (entry.eventID == EventTriggerType.PointerUp) entry.callback.Invoke(eventData);
            }
        }
    }

    public interface IEventSystemHandler
    {
    }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IPointerEnterHandler : IEventSystemHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler : IEventSystemHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }

    public interface IBeginDragHandler : IEventSystemHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler : IEventSystemHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }
}
