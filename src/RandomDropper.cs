using UnityEngine;

/// <summary>
/// Draws items from a weighted asset; GetRandomItems draws a random count from amount.
/// </summary>
public class RandomDropper : MonoBehaviour
{
    [SerializeField] private RandomDropperAsset dropperAsset;
    [SerializeField] private Interval_Int amount;

    public Item_Base GetRandomItem()
    {
        return dropperAsset.GetRandomItem();
    }

    public Item_Base[] GetRandomItems()
    {
        return dropperAsset.GetRandomItems(amount.GetRandomValue());
    }
}
