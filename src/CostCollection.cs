/*
 * Displays a list of item costs as a pool of BuildingUI_CostBox children made from a prefab. Each
 * ShowCost overload grows the pool through SetNewLength when needed, fills the first boxes and
 * deactivates the rest, so boxes are reused and never destroyed. The requirement checks and
 * per-item update methods then work on these boxes. When useInventoryAsAmount is set, each shown
 * box also receives the player inventory, which is fetched lazily in case ShowCost runs before
 * Start.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Steamworks;

public class CostCollection : MonoBehaviour {
	public BuildingUI_CostBox costBoxPrefab;
	public Vector2 prefabSizeDelta = Vector2.one;
	[SerializeField]
	private bool useInventoryAsAmount = true;
	[HideInInspector]
	public List<BuildingUI_CostBox> costBoxes = new List<BuildingUI_CostBox>();

	private PlayerInventory inventory;
	#region Unity
	void Start() {
		inventory = ComponentManager<PlayerInventory>.Value;
	}
	#endregion
	/// <summary>
	/// Inactive boxes are left over from an earlier, longer cost list, so they are skipped. With no
	/// active box the result is true.
	/// </summary>
	public bool MeetsRequirements() {
		foreach (BuildingUI_CostBox costBox in this.costBoxes) {
			if (!costBox.gameObject.activeInHierarchy) {
				continue;
			}

			if (!costBox.MeetsRequirements()) {
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// Only the first active box that requires the item decides the result. It returns true while
	/// that box is still short, and false when it is satisfied or when no box needs the item.
	/// </summary>
	public bool RequiresItem(Item_Base item) {
		if (item == null) {
			return false;
		}

		foreach (BuildingUI_CostBox costBox in this.costBoxes) {
			if (costBox.gameObject.activeSelf && costBox.RequiresItem(item)) {
				return !costBox.MeetsRequirements();
			}
		}

		return false;
	}

	#region Show
	/// <summary>
	/// A single cost always uses box 0 and hides all the others.
	/// </summary>
	public void ShowCost(Cost cost) {
		// Add new costbox
		if (this.costBoxes.Count < 1) {
			this.SetNewLength(1);
		}

		// Clear
		for (int i = 0; i < this.costBoxes.Count; i++) {
			if (i < 1) {
				BuildingUI_CostBox costBox = this.costBoxes[i];

				costBox.gameObject.SetActive(true);
				costBox.SetRequiredItem(cost.item);
				costBox.SetRequiredAmount(cost.amount);

				if (useInventoryAsAmount) {
					if (inventory == null) {
						inventory = ComponentManager<PlayerInventory>.Value;
					}
					costBox.SetAmountInInventory(inventory);
				}

			}
			else {
				this.costBoxes[i].gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// With 3 costs and 5 boxes, boxes 0 to 2 are filled and boxes 3 and 4 are hidden. With 5 costs
	/// and 3 boxes, the pool first grows to 5.
	/// </summary>
	public void ShowCost(List<Cost> cost) {
		// Add new costbox
		if (cost.Count > this.costBoxes.Count) {
			this.SetNewLength(cost.Count);
		}

		// Clear
		for (int i = 0; i < this.costBoxes.Count; i++) {
			if (i < cost.Count) {
				BuildingUI_CostBox costBox = this.costBoxes[i];

				costBox.gameObject.SetActive(true);
				costBox.SetRequiredItem(cost[i].item);
				costBox.SetRequiredAmount(cost[i].amount);

				if (useInventoryAsAmount) {
					if (inventory == null) {
						inventory = ComponentManager<PlayerInventory>.Value;
					}
					costBox.SetAmountInInventory(inventory);
				}

			}
			else {
				this.costBoxes[i].gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Each box here accepts any of several items toward one shared amount.
	/// </summary>
	public void ShowCost(CostMultiple[] cost) {
		if (cost.Length > this.costBoxes.Count) {
			this.SetNewLength(cost.Length);
		}

		for (int i = 0; i < this.costBoxes.Count; i++) {
			if (i < cost.Length) {
				BuildingUI_CostBox costBox = this.costBoxes[i];

				costBox.gameObject.SetActive(true);
				costBox.SetRequiredItem(cost[i].items);
				costBox.SetRequiredAmount(cost[i].amount);

				if (useInventoryAsAmount) {
					if (inventory == null) {
						inventory = ComponentManager<PlayerInventory>.Value;
					}
					costBox.SetAmountInInventory(inventory);
				}
			} else {
				this.costBoxes[i].gameObject.SetActive(false);
			}
		}
	}
	#endregion
	#region Sets
	/// <summary>
	/// These updates reach every box requiring the name, whether active or not.
	/// </summary>
	public void IncrementItem(string uniqueName, int amount) {
		foreach (BuildingUI_CostBox costBox in this.costBoxes) {
			if (costBox.RequiresItem(uniqueName)) {
				costBox.IncrementAmount(amount);
			}
		}
	}

	public void SetAmount(string uniqueName, int amount) {
		foreach (BuildingUI_CostBox costBox in this.costBoxes) {
			if (costBox.RequiresItem(uniqueName)) {
				costBox.SetAmount(amount);
			}
		}
	}

	public void SetRequiredAmount(string uniqueName, int requiredAmount) {
		foreach (BuildingUI_CostBox costBox in this.costBoxes) {
			if (costBox.RequiresItem(uniqueName)) {
				costBox.SetRequiredAmount(requiredAmount);
			}
		}
	}

	public void SetRadial(string uniqueName, float normal) {
		foreach (BuildingUI_CostBox costBox in this.costBoxes) {
			if (costBox.RequiresItem(uniqueName)) {
				costBox.SetRadial(normal);
			}
		}
	}

	public void SetRadial(string uniqueName, bool state) {
		foreach (BuildingUI_CostBox costBox in this.costBoxes) {
			if (costBox.RequiresItem(uniqueName)) {
				costBox.SetRadial(state);
			}
		}
	}
	#endregion

	/// <summary>
	/// newLength must be at least the current count, because the loop only adds boxes until the
	/// count matches.
	/// </summary>
	void SetNewLength(int newLength) {

		while (this.costBoxes.Count != newLength) {
			BuildingUI_CostBox newCost = Instantiate(costBoxPrefab, transform);

			newCost.transform.GetComponent<RectTransform>().sizeDelta = prefabSizeDelta;

			costBoxes.Add(newCost);
		}
	}
}
