/*
 * Static lookup over the item assets loaded from the "IItems" Resources folder into one shared
 * list. LoadAllItems fills that list only when it is null or empty, so later calls reuse it.
 * Initialize, GetAllItems and the three Get...By getters trigger loading, while the name/index
 * converters and GetBuildableItems read whatever is already there. Every lookup is a linear scan
 * that returns the first match in load order.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ItemManager
{
    static List<Item_Base> allAvailableItems;
    
    public static void Initialize()
    {
        LoadAllItems();
    }

    /// <summary>
    /// Returns the UniqueIndex of the first item whose UniqueName matches exactly, or -1 when none
    /// does.
    /// </summary>
    public static int UniqueNameToIndex(string uniqueItemName)
    {
        foreach (var item in allAvailableItems)
        {
            if (item.UniqueName == uniqueItemName)
                return item.UniqueIndex;
        }

        return -1;
    }

    /// <summary>
    /// Reverse of UniqueNameToIndex: the first item with that index gives its name, otherwise
    /// string.Empty.
    /// </summary>
    public static string UniqueIndexToName(int uniqueIndex)
    {
        foreach (var item in allAvailableItems)
        {
            if (item.UniqueIndex == uniqueIndex)
                return item.UniqueName;
        }

        return string.Empty;
    }

    public static Item_Base GetItemByIndex(int uniqueIndex)
    {
        // A negative index returns null before the list is touched, so the -1 from
        // UniqueNameToIndex maps straight to no item.
        if (uniqueIndex < 0) return null;
        if (allAvailableItems == null)
            LoadAllItems();

        return allAvailableItems.FirstOrDefault(i => i.UniqueIndex == uniqueIndex);
    }

    public static Item_Base GetItemByName(string uniqueName)
    {
        if (allAvailableItems == null)
            LoadAllItems();

        if (string.IsNullOrEmpty(uniqueName)) return null;
        return allAvailableItems.FirstOrDefault(i => i.UniqueName == uniqueName);
    }

    public static Item_Base GetItemByNameContains(string nameContains)
    {
        if (allAvailableItems == null)
            LoadAllItems();

        if (string.IsNullOrEmpty(nameContains)) return null;
        // Case-insensitive substring match, so "wood" would match both "Wood" and "Driftwood",
        // whichever was loaded first.
        return allAvailableItems.FirstOrDefault(i => i.UniqueName.Contains(nameContains, System.StringComparison.OrdinalIgnoreCase));
    }

    public static List<Item_Base> GetBuildableItems()
    {
        List<Item_Base> buildableItems = new List<Item_Base>();
        // If nothing has been loaded yet, this returns an empty list and does not load.
        if (allAvailableItems != null)
        {
            for (int i = 0; i < allAvailableItems.Count; i++)
            {
                if (allAvailableItems[i].GetType() == ItemType.Buildable)
                {
                    buildableItems.Add(allAvailableItems[i]);
                }
            }
        }

        return buildableItems;
    }

    public static List<Item_Base> GetAllItems()
    {
        LoadAllItems();
        return allAvailableItems;
    }

    static void LoadAllItems()
    {
        // We use a one time fetch for the Scriptable objects atm since its better for performance.
        if (allAvailableItems == null || allAvailableItems.Count == 0)
        {
            allAvailableItems = Resources.LoadAll<Item_Base>("IItems").ToList();
        }
    }
}
