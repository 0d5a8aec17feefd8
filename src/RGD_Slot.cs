using System;
using System.Runtime.Serialization;

/// <summary>
/// Save and network record for one inventory slot: its index and the stack it held, if any.
/// </summary>
[Serializable]
public class RGD_Slot : SerializableBehaviour
{
	public int slotIndex;
	public RGD_ItemInstance rgdInstance;

	public RGD_Slot(Slot slot) : this(slot, 0)
	{
	}

	public RGD_Slot(Slot slot, int slotIndex)
	{
		this.slotIndex = slotIndex;
		rgdInstance = slot.IsEmpty ? null : new RGD_ItemInstance(slot.itemInstance);
	}

	public RGD_Slot(SerializationInfo info, StreamingContext sc) : base(info, sc)
	{
		foreach (SerializationEntry entry in info)
		{
			switch (entry.Name)
			{
				case "SlotIndex":
					slotIndex = (int)entry.Value;
					break;
				case "Item":
					rgdInstance = (RGD_ItemInstance)entry.Value;
					break;
			}
		}
	}

	/// <summary>
	/// Puts the saved stack in the slot, or empties it when the record holds none.
	/// </summary>
	public void RestoreSlot(Slot slot)
	{
		slot.SetItem(rgdInstance == null ? null : rgdInstance.GetRealInstance());
	}

	public override void GetObjectData(SerializationInfo info, StreamingContext sc)
	{
		base.GetObjectData(info, sc);

		info.AddValue("SlotIndex", slotIndex);
		info.AddValue("Item", rgdInstance);
	}

	[OnDeserializing]
	protected override void SetDefaults(StreamingContext sc)
	{
		base.SetDefaults(sc);

		slotIndex = 0;
		rgdInstance = null;
	}
}
