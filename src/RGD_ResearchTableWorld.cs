/*
 * Records research progress as lists of item UniqueIndex values: which research menu items are
 * learned and which items have been researched. Building the record also sets the static
 * Inventory_ResearchTable.hasBeenSaved flag. RestoreResearchTableWorld replays the lists onto an
 * inventory: it researches items first, then marks matching menu items as learned, then re-sorts
 * the menu.
 */
using Steamworks;
using TMPro;
using Sirenix.OdinInspector;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization;
using UnityEngine;
using UnityEngine.SceneManagement;

[System.Serializable]
public class RGD_ResearchTableWorld : SerializableBehaviour
{
	public List<int> learnedItems = new List<int>();
	public List<int> researchedItems = new List<int>();

	public RGD_ResearchTableWorld(Inventory_ResearchTable inventoryRef)
	{
		// Set as a side effect of every snapshot, before any item is read.
		Inventory_ResearchTable.hasBeenSaved = true;

		List<ResearchMenuItem> menuItems = inventoryRef.GetMenuItems();

		for (int i = 0; i < menuItems.Count; i++)
		{
			if (menuItems[i].Learned)
				learnedItems.Add(menuItems[i].GetItem().UniqueIndex);
		}

		List<Item_Base> researched = inventoryRef.GetResearchedItems();

		for (int i = 0; i < researched.Count; i++)
			researchedItems.Add(researched[i].UniqueIndex);
	}

	public RGD_ResearchTableWorld(SerializationInfo info, StreamingContext sc) : base(info, sc)
	{
		foreach (SerializationEntry entry in info)
		{
			switch (entry.Name)
			{
				case "LearnedItems":
					learnedItems = (List<int>)entry.Value;
					break;
				case "ResearchedItems":
					researchedItems = (List<int>)entry.Value;
					break;
			}
		}
	}

	public void RestoreResearchTableWorld(Inventory_ResearchTable inventoryRef)
	{
		if (researchedItems != null)
		{
			for (int i = 0; i < researchedItems.Count; i++)
			{
				// Indexes that no longer map to an item are skipped.
				Item_Base item = ItemManager.GetItemByIndex(researchedItems[i]);

				if (item != null)
					inventoryRef.Research(item, false);
			}
		}

		if (learnedItems != null)
		{
			List<ResearchMenuItem> menuItems = inventoryRef.GetMenuItems();

			for (int i = 0; i < menuItems.Count; i++)
			{
				// Each menu item does a linear search of the saved list; an item learned in the
				// save but absent from the menu is silently ignored.
				if (learnedItems.Contains(menuItems[i].GetItem().UniqueIndex))
					menuItems[i].LearnInstantly();
			}
		}

		// Runs even when both lists are null, so the menu is re-sorted on every restore.
		inventoryRef.SortMenuItems();
	}

	public override void GetObjectData(SerializationInfo info, StreamingContext sc)
	{
		base.GetObjectData(info, sc);

		info.AddValue("LearnedItems", learnedItems);
		info.AddValue("ResearchedItems", researchedItems);
	}

	[OnDeserializing]
	protected override void SetDefaults(StreamingContext sc)
	{
		base.SetDefaults(sc);

		learnedItems = null;
		researchedItems = null;
	}
}
