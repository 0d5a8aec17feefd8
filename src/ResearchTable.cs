/*
 * Runs the research table block, which one player at a time opens to use the shared research
 * inventory through a slot that belongs to this table. Open and close requests follow the host
 * pattern: the host applies the change locally and broadcasts it by RPC, while a client only sends
 * the request to the host, and its own state changes when Deserialize handles the matching
 * message. occupyingPlayerID marks the single user, and only the machine whose local player
 * matches it touches menus, the slot and the linked inventories. OnBlockPlaced must run before any
 * interaction, because it fetches the references and builds the slot.
 */
using Steamworks;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class ResearchTable : MonoBehaviour_Network, SceneEventInterface
{
	[SerializeField]
	private Animator animator;
	/// <summary>
	/// Static, so every table shares it; it is assigned in OnBlockPlaced and nulled when a scene
	/// load starts.
	/// </summary>
	private static Inventory_ResearchTable inventoryReference = null;
	private CanvasHelper canvas;
	private Dravelin_Network network;
	private Network_Player localPlayer;
	/// <summary>
	/// Any invalid ID means the table is free; Close clears it back to that state.
	/// </summary>
	private CSteamID occupyingPlayerID = default(CSteamID);
	private bool hasBeenPlaced = false;
	/// <summary>
	/// Becomes true only 0.1 s after a local open, so the Interact press that opened the table is
	/// not also read by Update as a close.
	/// </summary>
	private bool canClose = false;
	public Slot slot;
	public Inventory_ResearchTable InventoryReference
	{
		get
		{
			return inventoryReference;
		}
	}
	public Slot Slot
	{
		get
		{
			return slot;
		}
	}
	public bool IsOccupied
	{
		get
		{
			if (occupyingPlayerID.IsValid())
			{
				return true;
			}
			return false;
		}
	}
	public void OnBlockPlaced()
	{
		hasBeenPlaced = true;
		network = ComponentManager<Dravelin_Network>.Value;
		canvas = ComponentManager<CanvasHelper>.Value;
		inventoryReference = ComponentManager<Inventory_ResearchTable>.Value;
		localPlayer = network.GetLocalPlayer();
		Dravelin_Network.OnDisconnectEvent += OnClientDisconnect;
		// Each table gets its own UI slot under the shared inventory, named with ObjectIndex so
		// the slots can be told apart.
		GameObject newSlot = Object.Instantiate(inventoryReference.slotPrefab, inventoryReference.slotParent);
		RectTransform slotRect = newSlot.GetComponent<RectTransform>();
		newSlot.name = "ResearchSlot " + ObjectIndex;
		newSlot.transform.localScale = inventoryReference.slotPrefab.transform.localScale;
		slotRect.localPosition = new Vector3(0f, 0f);
		slotRect.sizeDelta = new Vector2(inventoryReference.slotSize, inventoryReference.slotSize);
		slot = newSlot.GetComponent<Slot>();
		slot.InitializeEventListeners(inventoryReference);
		// Stays hidden until this table is opened by the local player, and is registered in
		// allSlots so the shared inventory can see it.
		slot.gameObject.SetActive(false);
		inventoryReference.allSlots.Add(slot);
	}
	private void OnMouseOver()
	{
		if (!hasBeenPlaced)
		{
			return;
		}
		// While someone occupies the table, no prompt is shown to anyone.
		if (occupyingPlayerID.IsValid())
		{
			canvas.displayTextManager.HideDisplayTexts();
		}
		else if (!PlayerItemManager.IsBusy && canvas.CanOpenMenu && Helper.LocalPlayerIsWithinDistance(transform.position, Player.UseDistance))
		{
			canvas.displayTextManager.ShowText(Helper.GetTerm("Game/Open"), MyInput.Keybinds["Interact"].MainKey);
			if (MyInput.GetButtonDown("Interact"))
			{
				canvas.displayTextManager.HideDisplayTexts();
				Message_NetworkBehaviour_SteamID openMessage = new Message_NetworkBehaviour_SteamID(Messages.ResearchTable_Open, this, localPlayer.steamID);
				// The host opens at once and informs the others; a client does not open here and
				// waits until Deserialize handles ResearchTable_Open.
				if (Dravelin_Network.IsHost)
				{
					network.RPC(openMessage, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
					Open(true, localPlayer.steamID);
				}
				else
				{
					network.SendP2P(network.HostID, openMessage, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
				}
			}
		}
	}
	private void OnMouseExit()
	{
		canvas.displayTextManager.HideDisplayTexts();
	}
	private void OnDestroy()
	{
		if (hasBeenPlaced)
		{
			Dravelin_Network.OnDisconnectEvent -= OnClientDisconnect;
		}
		// Close releases the local UI first if this player was using the table; the slot is then
		// removed from the shared list and destroyed.
		Close();
		if ((bool)slot && (bool)inventoryReference && inventoryReference.allSlots.Contains(slot))
		{
			inventoryReference.allSlots.Remove(slot);
			Object.Destroy(slot.gameObject);
		}
	}
	void SceneEventInterface.OnSceneEvent(SceneEvent sceneEvent)
	{
		if (sceneEvent == SceneEvent.LoadingSceneStarted)
		{
			inventoryReference = null;
		}
	}
	private void Update()
	{
		// Acts only for the occupying local player; Interact closes only once canClose is set,
		// while Cancel and Inventory close immediately.
		if (IsOccupied && !(occupyingPlayerID != localPlayer.steamID) && (MyInput.GetButtonDown("Interact") && canClose || MyInput.GetButtonDown("Cancel") || MyInput.GetButtonDown("Inventory")))
		{
			// Includes the slot contents, so peers can restore them right after closing.
			Message_ResearchTable_Close closeMessage = new Message_ResearchTable_Close(Messages.ResearchTable_Close, this, slot);
			if (Dravelin_Network.IsHost)
			{
				network.RPC(closeMessage, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
				Close();
			}
			else
			{
				network.SendP2P(network.HostID, closeMessage, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
			}
		}
	}
	/// <summary>
	/// Returns false when the table is already occupied, so a second request is rejected;
	/// Deserialize passes this result on for ResearchTable_Open. A remote open only records the
	/// occupant and plays the animation.
	/// </summary>
	private bool Open(bool asLocalPlayer, CSteamID playerID)
	{
		if (IsOccupied)
		{
			return false;
		}
		occupyingPlayerID = playerID;
		animator.SetBool("Open", true);
		if (asLocalPlayer)
		{
			inventoryReference.SetTable(this);
			slot.gameObject.SetActive(true);
			canvas.OpenMenu(MenuType.Inventory);
			inventoryReference.Show();
			PlayerItemManager.IsBusy = true;
			canClose = false;
			Invoke("AllowCloseWithUseButton", 0.1f);
			// Links the player's inventory and the research inventory to each other, so items can
			// be moved between them.
			localPlayer.Inventory.secondInventory = inventoryReference;
			inventoryReference.secondInventory = localPlayer.Inventory;
			// Open enables the component and Close disables it, which controls whether Update
			// polls the close keys.
			enabled = true;
		}
		return true;
	}
	private void Close()
	{
		// Does nothing on a free table; only the occupant's machine undoes the UI, and every
		// machine resets the animation and the occupant.
		if (IsOccupied)
		{
			if (localPlayer.steamID == occupyingPlayerID)
			{
				localPlayer.Inventory.secondInventory = (inventoryReference.secondInventory = null);
				slot.gameObject.SetActive(false);
				inventoryReference.SetTable(null);
				inventoryReference.Hide();
				canvas.CloseMenu(MenuType.Inventory);
				PlayerItemManager.IsBusy = false;
				canClose = false;
				// Cancels a pending AllowCloseWithUseButton, so canClose cannot turn true after
				// the table is already closed.
				CancelInvoke();
				enabled = false;
			}
			animator.SetBool("Open", false);
			occupyingPlayerID.Clear();
		}
	}
	private void AllowCloseWithUseButton()
	{
		canClose = true;
	}
	/// <summary>
	/// Frees the table when the player who held it disconnects, so it does not stay locked.
	/// </summary>
	private void OnClientDisconnect(CSteamID steamID, DisconnectReason reason)
	{
		if (occupyingPlayerID.IsValid() && occupyingPlayerID == steamID)
		{
			Close();
		}
	}
	public override RGD Serialize_Save()
	{
		return new RGD_ResearchTable(RGDType.Block_ResearchTable, GetComponent<Block>(), this);
	}
	public override void Serialize_Create()
	{
		// Sends the occupant even when it is invalid; the receiver checks IsValid before
		// reopening.
		AddMessage(new Message_ResearchTable_Create(Messages.ResearchTable_Create, this, occupyingPlayerID, this));
	}
	public override bool Deserialize(Message_NetworkBehaviour msg, CSteamID remoteID)
	{
		switch (msg.type)
		{
		case Messages.ResearchTable_Create:
		{
			Message_ResearchTable_Create createMessage = msg as Message_ResearchTable_Create;
			CSteamID steamID = createMessage.SteamID;
			if (steamID.IsValid())
			{
				// Restores the occupant without any local UI, since asLocalPlayer is false.
				Open(false, steamID);
			}
			createMessage.rgdSlot.RestoreSlot(slot);
			createMessage.rgdResearchTableWorld.RestoreResearchTableWorld(inventoryReference);
			break;
		}
		case Messages.ResearchTable_Open:
		{
			Message_NetworkBehaviour_SteamID openMessage = msg as Message_NetworkBehaviour_SteamID;
			CSteamID steamID = openMessage.SteamID;
			if (steamID.IsValid())
			{
				// asLocalPlayer is true only when the message names this machine's own player.
				return Open(steamID == localPlayer.steamID, steamID);
			}
			break;
		}
		case Messages.ResearchTable_Close:
		{
			Message_ResearchTable_Close closeMessage = msg as Message_ResearchTable_Close;
			// Closes first, because Close hides the slot; the restore then writes the contents
			// that the closer sent.
			Close();
			closeMessage.rgdSlot.RestoreSlot(slot);
			return true;
		}
		case Messages.ResearchTable_Research:
		{
			Message_ResearchTable_ResearchOrLearn researchMessage = msg as Message_ResearchTable_ResearchOrLearn;
			Item_Base researchItem = ItemManager.GetItemByIndex(researchMessage.itemIndex);
			if ((bool)researchItem && inventoryReference.Research(researchItem))
			{
				// Only the occupant's machine removes one item from its slot after a successful
				// research, so the other peers' copies are not reduced.
				if (IsOccupied && occupyingPlayerID == localPlayer.steamID)
				{
					slot.RemoveItem(1);
				}
				return true;
			}
			break;
		}
		case Messages.ResearchTable_Learn:
		{
			Message_ResearchTable_ResearchOrLearn learnMessage = msg as Message_ResearchTable_ResearchOrLearn;
			Item_Base learnedItem = ItemManager.GetItemByIndex(learnMessage.itemIndex);
			if ((bool)learnedItem)
			{
				return inventoryReference.LearnItem(learnedItem, learnMessage.SteamID);
			}
			break;
		}
		}
		return false;
	}
}
