/*
 * Shows a cost-over-amount label on an Image used as a fill bar. Set updates the text at once and
 * restarts a coroutine that eases the fill toward its target while moving the label so it rides
 * the fill edge.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ColorBar : MonoBehaviour
{

    [SerializeField] private Image image;
    [SerializeField] private Text costText;
    [SerializeField] private float barHeight;

    public void Set(float value, int amountOfColor, int costAmount)
    {
        costText.text = costAmount + "/" + amountOfColor;

        // Stopping first means a new Set replaces any fill still running instead of two coroutines
        // pulling fillAmount at once.
        StopAllCoroutines();
        StartCoroutine(FillBar(value));
    }

    private IEnumerator FillBar(float value)
    {
        float distanceToTarget = Mathf.Abs(image.fillAmount - value);

        while(distanceToTarget > 0.01f)
        {
            // Each frame closes a deltaTime * 7.5 share of the remaining gap, about an eighth at
            // 60 fps, so the fill eases out; the 0.01 threshold ends the loop.
            image.fillAmount = Mathf.Lerp(image.fillAmount, value, Time.deltaTime * 7.5f);
            distanceToTarget = Mathf.Abs(image.fillAmount - value);

            Vector3 localPos = costText.rectTransform.localPosition;
            // Label y runs from -barHeight/2 at fill 0 to +barHeight/2 at fill 1; with barHeight
            // 100 and fill 0.3 it sits at -20.
            localPos.y = barHeight * image.fillAmount - barHeight / 2f;
            costText.rectTransform.localPosition = localPos;

            yield return null;
        }

        image.fillAmount = value;
    }
}
