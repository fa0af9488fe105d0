// Stand-in for UnityEngine.EventSystems (Unity engine): pointer events, their handler interfaces
// and EventTrigger. The host decides what is under the pointer and calls the handlers.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public class BaseEventData { }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position;
    }

    public class EventSystem : Behaviour
    {
        // The host's side: the object under the pointer, if any.
        public GameObject hovered;

        /// <summary>
        /// Searched for on every read and read-only here, unlike Unity, where current is a settable
        /// static.
        /// </summary>
        public static EventSystem current => Object.FindObjectsOfType<EventSystem>().Length > 0 ? Object.FindObjectsOfType<EventSystem>()[0] : null;

        // True while the pointer is over a UI element.
        public bool IsPointerOverGameObject()
        {
            // Walks up from the host-set hovered object looking for a UI.Graphic, whereas Unity
            // asks its input module whether the pointer's last raycast hit an object.
            for (Transform t = hovered ? hovered.transform : null; t != null; t = t.parent)
            {
                if (t.GetComponent<UI.Graphic>()) return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Only eight of Unity's trigger types; Unity also has Drop, Scroll, Select, Submit and others.
    /// </summary>
    public enum EventTriggerType { PointerEnter, PointerExit, PointerDown, PointerUp, PointerClick, Drag, BeginDrag, EndDrag }

    public class EventTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public class TriggerEvent : UnityEvent<BaseEventData> { }

        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }

        public List<Entry> triggers = new List<Entry>();

        void Execute(EventTriggerType id, BaseEventData data)
        {
            foreach (Entry entry in triggers.ToArray())
            {
                if (entry.eventID == id) entry.callback.Invoke(data);
            }
        }

        public void OnPointerEnter(PointerEventData eventData) => Execute(EventTriggerType.PointerEnter, eventData);
        public void OnPointerExit(PointerEventData eventData) => Execute(EventTriggerType.PointerExit, eventData);
        public void OnPointerDown(PointerEventData eventData) => Execute(EventTriggerType.PointerDown, eventData);
        public void OnPointerUp(PointerEventData eventData) => Execute(EventTriggerType.PointerUp, eventData);
        public void OnPointerClick(PointerEventData eventData) => Execute(EventTriggerType.PointerClick, eventData);
        public void OnBeginDrag(PointerEventData eventData) => Execute(EventTriggerType.BeginDrag, eventData);
        public void OnDrag(PointerEventData eventData) => Execute(EventTriggerType.Drag, eventData);
        public void OnEndDrag(PointerEventData eventData) => Execute(EventTriggerType.EndDrag, eventData);
    }
}
