/*
 * Keeps a pool of pickup popup entries, built once at Start and hidden, and reuses them each time
 * an item is shown. ShowItem takes a hidden entry if there is one. When every entry is active, it
 * takes the one with the highest index instead. It then raises the index of every active entry by
 * one and puts the chosen entry at index 0, so an entry's index counts how many pickups were shown
 * after it.
 */
using System.Collections.Generic;
using UnityEngine;

public class InventoryPickup : MonoBehaviour
{
    public InventoryPickupMenuItem menuItemPrefab;
    [SerializeField] private int numberOfItems;

    private List<InventoryPickupMenuItem> items = new List<InventoryPickupMenuItem>();

    private void Start()
    {
        CreateItems();
    }

    public void ShowItem(string uniqueItemName, int amount)
    {
        InventoryPickupMenuItem item = GetFirstItem();
        // Nothing is shown when the pool is empty or no item has this unique name.
        Item_Base result = ItemManager.GetItemByName(uniqueItemName);

        if (item == null || result == null)
        {
            return;
        }

        foreach (InventoryPickupMenuItem menuItem in items)
        {
            if (menuItem.gameObject.activeInHierarchy)
            {
                // An active entry picked for reuse is raised here too, but it is set back to 0
                // below.
                menuItem.index += 1;
            }
        }

        // The entry returns to two of its own heights below the pool's origin, the same spot
        // CreateItems gives each new entry.
        item.rect.localPosition = new Vector3(0, -2 * item.rect.sizeDelta.y, 0);

        item.gameObject.SetActive(true);
        item.SetItem(result, amount);
        item.index = 0;
    }

    private InventoryPickupMenuItem GetFirstItem()
    {
        for (int i = 0; i < items.Count; i++)
        {
            InventoryPickupMenuItem item = items[i];
            if (item.gameObject.activeInHierarchy)
            {
                continue;
            }

            return item;
        }

        if (items.Count > 0)
        {
            InventoryPickupMenuItem oldestItem = items[0];
            foreach (InventoryPickupMenuItem item in items)
            {
                if (item.index > oldestItem.index)
                {
                    oldestItem = item;
                }
            }

            return oldestItem;
        }

        return null;
    }

    private void CreateItems()
    {
        // Creates one and a half times the serialized count, using integer division: 4 gives 4 + 2
        // = 6 entries, and 5 gives 5 + 2 = 7.
        for (int i = 0; i < numberOfItems + numberOfItems/2; i++)
        {
            GameObject item = Instantiate(menuItemPrefab.gameObject, transform);
            item.transform.localScale = menuItemPrefab.transform.localScale;

            InventoryPickupMenuItem menuItem = item.GetComponent<InventoryPickupMenuItem>();

            menuItem.rect.localPosition = new Vector3(0, -2 * menuItem.rect.sizeDelta.y, 0);

            items.Add(menuItem);
            item.SetActive(false);
        }
    }
}
