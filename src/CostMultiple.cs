/*
 * A requirement that any mix of the listed items can meet. HasEnoughInInventory adds up the
 * inventory counts of all non-null items and compares the total with amount. For example, with
 * amount 3, holding one A and two B passes.
 */
using System;
using UnityEngine;

[Serializable]
public class CostMultiple {
	public Item_Base[] items;
	public int amount;

	public CostMultiple() {

	}

	public CostMultiple(Item_Base[] items, int amount) {
		this.items = items;
		this.amount = amount;
	}

	public bool HasEnoughInInventory(Inventory inventory) {
		int itemInCount = 0;
		foreach (Item_Base item in items) {
			if (item == null) {
				continue;
			}

			itemInCount += inventory.GetItemCount(item.UniqueName);
		}

		return itemInCount >= this.amount;
	}
}
