using System;
using UnityEngine;

/// <summary>
/// Maps how full the player is to a yield factor through an editable curve.
/// </summary>
[Serializable]
public class YieldManipulator
{
    public float baseYield; //Our desired yield we want to see

    [TooltipAttribute("How hungry/thirsty are you?, 0 = Could eat a horse, 1 = I'm full"), Range(0, 1)]
    public float cravePercent; //Normalized representation in percent

    [SpaceAttribute(20)]
    public float finalYield;  //This value is our return value, once all the curve math has been applied and is the resulting bonus yield from our crave

    [SerializeField]
    private AnimationCurve curve;

    public float GetValue(float craveNormal)
    {
        // Both the input and the curve result are clamped to 0 to 1, so a curve key outside that
        // range cannot give a negative or extra yield.
        craveNormal = Mathf.Clamp(craveNormal, 0, 1);

        return Mathf.Clamp(curve.Evaluate(craveNormal), 0, 1);
    }
}
