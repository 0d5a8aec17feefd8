/*
 * Coordinates pickup items over the network. It tracks networked pickups in a static list, routes
 * removal requests through the host, spawns dropped-item barrels, and rebuilds dropped barrels
 * from a create message. Clients send removal requests to the host; the host applies them and
 * broadcasts them. The bool returned by Deserialize decides whether NetworkUpdateManager relays a
 * message. Static references to the pool, network, sound manager and the instance itself are set
 * in Start, cleared at scene start, and looked up again where a method needs them.
 */
using Steamworks;
using System;
using System.Collections.Generic;
using UnityEngine;

public class PickupObjectManager : MonoBehaviour_Network, SceneEventInterface {
	public static List<PickupItem_Networked> trackedPickupItems = new List<PickupItem_Networked>();
	static PoolManager poolManager;
	static Dravelin_Network network;
	static PickupObjectManager self;
	static SoundManager soundManager;
	//Private
	void Awake () {
		ComponentManager<PickupObjectManager>.Value = this;
	}
	void Start () {
		self = this;
		poolManager = ComponentManager<PoolManager>.Value;
		network = ComponentManager<Dravelin_Network>.Value;
		soundManager = ComponentManager<SoundManager>.Value;

		// Only the host in a new game assigns fresh indices and registers this manager here.
		if (Dravelin_Network.IsHost) {
			if (GameManager.IsInNewGame) {
				NetworkUpdateManager.SetIndexForBehaviour(this);
				NetworkUpdateManager.AddBehaviour(this);
			}
		}
	}

	void SceneEventInterface.OnSceneEvent (SceneEvent sceneEvent) {
		// Clearing the statics stops objects from a previous scene being reused; the lazy lookups
		// further down refill network and self.
		if (sceneEvent == SceneEvent.OnStart) {
			trackedPickupItems.Clear();
			poolManager = null;
			network = null;
			self = null;
			soundManager = null;
		}
	}

	public static void StartTrackingPickup (PickupItem_Networked item) {
		// An item is kept in the list at most once.
		if (!trackedPickupItems.Contains(item))
			trackedPickupItems.Add(item);
	}

	public static void StopTrackingPickup (PickupItem_Networked item) {
		if (trackedPickupItems.Contains(item))
			trackedPickupItems.Remove(item);
	}

