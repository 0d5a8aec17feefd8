/*
 * Serializable inspector data for one pie slice of the color wheel: a label, its position, and
 * colors ordered dark to bright.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class ColorCollection
{
    [Header("Element name")]
    public string name;
    [Header("In which order in the circle, 0 is bottom, CCW")]
    public int order;
    [Header("Colors are sorted dark to bright, i.e assign dark colors first")]
    public List<ColorValue> colorValues = new List<ColorValue>();
}
