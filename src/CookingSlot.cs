/*
 * Holds one item being cooked on a stand and shows its raw or cooked model. An item needing
 * several slots starts on the first slot of the group, which keeps the whole array in
 * activeCookingSlots and marks the others as followers through connectedSlot and the same
 * currentItem. Only this head slot has a non-null activeCookingSlots, so only it counts time, and
 * completing or resetting it does the same to its followers. Colliders are on only while a slot is
 * complete, so only then can it be hit for collecting.
 */
using System;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;

public class CookingSlot : MonoBehaviour {

	private Item_Base currentItem;
	private bool complete;
	private float cookTimer;
	private Collider[] colliders;

	/// <summary>
	/// Set only on the head slot; element 0 is the head itself, which is why loops over it start at
	/// 1.
	/// </summary>
	[ReadOnly] public CookingSlot[] activeCookingSlots;
	[ReadOnly] public CookingSlot connectedSlot;
	[SerializeField] private List<CookItemConnection> itemConnections = new List<CookItemConnection>();

	/// <summary>
	/// Use this variable to increase the time it takes for the item to get cooked.
	/// </summary>
	[SerializeField] private float cookTimeMultiplier = 1f;

	public bool IsComplete => complete;
	public bool IsBusy => currentItem != null || FakeSlot;
	/// <summary>
	/// Means this cookingslot is connected to another one, completing an conversion.
	/// </summary>
	public bool FakeSlot => connectedSlot != null;
	public float CookTimer => cookTimer;
	public Item_Base CurrentItem => currentItem;
	public float CookingTimeLeft => CurrentItem.settings_cookable.CookingTime - CookTimer;

	private void Awake() {
		colliders = GetComponents<Collider>();
		SetColliderState(false);
		DisableItems();
		activeCookingSlots = null;
	}

	private void OnValidate() {
		foreach (var connection in itemConnections) {
			if (connection.cookableItem != null) {
				connection.name = connection.cookableItem.UniqueName;
			} else {
				connection.name = "No cookable attached";
			}
		}
	}

	public void UpdateSlot() {
		if (IsBusy && !IsComplete && activeCookingSlots != null) {
			cookTimer += Time.deltaTime;
			// Cooking time is scaled by cookTimeMultiplier: with a CookingTime of 10 and a
			// multiplier of 1.5 the slot completes after 15 seconds of updates.
			if (cookTimer >= currentItem.settings_cookable.CookingTime * cookTimeMultiplier) {
				OnComplete();
				if (OnChangeEvent != null) { OnChangeEvent(this); }
			} 
		}
	}

	public bool CanCookItem(Item_Base itemToCheck) {
		foreach (CookItemConnection connection in itemConnections) {
			// An empty itemConnections list means the slot can cook nothing.
			if (connection.cookableItem.UniqueIndex == itemToCheck.UniqueIndex) {
				return true;
			}
		}
		return false;
	}

	public void StartCooking(Item_Base cookableItem, CookingSlot[] emptySlots) {
		// Set the necessary active cooking slots.
		activeCookingSlots = emptySlots;
		currentItem = cookableItem;
		EnableRawItem(cookableItem);
		// Setting the currently busy slots that are following this one.
		for (int i = 1; i < activeCookingSlots.Length; i++) {
			CookingSlot nextSlot = activeCookingSlots[i];
			// Followers take the same item and point back here, which makes them busy and fake,
			// but they show no models of their own.
			if (nextSlot != this) {
				nextSlot.currentItem = cookableItem;
				nextSlot.connectedSlot = this;
			}
		}
	}

	public void ResetSlot() {
		if (activeCookingSlots != null) {
			for (int i = 1; i < activeCookingSlots.Length; i++) {
				// Followers have no activeCookingSlots of their own, so this recursion stops after
				// one level.
				activeCookingSlots[i].ResetSlot();
			}
			activeCookingSlots = null;
		}

		connectedSlot = null;
		complete = false;
		currentItem = null;
		cookTimer = 0;

		SetColliderState(false);

		DisableItems();
	}

	/// <summary>
	/// Sets the timer outright and completes the slot at once if the value already reaches the
	/// scaled cooking time; a follower never completes here, as it has no activeCookingSlots.
	/// </summary>
	public void ForceSetTimer(float newTimerValue) {
		cookTimer = newTimerValue;
		if (currentItem != null) {
			if (activeCookingSlots != null) {
				if (CookTimer >= currentItem.settings_cookable.CookingTime * cookTimeMultiplier) {
					OnComplete();
					if (OnChangeEvent != null) { OnChangeEvent(this); }
				} 	
			}
		}
	}

	/// <summary>
	/// Unlike ForceSetTimer this never completes the slot; a later UpdateSlot or ForceSetTimer call
	/// checks the new value.
	/// </summary>
	public void IncrementTimer(float amount) {
		cookTimer += amount;
	}

	public void EnableRawItem(Item_Base cookableItem) {
		foreach (CookItemConnection connection in itemConnections) {
			if (connection.cookableItem == cookableItem) {
				connection.SetRawState(true);
				connection.SetCookedState(false);
				break;
			}
		}
	}

	public void EnableCookedItem(Item_Base cookableItem) {
		foreach (CookItemConnection connection in itemConnections) {
			if (connection.cookableItem == cookableItem) {
				connection.SetRawState(false);
				connection.SetCookedState(true);
				break;
			}
		}
	}

	public void OnComplete() {
		complete = true;
		SetColliderState(true);
		if (activeCookingSlots != null) {
			// Only the head swaps its raw model for the cooked one; followers just become complete
			// and collidable.
			EnableCookedItem(currentItem);
			for (int i = 1; i < activeCookingSlots.Length; i++) {
				activeCookingSlots[i].OnComplete();
			}
		}
	}

	private void DisableItems() {
		foreach (CookItemConnection connection in itemConnections) {
			connection.SetRawState(false);
			connection.SetCookedState(false);
		}
	}

	private void SetColliderState(bool enabled) {
		foreach (Collider collider in colliders) {
			collider.enabled = enabled;
		}
	}

	public delegate void OnCookingSlotChanged(CookingSlot slot);
	/// <summary>
	/// Raised by a slot right after it completes through UpdateSlot or ForceSetTimer.
	/// </summary>
	public event OnCookingSlotChanged OnChangeEvent;
}

/// <summary>
/// Pairs one cookable item with its raw and cooked models; either model may be null, and its setter
/// then does nothing. The name is filled by OnValidate for the inspector.
/// </summary>
[System.Serializable]
public class CookItemConnection {
	[HideInInspector] public string name;
	public Item_Base cookableItem;
	public GameObject rawItem;
	public GameObject cookedItem;

	public void SetRawState(bool state) {
		if (rawItem != null) {
			rawItem.SetActive(state);
		}
	}

	public void SetCookedState(bool state) {
		if (cookedItem != null) {
			cookedItem.SetActive(state);
		}
	}
}
