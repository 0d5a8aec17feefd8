/*
 * Holds one bounded float stat. Every write goes through the overridable ChangeValue, which clamps
 * the stored value to the range 0 to Max, and Awake gives both Max and the value startValue.
 */
using UnityEngine;

public class Stat : MonoBehaviour
{
    [SerializeField] private float startValue = 100;
    private float max;
    private float value;

    public float Max => max;
    public float Value
    {
        get => value;
        set
        {
            // Both the change and the new total reach ChangeValue; setting 80 to 65 passes a diff
            // of -15 and a new value of 65.
            float valueDiff = value - this.value;
            ChangeValue(valueDiff, value);
        }
    }

    public float NormalValue
    {
        get => Value / Max;
        set
        {
            Mathf.Clamp(value, 0f, 1f);
            Value = Max * value;
        }
    }

    public bool MeetsWellBeing => NormalValue >= Stat_WellBeing.WellBeingLimit;
    public bool IsZero => NormalValue <= 0;

    protected virtual void Awake()
    {
        SetMaxValue(startValue);
        Value = startValue;
    }

    public void SetMaxValue(float newMax)
    {
        max = newMax;
    }

    protected virtual void ChangeValue(float diff, float newValue)
    {
        value = Mathf.Clamp(newValue, 0, Max);
    }
}
