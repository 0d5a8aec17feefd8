// Stand-in for UnityEngine.EventSystems: UIBehaviour, event data, handler interfaces, EventSystem, EventTrigger.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void OnEnable() { }
        protected virtual void OnDisable() { }
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public class BaseEventData
    {
        /// <summary>
        /// The event system argument is ignored in this stub, unlike Unity, which keeps it on the
        /// event data.
        /// </summary>
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public InputButton button { get; set; }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public GameObject pointerEnter { get; set; }
        public GameObject pointerPress { get; set; }
    }

    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
    public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }

    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> s_Systems = new List<EventSystem>();
        private GameObject m_Selected;
        private bool m_Selecting;

        public static EventSystem current
        {
            get { s_Systems.RemoveAll(e => e == null); return s_Systems.Count > 0 ? s_Systems[0] : null; }
        }
        public GameObject currentSelectedGameObject => m_Selected;

        protected override void OnEnable() { s_Systems.Add(this); }
        protected override void OnDisable() { s_Systems.Remove(this); }

        public void SetSelectedGameObject(GameObject selected) { SetSelectedGameObject(selected, new BaseEventData(this)); }

        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            // A call made while a selection is already in progress returns silently here, unlike
            // Unity, which logs an error before returning.
            if (m_Selecting || selected == m_Selected)
                return;
            m_Selecting = true;
            PointerFeed.Execute<IDeselectHandler>(m_Selected, h => h.OnDeselect(pointer));
            m_Selected = selected;
            PointerFeed.Execute<ISelectHandler>(selected, h => h.OnSelect(pointer));
            m_Selecting = false;
        }
    }

    public enum EventTriggerType
    {
        PointerEnter = 0, PointerExit = 1, PointerDown = 2, PointerUp = 3, PointerClick = 4, Drag = 5, Drop = 6, Scroll = 7,
        UpdateSelected = 8, Select = 9, Deselect = 10, Move = 11, InitializePotentialDrag = 12, BeginDrag = 13, EndDrag = 14,
        Submit = 15, Cancel = 16
    }

    /// <summary>
    /// Only the pointer, select, deselect and submit handlers are implemented, so entries for drag,
    /// drop, scroll, move, cancel and the other types never fire in this stub, unlike Unity's
    /// EventTrigger, which forwards those events too.
    /// </summary>
    public class EventTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler,
        IPointerClickHandler, ISelectHandler, IDeselectHandler, ISubmitHandler
    {
        [Serializable]
        public class TriggerEvent : UnityEvent<BaseEventData> { }

        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }

        private List<Entry> m_Delegates;

        public List<Entry> triggers
        {
            get { if (m_Delegates == null) m_Delegates = new List<Entry>(); return m_Delegates; }
            set { m_Delegates = value; }
        }

        private void Execute(EventTriggerType id, BaseEventData eventData)
        {
            foreach (Entry entry in triggers.ToArray())
                if (entry.eventID == id && entry.callback != null)
                    entry.callback.Invoke(eventData);
        }

        public virtual void OnPointerEnter(PointerEventData eventData) { Execute(EventTriggerType.PointerEnter, eventData); }
        public virtual void OnPointerExit(PointerEventData eventData) { Execute(EventTriggerType.PointerExit, eventData); }
        public virtual void OnPointerDown(PointerEventData eventData) { Execute(EventTriggerType.PointerDown, eventData); }
        public virtual void OnPointerUp(PointerEventData eventData) { Execute(EventTriggerType.PointerUp, eventData); }
        public virtual void OnPointerClick(PointerEventData eventData) { Execute(EventTriggerType.PointerClick, eventData); }
        public virtual void OnSelect(BaseEventData eventData) { Execute(EventTriggerType.Select, eventData); }
        public virtual void OnDeselect(BaseEventData eventData) { Execute(EventTriggerType.Deselect, eventData); }
        public virtual void OnSubmit(BaseEventData eventData) { Execute(EventTriggerType.Submit, eventData); }
    }
}
