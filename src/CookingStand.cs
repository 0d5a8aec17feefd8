/*
 * A fuel-burning block with child cooking slots, shared between peers. Only the host advances fuel
 * and cooking time, and it reports through events wired in OnFinishedPlacement: each fuel unit
 * removed goes out as a -1 fuel change and each completed slot as its index. Every peer lights or
 * puts out the fire from the slot states it sees. Player actions from OnMouseOver (insert an item,
 * add fuel, collect) follow one pattern: the host sends the message to the others and applies it
 * through the CookingStandManager, while a client only sends it to the host.
 */
using UnityEngine;
using System.Collections.Generic;
using Sirenix.OdinInspector;

public class CookingStand : Block {

	[Title("Fuel")] public Fuel fuel;

	[HideInInspector]
	public CookingSlot[] cookingSlots;

	[Title("Exclamation notification")]
	public GameObject exclamationNotification;

	[Title("Particle controller")]
	public GameObject particleController;

	[Title("Sound emitter")]
	[SerializeField]
	private FMODUnity.StudioEventEmitter soundEmitter;

	protected Network_Player playerNetwork;
	protected CookingStandManager cookingstandManager;
	protected DisplayTextManager displayTextManager;

	protected override void Awake() {
		base.Awake();
		if (particleController != null) { particleController.SetActive(false); }
		// Hierarchy order sets both which free slots an item takes and the index sent in
		// slot-complete messages.
		cookingSlots = GetComponentsInChildren<CookingSlot>();
	}

	
	protected override void Start() {
		base.Start();
		playerNetwork = ComponentManager<Network_Player>.Value;
	}

	public override void OnFinishedPlacement() {
		base.OnFinishedPlacement();
		// Registered only once placement finishes, so a stand still being placed is not in the
		// shared list.
		CookingStandManager.allCookingStands.Add(this);
		displayTextManager = ComponentManager<DisplayTextManager>.Value;

		// Only the host listens to these events, since only the host changes fuel and slot timers.
		if (Dravelin_Network.IsHost) {
			fuel.OnFuelRemovedEvent += OnFuelRemoved;
			foreach (CookingSlot slot in cookingSlots) {
				slot.OnChangeEvent += OnCookingSlotChanged;
			}
		}
	}

	protected virtual void Update() {
		// Nothing runs until a local Network_Player exists; the frame that finds it returns early.
		if (playerNetwork == null) { playerNetwork = ComponentManager<Network_Player>.Value; return; }
		if (playerNetwork.Network == null) { playerNetwork.Network = ComponentManager<Dravelin_Network>.Value; }

		if (Dravelin_Network.IsHost) {
			fuel.UpdateFuel();
		}

		// The fire starts when any slot holds an unfinished item and there is fuel, and stops when
		// either is gone.
		if (RawItemIsOnSlot() && !fuel.IsBurning() && fuel.GetFuelCount() != 0) {
			fuel.StartBurning();
			if (soundEmitter != null) { soundEmitter.Play(); }
			if (particleController != null) { particleController.SetActive(true); }
		}

		if (fuel.IsBurning()) {
			if (!RawItemIsOnSlot() || fuel.GetFuelCount() == 0) {
				fuel.StopBurning();
				if (soundEmitter != null) { soundEmitter.Stop(); }
				if (particleController != null) { particleController.SetActive(false); }
			} else {
				if (Dravelin_Network.IsHost) {
					// UpdateSlot only advances head slots, since followers have no
					// activeCookingSlots.
					foreach (CookingSlot cookingSlot in cookingSlots) {
						if (cookingSlot.IsBusy && !cookingSlot.IsComplete) {
							cookingSlot.UpdateSlot();
						}
					}
				}
			}
		} else {
			// Covers the case where fuel stopped burning without the branch above running, so
			// particles and sound don't stay on.
			if (particleController != null && particleController.activeInHierarchy) {
				fuel.StopBurning();
				particleController.SetActive(false);
				if (soundEmitter != null) { soundEmitter.Stop(); }
			}
		}
	}

