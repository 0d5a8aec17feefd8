/*
 * Wraps a Slider and can show its value as text, refreshed each frame in Update as a plain number
 * or a percentage. Value changes made from code go through SetSliderValue.
 */
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

public class UISlider : MonoBehaviour
{
    [SerializeField]
    private bool updateText;
    [SerializeField, ShowIf(nameof(updateText), true)]
    private bool showPercent;
    [SerializeField, ShowIf(nameof(updateText), true), MinValue(0)]
    private int decimalCount;

    [SerializeField] 
    protected Slider sliderComponent;
    [SerializeField]
    private Text sliderTextComponent;

    public float NormalizedValue => sliderComponent.normalizedValue;
    public float Value => sliderComponent.value;
    public float MaxValue => sliderComponent.maxValue;

    public Slider.SliderEvent SliderEvent => sliderComponent.onValueChanged;

    private string format;

    protected virtual void Awake()
    {
        // A decimalCount of 2 gives the format F2, so a normalized value of 0.4567 shows as
        // 45.67%.
        format = "F" + decimalCount;

        // Without a text label to update, the component disables itself so Update does not run.
        if (!updateText || sliderTextComponent == null)
        {
            enabled = false;
            return;
        }
    }

    protected virtual void OnEnable()
    {
        if (updateText && sliderTextComponent != null)
            enabled = true;
    }

    protected virtual void Update()
    {
        if (!gameObject.activeInHierarchy)
        {
            enabled = false;
        }

        SetText(sliderTextComponent, showPercent ? (NormalizedValue * 100).ToString(format) + "%" : Value.ToString(format));
    }

    public void SetValue(float sliderValue, string sliderText = "")
    {
        SetSliderValue(sliderComponent, sliderValue, sliderTextComponent, sliderText);
    }

    public void SetValue(float sliderValue)
    {
        // Value-only overload: no text is written. A call with a single float argument binds here
        // rather than to the overload with the optional parameter.
        SetSliderValue(sliderComponent, sliderValue, null);
    }

    protected void SetSliderValue(Slider sliderComponent, float sliderValue, Text textComponent = null, string sliderText = "")
    {
        if (sliderComponent == null)
            return;

        // An unchanged value returns before any text is set.
        if (sliderComponent.value == sliderValue)
            return;

        sliderComponent.value = sliderValue;

        SetText(textComponent, sliderText);
    }

    private void SetText(Text textComponent, string text)
    {
        if (textComponent != null)
        {
            // Empty or identical text is ignored, so the label is not reassigned needlessly.
            if (!string.IsNullOrEmpty(text) && !text.Equals(textComponent.text))
                textComponent.text = text;
        }
    }
}
