// Stand-in for UnityEngine.UI.InputField and Dropdown: they hold their text/value and raise their events.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class InputField : Selectable, ISubmitHandler
    {
        public enum LineType { SingleLine, MultiLineSubmit, MultiLineNewline }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string> { }

        [Serializable]
        public class SubmitEvent : UnityEvent<string> { }

        [SerializeField] private string m_Text = "";
        [SerializeField] private LineType m_LineType;
        [SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [SerializeField] private SubmitEvent m_OnEndEdit = new SubmitEvent();
        private bool m_Focused;

        public LineType lineType { get { return m_LineType; } set { m_LineType = value; } }
        public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public SubmitEvent onEndEdit { get { return m_OnEndEdit; } set { m_OnEndEdit = value; } }
        public bool isFocused => m_Focused;
        public string text { get { return m_Text; } set { SetText(value, true); } }

        private void SetText(string value, bool sendCallback)
        {
            value = value ?? "";
            if (m_LineType == LineType.SingleLine)
                value = value.Replace("\n", "").Replace("\t", "");
            if (value == m_Text)
                return;
            m_Text = value;
            if (sendCallback)
                m_OnValueChanged.Invoke(m_Text);
        }

        /// <summary>
        /// Focus is set at once in this stub, unlike Unity, which marks the field and activates it
        /// on its next update.
        /// </summary>
        public void ActivateInputField()
        {
            if (IsActive() && IsInteractable())
                m_Focused = true;
        }

        // Ends editing; onEndEdit gets the text.
        public void DeactivateInputField()
        {
            if (!m_Focused)
                return;
            m_Focused = false;
            m_OnEndEdit.Invoke(m_Text);
        }

        public override void OnSelect(BaseEventData eventData) { ActivateInputField(); }
        public override void OnDeselect(BaseEventData eventData) { DeactivateInputField(); }
        public virtual void OnSubmit(BaseEventData eventData) { ActivateInputField(); }
        protected override void OnDisable() { DeactivateInputField(); }
    }

    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
            public OptionData(string text, Sprite image) { this.text = text; this.image = image; }
            public string text { get; set; }
            public Sprite image { get; set; }
        }

        [Serializable]
        public class OptionDataList
        {
            public List<OptionData> options { get; set; } = new List<OptionData>();
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int> { }

        [SerializeField] private Text m_CaptionText;
        [SerializeField] private OptionDataList m_Options = new OptionDataList();
        [SerializeField] private int m_Value;
        [SerializeField] private DropdownEvent m_OnValueChanged = new DropdownEvent();

        public Text captionText { get { return m_CaptionText; } set { m_CaptionText = value; RefreshShownValue(); } }
        public List<OptionData> options { get { return m_Options.options; } set { m_Options.options = value; RefreshShownValue(); } }
        public DropdownEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public int value { get { return m_Value; } set { Set(value, true); } }
        public void SetValueWithoutNotify(int input) { Set(input, false); }

        // Unchanged or without options it stays; else it is clamped to the options.
        private void Set(int input, bool sendCallback)
        {
            if (input == m_Value || options.Count == 0)
                return;
            m_Value = Mathf.Clamp(input, 0, options.Count - 1);
            RefreshShownValue();
            if (sendCallback)
                m_OnValueChanged.Invoke(m_Value);
        }

        // The caption shows the chosen option's text.
        public void RefreshShownValue()
        {
            if (m_CaptionText != null)
                m_CaptionText.text = m_Value >= 0 && m_Value < options.Count ? options[m_Value].text : "";
        }

        public void AddOptions(List<OptionData> options) { this.options.AddRange(options); RefreshShownValue(); }

        public void AddOptions(List<string> options)
        {
            foreach (string option in options)
                this.options.Add(new OptionData(option));
            RefreshShownValue();
        }
    }
}