	void OnMouseOver() {
		if (CanvasHelper.ActiveMenu != MenuType.None || !Helper.LocalPlayerIsWithinDistance(transform.position, Player.UseDistance)) {
			displayTextManager.HideDisplayTexts();
			return;
		}

		if (playerNetwork == null) {
			playerNetwork = ComponentManager<Network_Player>.Value;
			return;
		}

		if (cookingstandManager == null)
			cookingstandManager = playerNetwork.CookingStandManager;

		RaycastHit hit;
		// A completed slot under the cursor takes priority; only complete slots have colliders on,
		// and CookingSlotIsOurs rejects slots of other stands hit by the same ray.
		if (Helper.HitAtCursor(out hit, Player.UseDistance, LayerMasks.MASK_Item)) {
			CookingSlot slot = hit.transform.GetComponent<CookingSlot>();
			if (CookingSlotIsOurs(slot)) {
				if (slot != null && slot.IsBusy && slot.IsComplete) {
					CheckForCollecting(slot);
					return;
				}
			}
		} 

		ItemInstance selectedHotbarItem = playerNetwork.Inventory.GetSelectedHotbarItem();
		// Without a selected item or enough free matching slots, the fuel, too-big and hide
		// branches are tried in that order.
		CookingSlot[] emptyCookingSlots = selectedHotbarItem != null ? GetCookingSlotsForItem(selectedHotbarItem.baseItem) : null;
		if (emptyCookingSlots != null && !PlayerItemManager.IsBusy) {
			displayTextManager.ShowText(Helper.GetTerm("Game/PlaceItem", true), MyInput.Keybinds["Interact"].MainKey, 0, true);
			if (MyInput.GetButtonDown("Interact")) {
				Message_CookingStand_Insert msg = new Message_CookingStand_Insert(Messages.CookingStandManager_InsertItem, cookingstandManager, selectedHotbarItem.baseItem, this, emptyCookingSlots);
				displayTextManager.HideDisplayTexts();
				if (Dravelin_Network.IsHost) {
					playerNetwork.Network.RPC(msg, Target.Other, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
					cookingstandManager.InsertItem(selectedHotbarItem.baseItem, emptyCookingSlots, this);
				} else {
					msg.emptySlotIndexes = null;
					playerNetwork.Network.SendP2P(playerNetwork.Network.HostID, msg, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
				}
			}
		} else if (playerNetwork.Inventory.GetItemCount(fuel.fuelItem) > 0 && !fuel.HasMaxFuel()) {
			LocalizationParameters.itemX = fuel.fuelItem.settings_Inventory.DisplayName;
			displayTextManager.ShowText(Helper.GetTerm("Game/PlaceItemX", true), MyInput.Keybinds["Interact"].MainKey, 0, true);
			if (MyInput.GetButtonDown("Interact")) {
				displayTextManager.HideDisplayTexts();
				
				// Fuel goes in one unit per press.
				Message_CookingStand_IncrementFuel msg = new Message_CookingStand_IncrementFuel(Messages.CookingStandManager_IncrementFuel, cookingstandManager, this, 1);
				if (Dravelin_Network.IsHost) {
					playerNetwork.Network.RPC(msg, Target.Other, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
					cookingstandManager.IncrementFuel(this, 1);
				} else {
					playerNetwork.Network.SendP2P(playerNetwork.Network.HostID, msg, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
				}
			}
		} else if (selectedHotbarItem != null && selectedHotbarItem.baseItem != null && selectedHotbarItem.baseItem.settings_cookable.CookingSlotsRequired > 1) {
			displayTextManager.ShowText(Helper.GetTerm("Game/CookingToBig", false), 0, true);
		}  else {
			displayTextManager.HideDisplayTexts();
		}
	}

	void OnMouseExit() {
		displayTextManager.HideDisplayTexts();
	}

	public void InsertItem(Item_Base itemToInsert, CookingSlot[] emptySlots, bool localPlayer) {
		// Needs to set the slots cookable item before anything happens.
		emptySlots[0].StartCooking(itemToInsert, emptySlots);
		// Remove item from inventory
		if (localPlayer) {
			Slot selectedSlot = playerNetwork.Inventory.GetSelectedHotbarSlot();
			// Exactly one use of the selected hotbar slot is spent, and only on the inserting
			// player's side.
			selectedSlot.IncrementUses(-1);
		}
	}

	public bool IncrementFuel(int incrementAmount, bool localPlayer) {
		// Only additions are refused on a full stand; removals such as the -1 sent by
		// OnFuelRemoved always apply. Returns true when fuel changed.
		if (fuel.HasMaxFuel() && incrementAmount > 0)
			return false;

		fuel.AddFuel(incrementAmount);
		if (localPlayer && incrementAmount > 0) {
			playerNetwork.Inventory.RemoveItem(fuel.fuelItem.UniqueName, incrementAmount);
		}
		return true;
	}

	public virtual bool CollectItem(CookingSlot slot, bool localPlayer) {
		Item_Base brewedItem = slot.CurrentItem;
		if (brewedItem == null) {
			Debug.LogWarning("Tried to collect from slot with null item", gameObject);
			return false;
		}

		Cost brewedResult = brewedItem.settings_cookable.CookingResult;
		if (brewedResult.item == null) {
			Debug.LogWarning("When trying to collect complete item, the cookingresult was null", gameObject);
			return false;
		}

		if (localPlayer) {
			// Only the collecting peer gets the result items; every peer resets the slot.
			playerNetwork.Inventory.AddItem(brewedResult.item.UniqueName, brewedResult.amount);
		}

		// Collecting from a follower resets its head slot, which clears the whole group.
		if (slot.connectedSlot != null) {
			slot.connectedSlot.ResetSlot();			
		} else {
			slot.ResetSlot();
		}

		return true;
	}
	
	/// <summary>
	/// Takes the first free slots, in array order, that can cook the item until
	/// CookingSlotsRequired is met, or returns null if there are too few. With slots [busy, free
	/// and able, free but unable, free and able] and 2 required, it returns the second and fourth,
	/// which need not be neighbours.
	/// </summary>
	public CookingSlot[] GetCookingSlotsForItem(Item_Base itemToInsert) {
		if (itemToInsert == null) { return null; }

		List<CookingSlot> availableEmptySlots = new List<CookingSlot>();
		for (int i = 0; i < cookingSlots.Length; i++) {
			CookingSlot slot = cookingSlots[i];
			if (!slot.IsBusy) {
				if (slot.CanCookItem(itemToInsert)) {
					availableEmptySlots.Add(slot);
					if (availableEmptySlots.Count >= itemToInsert.settings_cookable.CookingSlotsRequired) {
						return availableEmptySlots.ToArray();
					}
				}
			}
		}
		return null;
	}

	public int GetIndexOfCookingSlot(CookingSlot slot) {
		for (int i = 0; i < cookingSlots.Length; i++) {
			if (slot == cookingSlots[i]) {
				return i;
			}
		}
		// Returns -1 when the slot is not one of this stand's.
		return -1;
	}

	protected virtual void CheckForCollecting(CookingSlot slot) {
		// Called only for a busy, complete slot, so CurrentItem is set.
		Cost brewedResult = slot.CurrentItem.settings_cookable.CookingResult;
		LocalizationParameters.itemX = brewedResult.item.settings_Inventory.DisplayName;
		displayTextManager.ShowText(Helper.GetTerm("Game/PickUpX", true), MyInput.Keybinds["Interact"].MainKey, 0, true); 
		if (MyInput.GetButtonDown("Interact")) {
			if (Dravelin_Network.IsHost) {
				playerNetwork.Network.RPC(new Message_CookingStand_Collect(Messages.CookingStandManager_CollectItem, cookingstandManager, this, slot), Target.Other, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
				cookingstandManager.CollectItem(this, slot);
			} else {
				playerNetwork.Network.SendP2P(playerNetwork.Network.HostID, new Message_CookingStand_Collect(Messages.CookingStandManager_CollectItem, cookingstandManager, this, slot), Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
			}
		}
	}

	private bool CookingSlotIsOurs(CookingSlot slot) {
		foreach (CookingSlot cookingSlot in cookingSlots) {
			if (cookingSlot == slot) {
				return true;
			}
		}
		return false;
	}

	private void OnFuelRemoved() {
		if (!Dravelin_Network.IsHost) return;

		if (cookingstandManager == null)
			cookingstandManager = playerNetwork.CookingStandManager;
		// Each fuel unit the host burns reaches the other peers as a -1 fuel change.
		playerNetwork.Network.RPC(new Message_CookingStand_IncrementFuel(Messages.CookingStandManager_IncrementFuel, cookingstandManager, this, -1), Target.Other, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
	}

	private void OnCookingSlotChanged(CookingSlot slot) {
		if (slot == null) return;
		if (!Dravelin_Network.IsHost) return;

		if (playerNetwork == null) { playerNetwork = ComponentManager<Network_Player>.Value; }

		if (slot.IsComplete) {
			if (playerNetwork != null && playerNetwork.Network != null) {
				if (cookingstandManager == null)
					cookingstandManager = playerNetwork.CookingStandManager;
				// The slot travels as its index in cookingSlots.
				playerNetwork.Network.RPC(new Message_CookingStand_SlotComplete(Messages.CookingStandManager_SlotComplete, cookingstandManager, this, GetIndexOfCookingSlot(slot)), Target.Other, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
			}
		}
	}

	/// <summary>
	/// Returns the first slot that is not busy, or null.
	/// </summary>
	private CookingSlot GetEmptyCookingSlot() {
		for (int i = 0; i < cookingSlots.Length; i++) {
			CookingSlot slot = cookingSlots[i];
			if (!slot.IsBusy) {
				return slot;
			}
		}
		return null;
	}

	/// <summary>
	/// Follower slots count too, as they are busy and stay incomplete until their head completes.
	/// </summary>
	private bool RawItemIsOnSlot() {
		foreach (CookingSlot slot in cookingSlots) {
			if (slot.IsBusy && !slot.IsComplete) {
				return true;
			}
		}
		return false;
	}

	public override RGD Serialize_Save() {
		return new RGD_CookingStand(RGDType.Block_CookingStand, this);
	}
}
