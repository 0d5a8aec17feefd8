/*
 * Harvests a PickupItem's yield one entry at a time from the end of the list, adding it to a
 * player inventory plus any random drops. When the yield empties, it plays particles and a break
 * sound and can hide itself; OnTreeHarvestEvent fires after every successful harvest. Under a
 * Landmark, a landmark reset refills the yield from originalYield.
 */
using UnityEngine;
using System.Linq;
using Sirenix.OdinInspector;

[RequireComponent(typeof(PickupItem))]
public class Tree : MonoBehaviour
{
	public delegate void OnTreeHarvest();
	public event OnTreeHarvest OnTreeHarvestEvent;

	public bool Depleted
	{
		// Empty yield means depleted; Harvest checks this first, so Last() never runs on an empty
		// list.
		get { return pickupItem.yield.Count <= 0; }
	}

	public PickupItem_Networked PickupNetwork
	{
		get { return pickupItem.networkID; }
	}

	public PickupItem PickupItem
	{
		get { return pickupItem; }
	}

	[SerializeField, Title("Original yield, used when reseting landmark")]
	Cost[] originalYield;

	[SerializeField, LabelText("Hide tree when depleted")]
	bool hideOnDepleted;

	[Title("Particle settings"), SerializeField]
	string particleSystemName = string.Empty;
	[SerializeField]
	Transform[] particleSpawnPositions;

	PickupItem pickupItem;

	[Button("Copy yield from pickup")]
	void CopyYieldFromPickup()
	{
		PickupItem pickup = GetComponent<PickupItem>();
		if (pickup != null)
		{
			if (pickup.yield.Count > 0)
				originalYield = pickup.yield.ToArray(); //Copy all cost into our own list
		}
		else
			Debug.Log("Can't find PickupItem script");
	}

	void Awake(){
		pickupItem = GetComponent<PickupItem>();

		Landmark parent = GetComponentInParent<Landmark>(); //If we are a child of landmark, we want to subscribe
		if (parent != null)
			parent.OnLandmarkReset += OnLandmarkReset;
	}

	void OnLandmarkReset() //Reset our yield
	{
		pickupItem.yield.Clear();
		for (int i = 0; i < originalYield.Length; i++)
		{
			Cost cost = originalYield[i];
			// Adds new Cost objects instead of the array's entries, so later Remove calls on yield
			// leave originalYield intact.
			pickupItem.yield.Add(new Cost(cost.item, cost.amount));
		}
	}

	public bool Harvest(PlayerInventory playerInventory)
	{
		if (Depleted)
			return false;

		if (!pickupItem.canBePickedUp)
			return false;

		Cost cost = pickupItem.yield.Last();
		if (cost == null || cost.item == null)
			return false;

		// Add items
		if (playerInventory != null)
		{
			playerInventory.AddItem(cost.item.UniqueName, cost.amount);

			if (pickupItem.dropper != null) //Also drop optional random items
			{
				Item_Base[] randomItems = pickupItem.dropper.GetRandomItems();
				for (int i = 0; i < randomItems.Length; i++)
				{
					if (randomItems[i] != null)
						playerInventory.AddItem(randomItems[i].UniqueName);
				}
			}
		}

		pickupItem.yield.Remove(cost);

		// Checked after removal: a yield of three entries triggers the effects on the third
		// successful call.
		if (Depleted) //Play particle when the tree has been depleted
		{
			if (!string.IsNullOrEmpty(particleSystemName))
			{
				for (int i = 0; i < particleSpawnPositions.Length; i++)
				{
					Transform t = particleSpawnPositions[i];
					if (t == null)
						continue;

					ParticleManager.PlaySystem(particleSystemName, t.position, t.rotation);
				}
			}

			ComponentManager<SoundManager>.Value.PlayBlockBreak(transform.position);

			if (hideOnDepleted) //Hide tree
				gameObject.SetActive(false);
		}

		// Raised after removal so handlers reading Depleted see the post-harvest state.
		if (OnTreeHarvestEvent != null)
			OnTreeHarvestEvent();

		return true;
	}
}
