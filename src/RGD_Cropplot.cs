/*
 * Stores each plantation slot in parallel arrays indexed like cropplot.plantationSlots, plus the
 * cropplot's object index. RestoreCropplot replays the plants through Cropplot.PlantSeed with
 * their saved pickup indexes. It then either marks each plant complete or sets its grow timer. If
 * any array is null, the restore does nothing.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

/// <summary>
/// Save and network record for a cropplot block: per plantation slot, whether it is watered and the
/// plant growing there (seed item, pickup index, grow time, fully grown).
/// </summary>
[Serializable]
public class RGD_Cropplot : RGD_Block
{
	public uint cropplotObjectIndex;
	public bool[] slotWatered;
	/// <summary>
	/// Per slot: the UniqueIndex of the plant's seed item, -1 for an empty slot.
	/// </summary>
	public int[] plantItemIndexes;
	/// <summary>
	/// The pickup object index of each plant; empty slots keep the array default 0.
	/// </summary>
	public uint[] plantObjectIndexes;
	/// <summary>
	/// Grow time per slot; 0 for empty slots and not used for plants saved as fully grown.
	/// </summary>
	public float[] plantGrowTimers;
	/// <summary>
	/// True when the plant was fully grown at save time; false for empty slots.
	/// </summary>
	public bool[] plantsComplete;

	public RGD_Cropplot(RGDType type, Cropplot cropplot) : base(type, cropplot)
	{
		cropplotObjectIndex = cropplot.ObjectIndex;

		int count = cropplot.plantationSlots.Count;
		slotWatered = new bool[count];
		plantItemIndexes = new int[count];
		plantObjectIndexes = new uint[count];
		plantGrowTimers = new float[count];
		plantsComplete = new bool[count];

		for (int i = 0; i < count; i++)
		{
			PlantationSlot slot = cropplot.plantationSlots[i];
			// A plant on a slot not marked busy is recorded as empty.
			Plant plant = slot.busy ? slot.plant : null;

			slotWatered[i] = slot.hasWater;
			plantItemIndexes[i] = plant != null ? plant.item.UniqueIndex : -1;
			if (plant != null)
			{
				plantObjectIndexes[i] = plant.pickupComponent.networkID.ObjectIndex;
				plantGrowTimers[i] = plant.GrowTimer;
				plantsComplete[i] = plant.FullyGrown();
			}
		}
	}

	public RGD_Cropplot(SerializationInfo info, StreamingContext sc) : base(info, sc)
	{
		foreach (SerializationEntry entry in info)
		{
			switch (entry.Name)
			{
				case "CropplotObjectIndex":
					cropplotObjectIndex = (uint)entry.Value;
					break;
				case "SlotWatered":
					slotWatered = (bool[])entry.Value;
					break;
				case "PlantItemIndexes":
					plantItemIndexes = (int[])entry.Value;
					break;
				case "PlantObjectIndexes":
					plantObjectIndexes = (uint[])entry.Value;
					break;
				case "PlantGrowTimers":
					plantGrowTimers = (float[])entry.Value;
					break;
				case "PlantsComplete":
					plantsComplete = (bool[])entry.Value;
					break;
			}
		}
	}

	public void RestoreCropplot(Cropplot cropplot, PlantManager plantManager)
	{
		if (cropplot == null || plantManager == null || slotWatered == null || plantItemIndexes == null || plantObjectIndexes == null || plantGrowTimers == null || plantsComplete == null)
			return;

		// The shortest of the slot list and the five arrays bounds both loops, so only the shared
		// prefix is restored. Example: 4 slots and arrays of length 3 restore slots 0 to 2 and
		// leave slot 3 alone.
		int count = Math.Min(cropplot.plantationSlots.Count, Math.Min(slotWatered.Length, Math.Min(plantItemIndexes.Length, Math.Min(plantObjectIndexes.Length, Math.Min(plantGrowTimers.Length, plantsComplete.Length)))));

		// PlantSeed takes the first free slot, so the slots saved empty are held busy while the
		// plants go back, each landing in its own slot.
		List<PlantationSlot> held = new List<PlantationSlot>();
		for (int i = 0; i < count; i++)
		{
			PlantationSlot slot = cropplot.plantationSlots[i];
			// Slots that were empty, or whose seed item no longer maps to a plant prefab, are
			// held. Slots that are busy already are neither held nor refilled.
			if (!slot.busy && (plantItemIndexes[i] < 0 || plantManager.GetPlantByIndex(plantItemIndexes[i]) == null))
			{
				slot.busy = true;
				held.Add(slot);
			}
		}

		for (int i = 0; i < count; i++)
		{
			PlantationSlot slot = cropplot.plantationSlots[i];

			// Water is restored before the busy check, so held and occupied slots get their saved
			// water too.
			if (slotWatered[i] && !slot.hasWater)
				slot.AddWater(false);

			if (slot.busy)
				continue;

			// Every free slot before i is already filled or held, so the plant lands in slot i.
			// Example: saved [empty, seedA, empty, seedB] holds slots 0 and 2, so seedA goes to
			// slot 1 and seedB to slot 3.
			Plant plant = cropplot.PlantSeed(plantManager.GetPlantByIndex(plantItemIndexes[i]), plantObjectIndexes[i]);
			if (plant == null)
				continue;

			// Passing i is valid because the plant was placed in slot i.
			if (plantsComplete[i])
				cropplot.SetPlantComplete(i);
			else
				plant.SetGrowTimer(plantGrowTimers[i]);
		}

		// Held slots are released so they accept new seeds again.
		foreach (PlantationSlot slot in held)
			slot.busy = false;
	}

	public override void GetObjectData(SerializationInfo info, StreamingContext sc)
	{
		base.GetObjectData(info, sc);

		info.AddValue("CropplotObjectIndex", cropplotObjectIndex);
		info.AddValue("SlotWatered", slotWatered);
		info.AddValue("PlantItemIndexes", plantItemIndexes);
		info.AddValue("PlantObjectIndexes", plantObjectIndexes);
		info.AddValue("PlantGrowTimers", plantGrowTimers);
		info.AddValue("PlantsComplete", plantsComplete);
	}

	[OnDeserializing]
	protected override void SetDefaults(StreamingContext sc)
	{
		base.SetDefaults(sc);

		cropplotObjectIndex = 0;
		slotWatered = null;
		plantItemIndexes = null;
		plantObjectIndexes = null;
		plantGrowTimers = null;
		plantsComplete = null;
	}
}
