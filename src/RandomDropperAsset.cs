/*
 * Draws items at random by weight from an editable list. The editor calls OnValidate when values
 * change. It sums the weights into totalWeight and writes each item's percentage share into its
 * read-only spawnChance text. GetRandomItem sums the weights again, draws a number in that range
 * and walks the list until the running sum reaches the draw.
 */
using Sirenix.OdinInspector;
using UnityEngine;

[System.Serializable]
public class RandomDropItem
{
    [BoxGroup("NoTitle")]
    public Item_Base item;

    [MinValue(0.1f)]
    [BoxGroup("NoTitle")]
    public float weight;


    [BoxGroup("NoTitle")]
    [LabelText("")]
    [ReadOnly]
    public string spawnChance;
}

[CreateAssetMenu(fileName = "RandomDropperAsset", menuName = "Dravelin/RandomDropperAsset")]
public class RandomDropperAsset : ScriptableObject
{
    public float totalWeight;
    public RandomDropItem[] items;

    public float TotalWeight
    {
        get
        {
            float totalWeight = 0.0f;
            
            foreach (RandomDropItem item in items)
            {
                totalWeight += item.weight;
            }

            return totalWeight;
        }
    }

    private void OnValidate()
    {
        float totalWeight = TotalWeight;

        // With a total of zero, the division is skipped and earlier spawnChance texts are left as
        // they were.
        if(totalWeight != 0)
        {
            foreach (RandomDropItem item in items)
            {
                // Weights 1 and 3 give a total of 4, so the texts read 25% and 75%.
                item.spawnChance = ((item.weight / totalWeight) * 100.0f) + "%";
            }
        }

        this.totalWeight = totalWeight;
    }    

    public Item_Base[] GetRandomItems(int amountOfItems)
    {
        Item_Base[] items = new Item_Base[amountOfItems];

        for (int i = 0; i < items.Length; i++)
        {
            items[i] = GetRandomItem();
        }

        return items;
    }

    public Item_Base GetRandomItem()
    {
        float totalWeight = 0.0f;

        foreach (RandomDropItem item in items)
        {
            totalWeight += item.weight;
        }

        // With weights 1 and 3 the draw lies in 0 to 4. A draw of 0.7 stops at the first item,
        // whose running sum is 1. A draw of 2.5 passes it and stops at the second, whose running
        // sum is 4.
        float usedWeight = UnityEngine.Random.Range(0.0f, totalWeight);

        float currentWeight = 0.0f;
        foreach (RandomDropItem item in items)
        {
            currentWeight += item.weight;

            // The draw can land on totalWeight itself, which the last item then takes.
            if(usedWeight <= currentWeight)
            {
                return item.item;
            }
        }

        return null;
    }
}
