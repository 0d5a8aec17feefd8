/*
 * Message payloads for the pickup manager. The create message holds a snapshot of dropped pickups.
 * The drop message carries the position, direction, item data and raft parenting. The remove
 * message names the item by object index and can also name the player who picked it up.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Message_PickupManager_Create : Message_NetworkBehaviour {
	public List<RGD_PickupItem> pickupItems = new List<RGD_PickupItem>();

	public Message_PickupManager_Create (Messages type, PickupObjectManager pickupObjectManager) : base(type, pickupObjectManager)
	{
		// Skips null entries, items without a PickupItem, and items not flagged isDropped, so only
		// dropped barrels go into the snapshot.
		foreach (var item in PickupObjectManager.trackedPickupItems) {
			if (item == null)
				continue;
			if (item.PickupItem == null)
				continue;
			if (!item.PickupItem.isDropped)
				continue;

			pickupItems.Add(new RGD_PickupItem(item.PickupItem));
		}
	}
}

[Serializable]
public class Message_DropItem : Message_NetworkBehaviour {
	public uint dropObjectIndex;
	/// <summary>
	/// Position and direction are kept as separate floats and rebuilt as Vector3 values by the
	/// DropPosition and DropDirection properties.
	/// </summary>
	float xPos, yPos, zPos;
	float xDir, yDir, zDir;
	public RGD_ItemInstance rgdInstance;
	public bool parentedToRaft;

	public Message_DropItem (Messages type, MonoBehaviour_Network behaviour, ItemInstance droppedItem, Vector3 dropPosition, Vector3 dropDirection, uint dropObjectIndex, bool parentedToRaft) : base(type, behaviour)
	{
		rgdInstance = new RGD_ItemInstance(droppedItem);
		this.DropPosition = dropPosition;
		this.DropDirection = dropDirection;
		this.parentedToRaft = parentedToRaft;
		this.dropObjectIndex = dropObjectIndex;
	}

	public Vector3 DropPosition {
		get {
			return new Vector3(xPos, yPos, zPos);
		}
		set {
			xPos = value.x;
			yPos = value.y;
			zPos = value.z;
		}
	}

	public Vector3 DropDirection {
		get {
			return new Vector3(xDir, yDir, zDir);
		}
		set {
			xDir = value.x;
			yDir = value.y;
			zDir = value.z;
		}
	}
}

[Serializable]
public class Message_PickupObjectManager_RemoveItem : Message_NetworkBehaviour_SteamID {
	public uint itemObjectIndex;

	/// <summary>
	/// Used by the RemovePickupItemNetwork overload that takes no player ID.
	/// </summary>
	public Message_PickupObjectManager_RemoveItem (Messages type, MonoBehaviour_Network behaviour, uint itemObjectIndex) : base(type, behaviour, 0UL) {
		this.itemObjectIndex = itemObjectIndex;
	}
	public Message_PickupObjectManager_RemoveItem (Messages type, MonoBehaviour_Network behaviour, Steamworks.CSteamID pickupPlayerID, uint itemObjectIndex) : base(type, behaviour, pickupPlayerID) {
		this.itemObjectIndex = itemObjectIndex;
	}
}
