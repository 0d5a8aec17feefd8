/*
 * Asset for one paint color: its value, saturation and hue settings, the tint of its picker
 * button, and its cost in five color ingredients. OnValidate runs in the editor and binds each
 * Cost to its inventory item by name. It then derives the costs of the linked darker and brighter
 * variants from this color's own costs, and rebuilds PaintCost from the entries that are not zero.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "ColorValue", menuName = "Dravelin/ColorValue", order = 1)]
public class ColorValue : ScriptableObject
{
    /// <summary>
    /// ColorPicker.GetColorFromUniqueIndex returns the first asset with a matching index, so a
    /// duplicate index can hide another asset.
    /// </summary>
    [Header("Has to be unique for each color")]
    public uint uniqueColorIndex;
    [Header("MainColor")]
    public bool primaryColor;
    public ColorValue darkColor;
    public ColorValue brightColor;
    public int brightCostAmount;
    public int darkCostAmount;

    [Header("Actual color values to paint with")]
    [Range(-1, 1)]
    public float value;
    [Range(-1, 1)]
    public float saturation;
    [Range(0, 1)]
    public float hue;

    public Cost redCost;
    public Cost yellowCost;
    public Cost blueCost;
    public Cost whiteCost;
    public Cost blackCost;

    [Header("Colorpicker button color")]
    public Color buttonColor = Color.white;

    [HideInInspector]
    [Header("Cost to paint")]
    public List<Cost> PaintCost = new List<Cost>();

    private void OnValidate()
    {
        // Assign items
        redCost.item = ItemManager.GetItemByName("Color_Red");
        yellowCost.item = ItemManager.GetItemByName("Color_Yellow");
        blueCost.item = ItemManager.GetItemByName("Color_Blue");
        blackCost.item = ItemManager.GetItemByName("Color_Black");
        whiteCost.item = ItemManager.GetItemByName("Color_White");
        // Overwrites the dark variant's red, yellow and blue costs: 2 less than this color's for a
        // primary color, 1 less otherwise, never below 0. For example, red 4 gives 2 if primary
        // and 3 otherwise, and red 1 gives 0 either way. Black becomes darkCostAmount and white 0.
        if (darkColor != null)
        {
            darkColor.redCost.amount = primaryColor ? Mathf.Clamp(redCost.amount - 2, 0, int.MaxValue) : Mathf.Clamp(redCost.amount - 1, 0, int.MaxValue);
            darkColor.yellowCost.amount = primaryColor ? Mathf.Clamp(yellowCost.amount - 2, 0, int.MaxValue) : Mathf.Clamp(yellowCost.amount - 1, 0, int.MaxValue);
            darkColor.blueCost.amount = primaryColor ? Mathf.Clamp(blueCost.amount - 2, 0, int.MaxValue) : Mathf.Clamp(blueCost.amount - 1, 0, int.MaxValue);
            darkColor.blackCost.amount = darkCostAmount;
            darkColor.whiteCost.amount = 0;
        }
        // Same reduction for the bright variant, except that white takes brightCostAmount and
        // black is 0.
        if (brightColor != null)
        {
            brightColor.redCost.amount = primaryColor ? Mathf.Clamp(redCost.amount - 2, 0, int.MaxValue) : Mathf.Clamp(redCost.amount - 1, 0, int.MaxValue);
            brightColor.yellowCost.amount = primaryColor ? Mathf.Clamp(yellowCost.amount - 2, 0, int.MaxValue) : Mathf.Clamp(yellowCost.amount - 1, 0, int.MaxValue);
            brightColor.blueCost.amount = primaryColor ? Mathf.Clamp(blueCost.amount - 2, 0, int.MaxValue) : Mathf.Clamp(blueCost.amount - 1, 0, int.MaxValue);
            brightColor.blackCost.amount = 0;
            brightColor.whiteCost.amount = brightCostAmount;
        }
        // Rebuilt from scratch in the order red, yellow, blue, black, white, skipping zero
        // amounts, so a color that costs nothing ends with an empty list.
        PaintCost.Clear();
        if (redCost.amount != 0)
        {
            PaintCost.Add(redCost);
        }
        if (yellowCost.amount != 0)
        {
            PaintCost.Add(yellowCost);
        }
        if (blueCost.amount != 0)
        {
            PaintCost.Add(blueCost);
        }
        if (blackCost.amount != 0)
        {
            PaintCost.Add(blackCost);
        }
        if (whiteCost.amount != 0)
        {
            PaintCost.Add(whiteCost);
        }
    }
}
