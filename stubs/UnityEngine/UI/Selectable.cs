// Stand-in for UnityEngine.UI selectables (ColorBlock, Selectable, Button, Toggle, ToggleGroup, Slider):
// they hold their values, honour interactable and raise their events on change or click.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [Serializable]
    public struct ColorBlock
    {
        public Color normalColor, highlightedColor, pressedColor, selectedColor, disabledColor;
        public float colorMultiplier, fadeDuration;

        public static ColorBlock defaultColorBlock => new ColorBlock
        {
            normalColor = Color.white,
            highlightedColor = new Color(0.96f, 0.96f, 0.96f, 1f),
            pressedColor = new Color(0.78f, 0.78f, 0.78f, 1f),
            selectedColor = new Color(0.96f, 0.96f, 0.96f, 1f),
            disabledColor = new Color(0.78f, 0.78f, 0.78f, 0.5f),
            colorMultiplier = 1f,
            fadeDuration = 0.1f
        };
    }

    public class Selectable : UIBehaviour, IPointerDownHandler, ISelectHandler, IDeselectHandler
    {
        [SerializeField] private bool m_Interactable = true;

        /// <summary>
        /// This setter only stores the flag. In Unity it also updates the visual state and clears
        /// the selection when the control becomes non-interactable while selected.
        /// </summary>
        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        public Graphic targetGraphic { get; set; }
        /// <summary>
        /// The colours are only stored here, and targetGraphic is never tinted. Unity fades the
        /// target graphic to the matching colour when the control is highlighted, pressed, selected
        /// or disabled.
        /// </summary>
        public ColorBlock colors { get; set; } = ColorBlock.defaultColorBlock;

        // Interactable itself and under every enabled canvas group up to one that ignores its parents.
        public virtual bool IsInteractable()
        {
            if (!m_Interactable)
                return false;
            for (Transform t = transform; t != null; t = t.parent)
            {
                bool stop = false;
                foreach (CanvasGroup g in t.GetComponents<CanvasGroup>())
                {
                    if (!g.enabled) continue;
                    if (!g.interactable) return false;
                    stop |= g.ignoreParentGroups;
                }
                if (stop) break;
            }
            return true;
        }

        // A left press selects it.
        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && IsInteractable() && EventSystem.current != null)
                EventSystem.current.SetSelectedGameObject(gameObject, eventData);
        }

        /// <summary>
        /// Both handlers are empty here. Unity's versions record that the control holds the
        /// selection and update its visual state.
        /// </summary>
        public virtual void OnSelect(BaseEventData eventData) { }
        public virtual void OnDeselect(BaseEventData eventData) { }
    }

    public class Button : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

        private void Press()
        {
            if (IsActive() && IsInteractable())
                m_OnClick.Invoke();
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left)
                Press();
        }

        public virtual void OnSubmit(BaseEventData eventData) { Press(); }
    }

    public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] private bool m_IsOn;
        [SerializeField] private ToggleGroup m_Group;
        /// <summary>
        /// This graphic is never shown or hidden here. Unity fades it in while isOn is true and out
        /// otherwise.
        /// </summary>
        public Graphic graphic;
        public ToggleEvent onValueChanged = new ToggleEvent();

        public ToggleGroup group
        {
            get { return m_Group; }
            set
            {
                if (m_Group != null) m_Group.UnregisterToggle(this);
                m_Group = value;
                if (m_Group != null && IsActive()) m_Group.RegisterToggle(this);
                if (m_Group != null && m_IsOn && IsActive()) m_Group.NotifyToggleOn(this);
            }
        }

        public bool isOn { get { return m_IsOn; } set { Set(value, true); } }
        public void SetIsOnWithoutNotify(bool value) { Set(value, false); }

        private void Set(bool value, bool notify)
        {
            if (m_IsOn == value)
                return;
            m_IsOn = value;
            if (m_Group != null && m_Group.isActiveAndEnabled && IsActive()
                && (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff)))
            {
                m_IsOn = true;
                m_Group.NotifyToggleOn(this, notify);
            }
            if (notify)
                onValueChanged.Invoke(m_IsOn);
        }

        protected override void OnEnable() { if (m_Group != null) m_Group.RegisterToggle(this); }
        protected override void OnDisable() { if (m_Group != null) m_Group.UnregisterToggle(this); }

        private void InternalToggle()
        {
            if (IsActive() && IsInteractable())
                isOn = !isOn;
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left)
                InternalToggle();
        }

        public virtual void OnSubmit(BaseEventData eventData) { InternalToggle(); }
    }

    public class ToggleGroup : UIBehaviour
    {
        [SerializeField] private bool m_AllowSwitchOff;
        private List<Toggle> m_Toggles = new List<Toggle>();

        public bool allowSwitchOff { get { return m_AllowSwitchOff; } set { m_AllowSwitchOff = value; } }

        public void RegisterToggle(Toggle toggle) { if (!m_Toggles.Contains(toggle)) m_Toggles.Add(toggle); }
        public void UnregisterToggle(Toggle toggle) { m_Toggles.Remove(toggle); }
        public bool AnyTogglesOn() { return m_Toggles.Exists(t => t.isOn); }

        /// <summary>
        /// This stub does not check that the toggle belongs to this group. Unity throws an
        /// ArgumentException for a null toggle or one not registered with the group.
        /// </summary>
        public void NotifyToggleOn(Toggle toggle, bool sendCallback = true)
        {
            foreach (Toggle other in m_Toggles.ToArray())
            {
                if (other == toggle) continue;
                if (sendCallback) other.isOn = false;
                else other.SetIsOnWithoutNotify(false);
            }
        }
    }

    public class Slider : Selectable
    {
        public enum Direction { LeftToRight, RightToLeft, BottomToTop, TopToBottom }

        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        [SerializeField] private float m_MinValue;
        [SerializeField] private float m_MaxValue = 1f;
        [SerializeField] private bool m_WholeNumbers;
        [SerializeField] private float m_Value;
        [SerializeField] private SliderEvent m_OnValueChanged = new SliderEvent();

        public Direction direction { get; set; }
        public SliderEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public float minValue { get { return m_MinValue; } set { if (m_MinValue != value) { m_MinValue = value; Set(m_Value, true); } } }
        public float maxValue { get { return m_MaxValue; } set { if (m_MaxValue != value) { m_MaxValue = value; Set(m_Value, true); } } }
        public bool wholeNumbers { get { return m_WholeNumbers; } set { if (m_WholeNumbers != value) { m_WholeNumbers = value; Set(m_Value, true); } } }
        public virtual float value { get { return m_WholeNumbers ? Mathf.Round(m_Value) : m_Value; } set { Set(value, true); } }

        public float normalizedValue
        {
            get { return Mathf.Approximately(m_MinValue, m_MaxValue) ? 0f : Mathf.InverseLerp(m_MinValue, m_MaxValue, value); }
            set { this.value = Mathf.Lerp(m_MinValue, m_MaxValue, value); }
        }

        public virtual void SetValueWithoutNotify(float input) { Set(input, false); }

        protected virtual void Set(float input, bool sendCallback)
        {
            float v = Mathf.Clamp(input, m_MinValue, m_MaxValue);
            if (m_WholeNumbers)
                v = Mathf.Round(v);
            if (v == m_Value)
                return;
            m_Value = v;
            if (sendCallback)
                m_OnValueChanged.Invoke(v);
        }
    }
}
