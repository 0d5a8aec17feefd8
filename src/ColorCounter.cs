/*
 * Shows the cost of one paint ingredient against the player's stock, using the text colors and dim
 * alpha set on the linked ColorPicker. A zero cost hides the count and dims the counter.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class ColorCounter
{
    public Text text;
    public CanvasGroup canvasgroup;
    public ColorPicker colorPicker;
    public Animator animator;

    public void Select(int colorCost, int inventoryCount)
    {
        animator.SetBool("Selected", colorCost > 0);
        if(GameManager.GameMode == GameMode.Creative)
        {
            // In creative mode the stock is set equal to the cost, so the text always uses the
            // normal color, e.g. 3/3.
            inventoryCount = colorCost;
        }
        if(colorCost == 0)
        {
            text.gameObject.SetActive(false);
            canvasgroup.alpha = colorPicker.disabledAlpha;
            return;
        }
        else
        {
            text.gameObject.SetActive(true);
        }
        text.color = inventoryCount >= colorCost ? colorPicker.normalTextColor : colorPicker.disabledTextColor;
        text.text = inventoryCount + "/" + colorCost;
        canvasgroup.alpha = 1;
    }
}