	/// <summary>
	/// Without a player ID the item is only removed. The host broadcasts and then removes locally;
	/// a client only sends the request and removes nothing here, since removal happens when a
	/// RemoveItem message reaches Deserialize.
	/// </summary>
	public static void RemovePickupItemNetwork (PickupItem_Networked pickupNetwork) {
		if (self == null)
			self = ComponentManager<PickupObjectManager>.Value;
		if (self == null) {
			Debug.LogError("Could not find self in PickupObjectManager");
			return;
		}
		if (network == null)
			network = ComponentManager<Dravelin_Network>.Value;

		Message_PickupObjectManager_RemoveItem serializedMessage = new Message_PickupObjectManager_RemoveItem(Messages.RemoveItem, self, pickupNetwork.ObjectIndex);
		if (Dravelin_Network.IsHost) {
			network.RPC(serializedMessage, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
			RemovePickupItem(pickupNetwork);
		} else
			network.SendP2P(network.HostID, serializedMessage, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
	}
	/// <summary>
	/// Same flow, but the message names the player who picked the item up.
	/// </summary>
	public static void RemovePickupItemNetwork (PickupItem_Networked pickupNetwork, CSteamID pickupPlayerID) {
		if (self == null)
			self = ComponentManager<PickupObjectManager>.Value;
		if (network == null)
			network = ComponentManager<Dravelin_Network>.Value;

		Message_PickupObjectManager_RemoveItem serializedMessage = new Message_PickupObjectManager_RemoveItem(Messages.RemoveItem, self, pickupPlayerID, pickupNetwork.ObjectIndex);
		if (Dravelin_Network.IsHost) {
			network.RPC(serializedMessage, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
			RemovePickupItem(pickupNetwork, pickupPlayerID);
		} else
			network.SendP2P(network.HostID, serializedMessage, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
	}

	public static void RemovePickupItem (PickupItem_Networked pickupNetwork, CSteamID pickupPlayerID) {
		if (pickupNetwork == null)
			return;

		// Only the machine whose local player matches pickupPlayerID adds the item to inventory;
		// every machine removes the object.
		if (pickupPlayerID.IsValid()) {
			Network_Player player = network.GetPlayerFromID(pickupPlayerID);
			if (player != null && player.IsLocalPlayer)
				player.PickupScript.AddItemToInventory(pickupNetwork.PickupItem);
		}
		RemovePickupItem(pickupNetwork);
	}
	public static void RemovePickupItem (PickupItem_Networked pickupNetwork) {
		if (pickupNetwork == null)
			return;

		// Items without stopTrackingOnPickup stay in the tracked list after removal.
		if (pickupNetwork.stopTrackingOnPickup && trackedPickupItems.Contains(pickupNetwork)) {
			trackedPickupItems.Remove(pickupNetwork);
		}
		if (pickupNetwork.spawner != null) {
			// The spawner's callback runs before the item leaves its spawnedObjects list.
			if (pickupNetwork.spawner.OnRemoveSpawn != null)
				pickupNetwork.spawner.OnRemoveSpawn(pickupNetwork.gameObject);
			if (pickupNetwork.spawner.spawnedObjects.Contains(pickupNetwork))
				pickupNetwork.spawner.spawnedObjects.Remove(pickupNetwork);
		}
		if (pickupNetwork.networkBehaviour != null) {
			// Retires the item's own network behaviour: the host kills it, and a client asks the
			// host to.
			NetworkUpdateManager.SetBehaviourDead(pickupNetwork.networkBehaviour);
		}
		// Removal follows how the object was created: pooled objects go back to the pool, scene
		// objects are deactivated, prefab instances are destroyed, and other spawn types are left
		// alone.
		switch (pickupNetwork.spawnType) {
			case ObjectSpawnType.Pool:
				PoolManager.ReturnObject(pickupNetwork.gameObject);
				break;
			case ObjectSpawnType.GameObject:
				pickupNetwork.gameObject.SetActive(false);
				break;
			case ObjectSpawnType.Prefab:
				Destroy(pickupNetwork.gameObject);
				break;
		}
	}

	/// <summary>
	/// Takes a pooled DropBarrel, parents it to the raft's locked pivot when parentedToRaft is set,
	/// and gives it a random rotation. It also sets the item and network index, tracks it, and
	/// pushes it with dropDirection times 100 plus 200 upward. The drop sound plays even when no
	/// barrel was obtained.
	/// </summary>
	public static void DropItem (ItemInstance item, Vector3 position, Vector3 dropDirection, uint dropObjectIndex, bool parentedToRaft) {
		if (item == null) return;
		GameObject spawned = poolManager.GetObject("DropBarrel");
		soundManager.PlayUI_Drop();
		if (spawned != null) {
			PickupItem spawnedPickup = spawned.GetComponent<PickupItem>();
			if (spawnedPickup != null) {
				spawned.transform.SetParent(parentedToRaft ? SingletonGeneric<GameManager>.Singleton.lockedPivot : null);
				spawned.transform.position = position;
				spawned.transform.rotation = Quaternion.Euler(new Vector3(UnityEngine.Random.Range(0f, 360f), UnityEngine.Random.Range(0f, 360f), UnityEngine.Random.Range(0f, 360f)));
				spawnedPickup.itemInstance = item;
				spawnedPickup.isDropped = true;
				spawnedPickup.networkID.ObjectIndex = dropObjectIndex;
				spawnedPickup.gameObject.SetActive(true);
				PickupObjectManager.StartTrackingPickup(spawnedPickup.networkID);

				Rigidbody rb = spawnedPickup.GetComponent<Rigidbody>();
				if (rb != null) {
					// Velocity is zeroed first so a reused pooled barrel loses any motion it still
					// has.
					rb.velocity = Vector3.zero;
					rb.AddForce(dropDirection * 100 + Vector3.up * 200);
				}
			}
		}
	}

	public static PickupItem_Networked GetTrackedItemFromIndex (uint objectIndex) {
		// Linear search over the tracked list; returns null when no tracked item has that index.
		return trackedPickupItems.Find(i => i.ObjectIndex == objectIndex);
	}

	/// <summary>
	/// Rebuilds one barrel from a create message. The barrel is always parented to the locked
	/// pivot, gets its rotation from the stored Euler angles, and is marked requiresHands.
	/// </summary>
	static void SpawnBarrel (ItemInstance itemInstance, Vector3 position, Vector3 rotation, uint itemObjectIndex) {
		GameObject spawned = poolManager.GetObject("DropBarrel");
		PickupItem spawnedPickup = spawned.GetComponent<PickupItem>();
		spawned.transform.SetParent(SingletonGeneric<GameManager>.Singleton.lockedPivot);
		spawned.transform.position = position;
		spawned.transform.eulerAngles = rotation;
		spawnedPickup.itemInstance = itemInstance;
		spawnedPickup.requiresHands = true;
		spawnedPickup.isDropped = true;
		spawnedPickup.networkID.ObjectIndex = itemObjectIndex;
		spawnedPickup.gameObject.SetActive(true);
		PickupObjectManager.StartTrackingPickup(spawnedPickup.networkID);
	}
	//Overrides
	public override RGD Serialize_Save () {
		return new RGD_NetworkBehaviour(RGDType.NetworkBehaviour_PickupObjectManager, this);
	}
	public override void Serialize_Create () {
		// The create message takes a snapshot of the tracked dropped items, and a receiver
		// rebuilds each one with SpawnBarrel.
		AddMessage(new Message_PickupManager_Create(Messages.CreateNetworkPickupManager, this));
	}
	public override bool Deserialize (Message_NetworkBehaviour msg, CSteamID remoteID) {
		switch (msg.type) {
			case Messages.CreateNetworkPickupManager:
				Message_PickupManager_Create createMessage = msg as Message_PickupManager_Create;
				foreach (RGD_PickupItem item in createMessage.pickupItems) {
					SpawnBarrel(item.rgdInstance.GetRealInstance(), item.Position, item.Rotation, item.itemObjectIndex);
				}
				// Returning false keeps the host from relaying the create message.
				return false;
			case Messages.RemoveItem:
				Message_PickupObjectManager_RemoveItem removeMessage = msg as Message_PickupObjectManager_RemoveItem;
				PickupItem_Networked pickup = GetTrackedItemFromIndex(removeMessage.itemObjectIndex);
				if (pickup != null) {
					CSteamID pickupPlayerID = removeMessage.SteamID;
					if (pickupPlayerID.IsValid()) {
						RemovePickupItem(pickup, pickupPlayerID);
					} else {
						RemovePickupItem(pickup);
					}
				}
				// Returns true even when no tracked item matched, so the host still relays the
				// removal.
				return true;
			case Messages.DropItem:
				Message_DropItem dropMessage = msg as Message_DropItem;
				// The host replaces the sender's index with a fresh unique one. The message is
				// changed in place, so the relayed copy carries the host's index as well.
				if (Dravelin_Network.IsHost) {
					dropMessage.dropObjectIndex = SaveAndLoad.GetUniqueObjectIndex();
				}
				PickupObjectManager.DropItem(dropMessage.rgdInstance.GetRealInstance(), dropMessage.DropPosition, dropMessage.DropDirection, dropMessage.dropObjectIndex, dropMessage.parentedToRaft);
				return true;
			default:
				return false;
		}
	}
}
