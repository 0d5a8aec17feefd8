/*
 * Shows the world's day count on a text mesh. The value is written once on Start, and later
 * updates come from WorldManager.DayCounterChange. The handler is subscribed only after placement,
 * and the placed flag makes OnDestroy unsubscribe only when that subscription exists.
 */
using UnityEngine;
using TMPro;

public class Calendar : MonoBehaviour
{
    [SerializeField]
    private TextMeshPro textMesh;

    private bool placed;

    private void Start()
    {
        if(textMesh != null)
        {
            textMesh.text = WorldManager.DayCounter.ToString();
        }
    }

    public void OnBlockPlaced()
    {
        placed = true;

        WorldManager.DayCounterChange += OnDayChange;
    }

    private void OnDestroy()
    {
        if (placed)
        {
            WorldManager.DayCounterChange -= OnDayChange;
        }
    }

    public void OnDayChange(int dayCount)
    {
        if(textMesh != null)
        {
            textMesh.text = dayCount.ToString();
        }
    }
}
