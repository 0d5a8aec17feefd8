/*
 * Serializable link from an inventory item to one GameObject and a list of further GameObjects.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ItemConnection
{
	public Item_Base inventoryItem;
	public GameObject obj;
	[HideInInspector] public string name = "ItemConnection";
	public List<GameObject> objs = new List<GameObject>();
}
