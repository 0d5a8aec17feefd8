/*
 * A cost box that changes between a normal look and a disabled look after every redraw, chosen by
 * MeetsRequirements. The disabled look swaps the background sprite and halves the canvas group's
 * alpha; either part is skipped if it is unassigned.
 */
using UnityEngine.UI;
using UnityEngine;

public class BuildingUI_CostBox_Disabled : BuildingUI_CostBox
{
    [SerializeField]
    private Image backgroundImage;

    [SerializeField]
    private Sprite normalSprite;

    [SerializeField]
    private Sprite disabledSprite;

    [SerializeField]
    private CanvasGroup canvasGroup;

    public override void Refresh()
    {
        // The styling below still runs when base.Refresh returns early for lack of items or label.
        base.Refresh();

        if (MeetsRequirements())
        {
            SetEnabled();
        }
        else
        {
            SetDisabled();
        }
    }

    public void SetDisabled()
    {
        if(backgroundImage != null)
        {
            backgroundImage.sprite = disabledSprite;
        }

        if (canvasGroup != null)
        {
            canvasGroup.alpha = 0.5f;
        }
    }

    public void SetEnabled()
    {
        if (backgroundImage != null)
        {
            backgroundImage.sprite = normalSprite;
        }

        if (canvasGroup != null)
        {
            canvasGroup.alpha = 1.0f;
        }
    }
}
