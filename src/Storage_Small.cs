/*
 * Runs a storage chest that owns its own Inventory instance, created when placement finishes and
 * registered in StorageManager.allStorages. Opening goes through the local player's
 * StorageManager: the host opens locally and broadcasts Message_Storage, while a client only sends
 * that message to the host. Open and Close take the acting player, and only when that player is
 * local do they show or hide the inventory UI and set the busy flag; other peers see just the
 * animation and sound. currentPlayer records who has the chest open, so destroying the chest can
 * close it for them.
 */
using FMODUnity;
using Sirenix.OdinInspector;
using Steamworks;
using System.Collections.Generic;
using UnityEngine;

public class Storage_Small : Block
{
	[Title("Create inventory settings")]
	public Inventory inventoryPrefab;

	[Title("Chest settings")]
	public Animator anim;

	[SerializeField]
	[Title("FMOD")]
	[EventRef]
	private string eventRef_open;

	[SerializeField]
	[EventRef]
	private string eventRef_close;

	[EventRef]
	[SerializeField]
	private string eventRef_close_squeal;

	private Inventory inventoryReference;

	private CanvasHelper canvas;

	private bool isOpen = false;

	/// <summary>
	/// Becomes true 0.15 s after a local open, so the opening press is not treated as a close.
	/// </summary>
	private bool canCloseWithUsebutton = false;

	private StorageManager storageManager;

	private Dravelin_Network network;

	private Network_Player currentPlayer;

	public bool IsOpen
	{
		get
		{
			return isOpen;
		}
		private set
		{
			isOpen = value;
		}
	}

	public bool CanCloseWithUseButton
	{
		get
		{
			return canCloseWithUsebutton;
		}
		private set
		{
			canCloseWithUsebutton = value;
		}
	}

	public override void OnFinishedPlacement()
	{
		base.OnFinishedPlacement();
		StorageManager.allStorages.Add(this);
		canvas = ComponentManager<CanvasHelper>.Value;
		network = ComponentManager<Dravelin_Network>.Value;
		// Each chest creates its own inventory under the shared Inventory.Parent, copying the
		// prefab's scale and position.
		inventoryReference = Object.Instantiate(inventoryPrefab, Inventory.Parent);
		inventoryReference.transform.localScale = inventoryPrefab.transform.localScale;
		inventoryReference.transform.localPosition = inventoryPrefab.transform.localPosition;
	}

	private void OnMouseOver()
	{
		if (CanvasHelper.ActiveMenu != MenuType.None)
		{
			canvas.displayTextManager.HideDisplayTexts();
			return;
		}
		// The manager is fetched lazily from the local player; on the frame it is found the method
		// returns without a prompt, so interaction starts on the next frame.
		if (storageManager == null)
		{
			Network_Player localPlayer = ComponentManager<Network_Player>.Value;
			if (localPlayer != null)
			{
				storageManager = localPlayer.StorageManager;
			}
			return;
		}
		// Allows half a unit more than the normal use distance.
		if (!IsOpen && !PlayerItemManager.IsBusy && canvas.CanOpenMenu && Helper.LocalPlayerIsWithinDistance(transform.position, Player.UseDistance + 0.5f))
		{
			canvas.displayTextManager.ShowText(Helper.GetTerm("Game/Open"), MyInput.Keybinds["Interact"].MainKey);
			if (MyInput.GetButtonDown("Interact"))
			{
				canvas.displayTextManager.HideDisplayTexts();
				if (Dravelin_Network.IsHost)
				{
					network.RPC(new Message_Storage(Messages.StorageManager_Open, storageManager, this), Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
					storageManager.OpenStorage(this);
				}
				else
				{
					network.SendP2P(network.HostID, new Message_Storage(Messages.StorageManager_Open, storageManager, this), EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
				}
			}
		}
		else
		{
			canvas.displayTextManager.HideDisplayTexts();
		}
	}

	private void OnMouseExit()
	{
		canvas.displayTextManager.HideDisplayTexts();
	}

	private void OnDestroy()
	{
		// Closes through the user's storage manager first, then unregisters the chest and destroys
		// its inventory object.
		if (currentPlayer != null)
		{
			currentPlayer.StorageManager.CloseStorage(this);
		}
		if (StorageManager.allStorages.Contains(this))
		{
			StorageManager.allStorages.Remove(this);
		}
		if (inventoryReference)
		{
			Object.Destroy(inventoryReference.gameObject);
		}
	}

	public Inventory GetInventoryReference()
	{
		return inventoryReference;
	}

	public void Open(Network_Player player)
	{
		IsOpen = true;
		currentPlayer = player;
		RuntimeManager.PlayOneShot(eventRef_open, transform.position);
		anim.SetBool("IsOpen", IsOpen);
		if (player != null && player.IsLocalPlayer)
		{
			inventoryReference.Show();
			canvas.OpenMenu(MenuType.Inventory);
			PlayerItemManager.IsBusy = true;
			canCloseWithUsebutton = false;
			// Cancels any earlier pending call, so reopening quickly cannot allow closing too
			// soon.
			CancelInvoke("AllowCloseWithUseButton");
			Invoke("AllowCloseWithUseButton", 0.15f);
		}
	}

	public void Close(Network_Player player)
	{
		IsOpen = false;
		CanCloseWithUseButton = false;
		// Plays the squeal here; Animation_CloseStorage plays the separate close sound, and only
		// while the inventory still exists.
		RuntimeManager.PlayOneShot(eventRef_close_squeal, transform.position);
		anim.SetBool("IsOpen", IsOpen);
		if (player != null && player.IsLocalPlayer)
		{
			inventoryReference.Hide();
			canvas.CloseMenu(MenuType.Inventory);
			PlayerItemManager.IsBusy = false;
		}
		currentPlayer = null;
	}

	private void AllowCloseWithUseButton()
	{
		canCloseWithUsebutton = true;
	}

	public void Animation_CloseStorage()
	{
		if (inventoryReference)
		{
			RuntimeManager.PlayOneShot(eventRef_close, transform.position);
		}
	}

	public override RGD Serialize_Save()
	{
		// The save records ObjectIndex, the inventory contents and whether the chest is open.
		return new RGD_Storage(RGDType.Block_Storage, this, ObjectIndex, inventoryReference, IsOpen);
	}
}
