/*
 * Saves a small storage block's object index, open state and inventory slots on top of the block
 * record, and gives the slots back to an inventory on load. The SerializationInfo constructor
 * reads the three names that GetObjectData writes, and SetDefaults leaves index 0, closed and null
 * slots.
 */
using System;
using System.Runtime.Serialization;

/// <summary>
/// Save record for a storage block: the slots of its inventory and whether it was open.
/// </summary>
[Serializable]
public class RGD_Storage : RGD_Block
{
	public uint storageObjectIndex;
	public bool isOpen;
	public RGD_Slot[] slots;

	public RGD_Storage(RGDType type, Storage_Small storage, uint objectIndex, Inventory inventory, bool isOpen) : base(type, storage)
	{
		storageObjectIndex = objectIndex;
		this.isOpen = isOpen;
		slots = inventory.GetRGDSlots();
	}

	public RGD_Storage(SerializationInfo info, StreamingContext sc) : base(info, sc)
	{
		foreach (SerializationEntry entry in info)
		{
			switch (entry.Name)
			{
				case "StorageObjectIndex":
					storageObjectIndex = (uint)entry.Value;
					break;
				case "IsOpen":
					isOpen = (bool)entry.Value;
					break;
				case "Slots":
					slots = (RGD_Slot[])entry.Value;
					break;
			}
		}
	}

	public void RestoreInventory(Inventory inventory)
	{
		// A null inventory or a record without slots leaves the inventory as it is.
		if (inventory != null && slots != null)
			inventory.SetSlotsFromRGD(slots);
	}

	public override void GetObjectData(SerializationInfo info, StreamingContext sc)
	{
		base.GetObjectData(info, sc);

		info.AddValue("StorageObjectIndex", storageObjectIndex);
		info.AddValue("IsOpen", isOpen);
		info.AddValue("Slots", slots);
	}

	[OnDeserializing]
	protected override void SetDefaults(StreamingContext sc)
	{
		base.SetDefaults(sc);

		storageObjectIndex = 0;
		isOpen = false;
		slots = null;
	}
}
