/*
 * Pairs an empty container item with its filled counterpart.
 */
using UnityEngine;

[System.Serializable]
public class PurifyConnectection {
	public Item_Base emptyContainer;
	public Item_Base fullContainer;
}
