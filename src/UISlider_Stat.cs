/*
 * A stat bar that pulses when its normalized value drops below Stat_WellBeing.WellBeingLimit. A
 * sine wave drives the alpha of the blink image and the fills, scaled by blinkAmount, which ramps
 * up while the value is low and fades out once it recovers.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISlider_Stat : UISlider_Target
{
    [SerializeField] private Image blinkImage;
    [SerializeField] private Image sliderFill;
    [SerializeField] private Image targetSliderFill;

    private MaterialPropertyBlock blinkMaterialBlock;
    private float blinkAmount;

    [SerializeField]
    private float sineHeight = 1f;

    [SerializeField]
    private float sineFrequency = 1f;

    [SerializeField]
    private float blinkFadeSpeed = 0.5f;

    protected override void Awake()
    {
        base.Awake();
        // Turned back on after base.Awake so the blink logic runs even without a text label.
        enabled = true;
    }

    protected override void Update()
    {
        base.Update();
        if (NormalizedValue < Stat_WellBeing.WellBeingLimit)
        {
            if (blinkAmount != 1)
            {
                // Ramps at blinkFadeSpeed per second and snaps to 1 above 0.95; at 0.5 per second
                // this takes about 1.9 s.
                blinkAmount = Mathf.MoveTowards(blinkAmount, 1, Time.deltaTime * blinkFadeSpeed);

                if (blinkAmount > 0.95f)
                    blinkAmount = 1;
            }

            HandleBlinking();
        }
        else if (blinkAmount > 0f)
        {
            // Fading out runs twice as fast; below 0.05 it snaps to 0, hides the blink image and
            // restores full fill alpha.
            blinkAmount = Mathf.MoveTowards(blinkAmount, 0, Time.deltaTime * blinkFadeSpeed * 2);

            if (blinkAmount < 0.05f)
            {
                blinkAmount = 0;
                blinkImage.color = new Color(1, 1, 1, 0);
                SetSliderAlpha(1);
            }
            else
            {
                HandleBlinking();
            }

        }
    }

    private void HandleBlinking()
    {
        var sine = Mathf.Sin(Time.timeSinceLevelLoad * sineFrequency) * sineHeight;
        var alpha = Helper.MapValue(-1f, 1f, sine, 0f, 1f);

        // blinkAmount scales the pulse, so at 0.5 the alpha peaks at half.
        alpha *= blinkAmount;

        SetAlpha(alpha);
    }

    private void SetAlpha(float alpha)
    {
        blinkImage.color = new Color(1, 1, 1, alpha);
        SetSliderAlpha(alpha);
    }

    private void SetSliderAlpha(float alpha)
    {
        if (sliderFill != null)
        {
            var col = sliderFill.color;
            col.a = alpha;
            sliderFill.color = col;
        }

        if (targetSliderFill != null)
        {
            var col = targetSliderFill.color;
            col.a = alpha;
            targetSliderFill.color = col;
        }
    }
}
