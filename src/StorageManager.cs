/*
 * Opens and closes Storage_Small containers for the owning player and keeps host and clients in
 * step. The static allStorages list is a registry shared by all instances, looked up by object
 * index and cleared when a scene starts loading. For the local player, Update turns close input
 * into a Message_Storage_Close. The host broadcasts it and closes at once, while a client only
 * sends it, and the close for that client happens when such a message is handled in Deserialize.
 * Opening links the player and storage inventories to each other, and closing unlinks them.
 * Serialize_Create sends a snapshot of every storage for RestoreStorages to apply.
 */
using System;
using System.Collections.Generic;
using Steamworks;
using UnityEngine;
using Sirenix.OdinInspector;

public class StorageManager : MonoBehaviour_Network, SceneEventInterface {
	private Network_Player playerNetwork;

	/// <summary>
	/// Set only for the local player.
	/// </summary>
	[ReadOnly]
	public Storage_Small currentStorage;
	public static List<Storage_Small> allStorages = new List<Storage_Small>();

	// Use this for initialization
	void Start() {
		playerNetwork = GetComponentInParent<Network_Player>();
	}

	/// <summary>
	/// Closing here also clears the two-way inventory links, so the storage does not stay open
	/// after this component is gone.
	/// </summary>
	void OnDestroy() {
		if (currentStorage != null) {
			CloseStorage(currentStorage);
		}
	}

	public void OnSceneEvent(SceneEvent sceneEvent) {
		if (sceneEvent == SceneEvent.OnLoading) {
			allStorages.Clear();
		}
	}

