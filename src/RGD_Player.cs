/*
 * Captures one player's position, inventory, equipment and stats from a live Network_Player into a
 * record the binary formatter can save, and later applies that record to a player. The first
 * constructor reads the live player. The SerializationInfo constructor rebuilds the record from
 * the named entries that GetObjectData writes, so the two lists of names must stay the same.
 * SetDefaults leaves null slot arrays and -1 stats, which RestorePlayer treats as missing and
 * skips, so the player keeps the current values.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;

/// <summary>
/// One player's state in a world: where they stood, their inventory and equipment, and their
/// health, hunger and thirst.
/// </summary>
[Serializable]
public class RGD_Player : SerializableBehaviour
{
	/// <summary>
	/// Local to the raft pivot when the player stood on the raft, otherwise in world space.
	/// </summary>
	public SerializableVector3 position;
	public bool onRaft;
	public RGD_Slot[] inventorySlots;
	public RGD_Slot[] equipSlots;
	public float health;
	public float hunger;
	public float targetHunger;
	public float thirst;
	public float targetThirst;

	public RGD_Player(Network_Player player)
	{
		// Any parent at all counts as being on the raft, and the position is then kept relative to
		// that parent.
		onRaft = player.transform.parent != null;
		position = new SerializableVector3(onRaft ? player.transform.localPosition : player.transform.position);

		inventorySlots = player.Inventory.GetRGDSlots();
		equipSlots = player.Inventory.GetRGDSlotsEquip();

		PlayerStats stats = player.Stats;
		health = stats.stat_health.Value;
		hunger = stats.stat_hunger.Value;
		targetHunger = stats.stat_hunger.stat_targetHunger.Value;
		thirst = stats.stat_thirst.Value;
		targetThirst = stats.stat_thirst.stat_targetThirst.Value;
	}

	public RGD_Player(SerializationInfo info, StreamingContext sc) : base(info, sc)
	{
		// Entries are matched by name, so their order does not matter and names not listed are
		// ignored. An entry whose value is not of the cast type throws InvalidCastException.
		foreach (SerializationEntry entry in info)
		{
			switch (entry.Name)
			{
				case "Position":
					position = (SerializableVector3)entry.Value;
					break;
				case "OnRaft":
					onRaft = (bool)entry.Value;
					break;
				case "InventorySlots":
					inventorySlots = (RGD_Slot[])entry.Value;
					break;
				case "EquipSlots":
					equipSlots = (RGD_Slot[])entry.Value;
					break;
				case "Health":
					health = (float)entry.Value;
					break;
				case "Hunger":
					hunger = (float)entry.Value;
					break;
				case "TargetHunger":
					targetHunger = (float)entry.Value;
					break;
				case "Thirst":
					thirst = (float)entry.Value;
					break;
				case "TargetThirst":
					targetThirst = (float)entry.Value;
					break;
			}
		}
	}

	public void RestorePlayer(Network_Player player)
	{
		if (onRaft)
		{
			// The saved position is local, so the player must be under the locked pivot before
			// localPosition is set. Setting it first would place the player relative to the old
			// parent.
			player.transform.SetParent(SingletonGeneric<GameManager>.Singleton.lockedPivot);
			player.transform.localPosition = position.Value;
		}
		else
			player.transform.position = position.Value;

		if (inventorySlots != null)
			player.Inventory.SetSlotsFromRGD(inventorySlots);
		// No saved equipment leaves the equip slots as they are.
		player.Inventory.SetEquipSlotsFromRGD(equipSlots);

		// -1 marks a value the save lacks; the player keeps the current one.
		PlayerStats stats = player.Stats;
		// Any negative value leaves the stat as it is, not only -1, while zero is applied; for
		// example, saved health 0 sets health to 0.
		if (health >= 0)
			stats.stat_health.Value = health;
		if (hunger >= 0)
			stats.stat_hunger.Value = hunger;
		if (targetHunger >= 0)
			stats.stat_hunger.stat_targetHunger.Value = targetHunger;
		if (thirst >= 0)
			stats.stat_thirst.Value = thirst;
		if (targetThirst >= 0)
			stats.stat_thirst.stat_targetThirst.Value = targetThirst;
	}

	public override void GetObjectData(SerializationInfo info, StreamingContext sc)
	{
		base.GetObjectData(info, sc);

		info.AddValue("Position", position);
		info.AddValue("OnRaft", onRaft);
		info.AddValue("InventorySlots", inventorySlots);
		info.AddValue("EquipSlots", equipSlots);
		info.AddValue("Health", health);
		info.AddValue("Hunger", hunger);
		info.AddValue("TargetHunger", targetHunger);
		info.AddValue("Thirst", thirst);
		info.AddValue("TargetThirst", targetThirst);
	}

	[OnDeserializing]
	protected override void SetDefaults(StreamingContext sc)
	{
		base.SetDefaults(sc);

		position = new SerializableVector3();
		onRaft = false;
		inventorySlots = null;
		equipSlots = null;
		health = -1;
		hunger = -1;
		targetHunger = -1;
		thirst = -1;
		targetThirst = -1;
	}
}
