/*
 * Builds a radial color wheel from inspector data and tracks which paint color the player has
 * chosen. Awake registers the picker and instantiates one button per layer and pie slice. It then
 * loads every ColorValue asset from the Resources folder "Colors" into the static Colors array and
 * selects the first entry. Hovering a button makes its ColorValue the selection and refreshes the
 * five ingredient counters against the player inventory; HasEnoughMaterialsToPaint does the same
 * comparison as a yes/no check. OnValidate keeps the inspector lists sized to the slice and layer
 * counts that InitializeButtons indexes into.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ColorPicker : MonoBehaviour
{
    /// <summary>
    /// Static so that GetColorFromUniqueIndex can search it without a picker instance; that method
    /// loads it on demand when it is still null or empty.
    /// </summary>
    public static ColorValue[] Colors;

    [Header("Components")]
    public CostCollection cursorCostCollection;
    [Header("Button prefab to instantiate")]
    [SerializeField] ColorButton colorButtonObject;
    [SerializeField][Header("Layer parents, i.e how many value depths")] RectTransform[] colorLayerParents;
    [Header("Color counter settings")]
    public Color normalTextColor;
    public Color disabledTextColor;
    [Range(0, 1)]
    public float disabledAlpha;

    [SerializeField][Header("Color counter references")] ColorCounter redCounter;
    [SerializeField] ColorCounter yellowCounter;
    [SerializeField] ColorCounter blueCounter;
    [SerializeField] ColorCounter whiteCounter;
    [SerializeField] ColorCounter blackCounter;

    /// <summary>
    /// Set to Colors[0] in Awake and changed afterwards only in OnButtonHover.
    /// </summary>
    ColorValue selectedColorValue;
    public ColorValue SelectedColorValue { get { return selectedColorValue; } }


    [HideInInspector]
    public PlayerInventory playerInventory;

    [Header("How many pie slices should we created?")]
    [SerializeField] int pieSliceCount = 8;
    [Header("One collection per pie slice")]
    [SerializeField] List<ColorCollection> colorCollections = new List<ColorCollection>();

    [Header("Color buttons")]
    [SerializeField] List<ColorButton> colorButtons = new List<ColorButton>();

    private void Awake()
    {
        // Registered first so that other components can reach this picker through
        // ComponentManager.
        ComponentManager<ColorPicker>.Value = this;
        // Buttons are built from colorCollections, not from Colors, so they do not depend on the
        // asset load on the next line.
        InitializeButtons();
        Colors = Resources.LoadAll<ColorValue>("Colors");
        selectedColorValue = Colors[0];
        if(playerInventory == null)
        {
            playerInventory = ComponentManager<PlayerInventory>.Value;
        }
    }

    void OnValidate()
    {
        // Trims or pads the list to exactly pieSliceCount entries. With 8 slices, a list of 10
        // loses its last two entries and a list of 6 gains two empty collections.
        while (colorCollections.Count > pieSliceCount)
        {
            colorCollections.RemoveAt(colorCollections.Count - 1);
        }
        while (colorCollections.Count < pieSliceCount)
        {
            colorCollections.Add(new ColorCollection());
        }
        for (int i = 0; i < colorCollections.Count; i++)
        {
            if (colorCollections[i].name == string.Empty)
            {
                colorCollections[i].name = "No name";
            }
            var colors = colorCollections[i].colorValues;
            // Each collection needs one ColorValue per layer parent, because InitializeButtons
            // reads colorValues[i] for every layer index i.
            while (colors.Count > colorLayerParents.Length)
            {
                colors.RemoveAt(colors.Count - 1);
            }
            while (colors.Count < colorLayerParents.Length)
            {
                colors.Add(new ColorValue());
            }
        }
    }

    //Get's the equivalent palette color from a unique index (0, 101, 202...), value is set in the inspector
    //Will return null if the color is not found
    public static ColorValue GetColorFromUniqueIndex(uint uniqueColorIndex)
    {
        if(Colors == null || Colors.Length == 0)
        {
            Colors = Resources.LoadAll<ColorValue>("Colors");
        }
        // Linear search where the first asset with a matching index wins, so an asset that repeats
        // an earlier index is never returned.
        for (int i = 0; i < Colors.Length; i++)
        {
            if (Colors[i].uniqueColorIndex == uniqueColorIndex)
            {
                return Colors[i];
            }
        }
        return null;
    }

    public bool HasEnoughMaterialsToPaint(ColorValue colorValue)
    {
        if (playerInventory == null)
        {
            playerInventory = ComponentManager<PlayerInventory>.Value;
        }
        if(colorValue == null)
        {
            return false;
        }
        // Each channel is compared with the inventory count of its own item, and any single
        // shortfall makes the result false.
        bool enough = true;
        if(playerInventory.GetItemCount(colorValue.redCost.item) < colorValue.redCost.amount)
        {
            enough = false;
        }
        if (playerInventory.GetItemCount(colorValue.yellowCost.item) < colorValue.yellowCost.amount)
        {
            enough = false;
        }
        if (playerInventory.GetItemCount(colorValue.blueCost.item) < colorValue.blueCost.amount)
        {
            enough = false;
        }
        if (playerInventory.GetItemCount(colorValue.whiteCost.item) < colorValue.whiteCost.amount)
        {
            enough = false;
        }
        if (playerInventory.GetItemCount(colorValue.blackCost.item) < colorValue.blackCost.amount)
        {
            enough = false;
        }
        return enough;
    }

    public void OnButtonHover(ColorButton colorButton)
    {
        // A button with no ColorValue is ignored, which leaves the current selection and the
        // counters unchanged.
        if(colorButton.colorValues == null)
        {
            return;
        }
        // Calls OnPointerExit on every other button before the selection switches to the hovered
        // one.
        foreach (var button in colorButtons)
        {
            if (button != colorButton)
            {
                button.OnPointerExit();
            }
        }
        selectedColorValue = colorButton.colorValues;
        if (playerInventory == null)
        {
            playerInventory = ComponentManager<PlayerInventory>.Value;
        }
        // The counters read the inventory by fixed item names, while HasEnoughMaterialsToPaint
        // uses the Cost item references that ColorValue.OnValidate looks up from the same names.
        redCounter.Select(selectedColorValue.redCost.amount, playerInventory.GetItemCount("Color_Red"));
        yellowCounter.Select(selectedColorValue.yellowCost.amount, playerInventory.GetItemCount("Color_Yellow"));
        blueCounter.Select(selectedColorValue.blueCost.amount, playerInventory.GetItemCount("Color_Blue"));
        whiteCounter.Select(selectedColorValue.whiteCost.amount, playerInventory.GetItemCount("Color_White"));
        blackCounter.Select(selectedColorValue.blackCost.amount, playerInventory.GetItemCount("Color_Black"));
    }


    void InitializeButtons()
    {
        // The outer loop walks the layers and the inner loop walks the slices, so colorButtons
        // fills layer by layer: all slices of layer 0 first.
        for (int i = 0; i < colorLayerParents.Length; i++)
        {
            for (int j = 0; j < pieSliceCount; j++)
            {
                var parent = colorLayerParents[i];
                // Instantiate the button
                var newButton = Instantiate(colorButtonObject, parent);
                // Get the button's image
                var newButtonImage = newButton.transform.GetComponent<Image>();
                // Each button image fills 1/pieSliceCount of its sprite, e.g. 0.125 with 8 slices.
                newButtonImage.fillAmount = 1f / pieSliceCount;
                // Find corresponding collection by order
                var colors = colorCollections.Find((ColorCollection c) => c.order == j);
                // Set the color
                if (colors.colorValues[i] != null)
                {
                    newButtonImage.color = colors.colorValues[i].buttonColor;
                }
                // Correct the rotation of the sprite to its place on the wheel
                var eulers = newButton.transform.localEulerAngles;
                // Slice j is rotated by j slice angles, e.g. slice 3 of 8 sits at 135 degrees, so
                // a collection's order maps directly to its angle on the wheel.
                eulers.z = j * (360f / pieSliceCount);
                newButton.transform.localEulerAngles = eulers;
                // Assign colors
                newButton.colorValues = colors.colorValues[i];
                newButton.AttachColorPicker(this);

                colorButtons.Add(newButton);
            }
        }
    }
}
