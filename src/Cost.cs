/*
 * Serializable item-and-amount pair; the empty constructor lets Unity's serializer create
 * instances.
 */
using System;
using UnityEngine;

[Serializable]
public class Cost {
	public Item_Base item;
	public int amount;

	public Cost() {

	}

	public Cost(Item_Base item, int amount) {
		this.item = item;
		this.amount = amount;
	}
}
