using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

/// <summary>
/// Save record for a cooking stand: its fuel and, per cooking slot, the item cooking there, the
/// slot that owns it and the owner's timer.
/// </summary>
[Serializable]
public class RGD_CookingStand : RGD_Block
{
	public uint cookingStandObjectIndex;
	public int fuelCount;
	public float fuelTimer;
	/// <summary>
	/// Per slot: the UniqueIndex of the item on an owning slot, -1 for any other slot.
	/// </summary>
	public int[] slotItems;
	/// <summary>
	/// Per slot: the index of the slot owning its item (itself for an owner), -1 when empty.
	/// </summary>
	public int[] slotOwners;
	public float[] slotTimers;

	public RGD_CookingStand(RGDType type, CookingStand stand) : base(type, stand)
	{
		cookingStandObjectIndex = stand.ObjectIndex;
		fuelCount = stand.fuel.GetFuelCount();
		fuelTimer = stand.fuel.GetTimer();

		CookingSlot[] slots = stand.cookingSlots;
		slotItems = new int[slots.Length];
		slotOwners = new int[slots.Length];
		slotTimers = new float[slots.Length];

		for (int i = 0; i < slots.Length; i++)
		{
			CookingSlot slot = slots[i];
			CookingSlot owner = slot.FakeSlot ? slot.connectedSlot : slot;

			slotItems[i] = slot.FakeSlot || slot.CurrentItem == null ? -1 : slot.CurrentItem.UniqueIndex;
			slotOwners[i] = slot.IsBusy ? stand.GetIndexOfCookingSlot(owner) : -1;
			slotTimers[i] = slot.CookTimer;
		}
	}

	public RGD_CookingStand(SerializationInfo info, StreamingContext sc) : base(info, sc)
	{
		foreach (SerializationEntry entry in info)
		{
			switch (entry.Name)
			{
				case "CookingStandObjectIndex":
					cookingStandObjectIndex = (uint)entry.Value;
					break;
				case "FuelCount":
					fuelCount = (int)entry.Value;
					break;
				case "FuelTimer":
					fuelTimer = (float)entry.Value;
					break;
				case "SlotItems":
					slotItems = (int[])entry.Value;
					break;
				case "SlotOwners":
					slotOwners = (int[])entry.Value;
					break;
				case "SlotTimers":
					slotTimers = (float[])entry.Value;
					break;
			}
		}
	}

	public void RestoreStand(CookingStand stand)
	{
		if (stand == null)
			return;

		// A stand with unlimited fuel (negative max) keeps it; fuelCount would only be int.MaxValue.
		if (fuelCount >= 0 && stand.fuel.MaxFuel >= 0)
		{
			stand.fuel.SetFuelCount(fuelCount);
			stand.fuel.ForceSetTimer(fuelTimer);
		}

		if (slotItems == null || slotOwners == null || slotTimers == null)
			return;

		CookingSlot[] slots = stand.cookingSlots;
		int count = Math.Min(slots.Length, Math.Min(slotItems.Length, Math.Min(slotOwners.Length, slotTimers.Length)));

		for (int i = 0; i < count; i++)
		{
			Item_Base item = slotItems[i] < 0 ? null : ItemManager.GetItemByIndex(slotItems[i]);

			if (item == null || slotOwners[i] != i || slots[i].IsBusy)
				continue;

			// The owner comes first, then the slots it holds, as StartCooking expects.
			List<CookingSlot> group = new List<CookingSlot>() { slots[i] };
			for (int j = 0; j < count; j++)
			{
				if (j != i && slotOwners[j] == i)
					group.Add(slots[j]);
			}

			slots[i].StartCooking(item, group.ToArray());
			// Completes the item at once when the saved time already reached its cooking time.
			slots[i].ForceSetTimer(slotTimers[i]);
		}
	}

	public override void GetObjectData(SerializationInfo info, StreamingContext sc)
	{
		base.GetObjectData(info, sc);

		info.AddValue("CookingStandObjectIndex", cookingStandObjectIndex);
		info.AddValue("FuelCount", fuelCount);
		info.AddValue("FuelTimer", fuelTimer);
		info.AddValue("SlotItems", slotItems);
		info.AddValue("SlotOwners", slotOwners);
		info.AddValue("SlotTimers", slotTimers);
	}

	[OnDeserializing]
	protected override void SetDefaults(StreamingContext sc)
	{
		base.SetDefaults(sc);

		cookingStandObjectIndex = 0;
		fuelCount = -1;
		fuelTimer = 0;
		slotItems = null;
		slotOwners = null;
		slotTimers = null;
	}
}