	// Update is called once per frame
	void Update() {
		if (!playerNetwork.IsLocalPlayer) {
			return;
		}

		if (currentStorage != null && currentStorage.IsOpen) {

			// && binds tighter than ||, so Interact closes only when CanCloseWithUseButton is set,
			// while Inventory or Cancel always close.
			if (MyInput.GetButtonDown("Interact") && currentStorage.CanCloseWithUseButton || MyInput.GetButtonDown("Inventory") || MyInput.GetButtonDown("Cancel")) {
				Message_Storage_Close msg = new Message_Storage_Close(Messages.StorageManager_Close, this, currentStorage);

				if (Dravelin_Network.IsHost) {
					this.playerNetwork.Network.RPC(msg, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
					this.CloseStorage(currentStorage);

				} else {
					this.playerNetwork.SendP2P(msg, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
				}

			}
		}
	}

	/// <summary>
	/// Returns false for a null or already open storage. For a remote player only storage.Open
	/// runs, leaving currentStorage and the links untouched. playerNetwork is fetched lazily
	/// because this can run before Start.
	/// </summary>
	public bool OpenStorage(Storage_Small storage) {
		if (storage == null || storage.IsOpen) {
			return false;
		}

		if (playerNetwork == null) {
			playerNetwork = GetComponentInParent<Network_Player>();
		}

		if (playerNetwork.IsLocalPlayer) {
			currentStorage = storage;

			// Add references to each other to make the transfer-all-button and pickup-all-button work
			Inventory storageInventory = storage.GetInventoryReference();
			this.playerNetwork.Inventory.secondInventory = storageInventory;
			storageInventory.secondInventory = this.playerNetwork.Inventory;
			
		}

		storage.Open(playerNetwork);

		return true;
	}

	public bool CloseStorage(Storage_Small storage) {
		if (!storage.IsOpen) {
			return false;
		}

		if (playerNetwork == null) {
			playerNetwork = GetComponentInParent<Network_Player>();
		}

		if (playerNetwork.IsLocalPlayer) {
			// Remove references to each other to make the transfer-all-button and pickup-all-button work
			storage.GetInventoryReference().secondInventory = this.playerNetwork.Inventory.secondInventory = null;
		}

		storage.Close(playerNetwork);

		if (playerNetwork.IsLocalPlayer) {
			currentStorage = null;
		}

		return true;
	}

	/// <summary>
	/// Returns null when nothing matches, and the first match if indices repeat.
	/// </summary>
	public Storage_Small GetStorageByObjectIndex(uint index) {
		return allStorages.Find(s => s.ObjectIndex == index);
	}

	public override void Serialize_Create() {
		AddMessage(new Message_Storage_Create(Messages.StorageManager_Create, this));
	}

	public override bool Deserialize(Message_NetworkBehaviour msg, CSteamID remoteID) {
		switch (msg.type) {
			case Messages.StorageManager_Create: {
					Message_Storage_Create storageMsg = msg as Message_Storage_Create;
					storageMsg.RestoreStorages(storageMsg, this);
				}
				break;

			case Messages.StorageManager_Open: {
					Message_Storage storageMsg = msg as Message_Storage;
					Storage_Small storage = GetStorageByObjectIndex(storageMsg.storageObjectIndex);
					if (storage != null) {
						return OpenStorage(GetStorageByObjectIndex(storageMsg.storageObjectIndex));
					} else {
						Debug.LogError("Could not open storage, storage with object index could not be found");
					}
				}
				break;

			case Messages.StorageManager_Close: {
					Message_Storage_Close storageMsg = msg as Message_Storage_Close;
					Storage_Small storage = GetStorageByObjectIndex(storageMsg.storageObjectIndex);

					if (storage != null) {
						// The slots carried in the message overwrite the storage contents before
						// it closes, so the sender's view of the contents is the one kept.
						storage.GetInventoryReference().SetSlotsFromRGD(storageMsg.slots);
						return CloseStorage(storage);
					} else {
						Debug.LogError("Could not close storage, storage with object index could not be found");
					}
				}
				break;
		}

		return false;
	}
}

[Serializable]
public class Message_Storage_Create : Message_NetworkBehaviour {
	// Constructor
	public Message_Storage_Create(Messages type, MonoBehaviour_Network behaviour) : base(type, behaviour) {
		// Store current storage state
		for (int i = 0; i < StorageManager.allStorages.Count; i++) {
			Storage_Small storage = StorageManager.allStorages[i];
			Inventory inventory = storage.GetInventoryReference();
			this.rgdInventories.Add(new RGD_Storage(RGDType.Block_Storage, storage, storage.ObjectIndex, inventory, storage.IsOpen));
		}
	}

	/// <summary>
	/// The field initializer runs before the constructor body, so the list exists by the time the
	/// constructor fills it.
	/// </summary>
	public List<RGD_Storage> rgdInventories = new List<RGD_Storage>(); // All existing storages

	/// <summary>
	/// Storages unknown on this side are skipped. Open storages are opened with no player, and then
	/// each inventory is restored.
	/// </summary>
	public void RestoreStorages(Message_Storage_Create msgCreate, StorageManager storageManager) {
		for (int i = 0; i < msgCreate.rgdInventories.Count; i++) {
			RGD_Storage rgd = msgCreate.rgdInventories[i];
			Storage_Small storage = storageManager.GetStorageByObjectIndex(rgd.storageObjectIndex);
			if (storage == null)
				continue;

			if (rgd.isOpen) {
				storage.Open(null);
			}

			rgd.RestoreInventory(storage.GetInventoryReference());
		}
	}
}

[Serializable]
public class Message_Storage : Message_NetworkBehaviour {
	// Constructor
	public Message_Storage(Messages type, MonoBehaviour_Network behaviour, Storage_Small storage) : base(type, behaviour) {
		this.storageObjectIndex = storage.ObjectIndex;
	}

	public uint storageObjectIndex;// Which storage to open or close
}

[Serializable]
public class Message_Storage_Close : Message_Storage {

	public Message_Storage_Close(Messages type, MonoBehaviour_Network behaviour, Storage_Small storage) : base(type, behaviour, storage) {
		// The slots are captured when the message is built, so they hold the contents as they were
		// when the close was requested.
		this.slots = storage.GetInventoryReference().GetRGDSlots();
	}

	public RGD_Slot[] slots; // Always send inventory. This can happen in the event of the host dropping a storage, or lifting it up with everything inside
}
