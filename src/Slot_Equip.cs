/*
 * Inventory slot that links what it holds to the player's equipment. Each SetItem first keeps a
 * clone of the previous valid item, lets the base slot store the new one, and then unequips the
 * old item, equips the new one, or does both when one replaces the other. All equip slots register
 * in a static list on Awake, which is cleared on LeaveGame. GetEquipSlotWithTag searches that list
 * to find which slot currently holds equipment of a given slot type.
 */
using System.Collections.Generic;
using UnityEngine;

public class Slot_Equip : Slot, SceneEventInterface
{
	private PlayerEquipment playerEquipment;
	/// <summary>
	/// Static registry kept across all slots; cleared on LeaveGame so slots from a previous session
	/// are not searched.
	/// </summary>
	private static List<Slot_Equip> allEquipSlots = new List<Slot_Equip>();

	protected override void Awake()
    {
        base.Awake();

        // Registration happens in Awake, so the slot can be found even before its Start runs.
        allEquipSlots.Add(this);
    }

	protected override void Start()
	{
		base.Start();

		if (playerEquipment == null)
			playerEquipment = ComponentManager<PlayerEquipment>.Value;
	}

	void SceneEventInterface.OnSceneEvent(SceneEvent sceneEvent)
	{
		if(sceneEvent == SceneEvent.LeaveGame)
		{
            allEquipSlots.Clear();
		}
	}

	//set slot to the playerequipment script when set
	public override void SetItem(ItemInstance newInstance)
	{
		if (playerEquipment == null)
			playerEquipment = ComponentManager<PlayerEquipment>.Value;

		// A clone is taken before base.SetItem replaces the instance, so UnEquip gets the old
		// item's state.
		ItemInstance previosItem = ValidInstance(itemInstance) ? itemInstance.Clone() : null;

		base.SetItem(newInstance);

		if(playerEquipment == null)
		{
             Debug.LogError("Can't equip item because playerEquipment script could not be found");
			 return;
		}

		// The three branches cover removal, a fresh equip and a replacement. When both old and new
		// are null, the equipment is not touched.
		if (itemInstance == null && previosItem != null)
		{
			playerEquipment.UnEquip(previosItem);
		}
		else if (itemInstance != null && previosItem == null)
		{
			playerEquipment.Equip(itemInstance, this);
		}
		else if (previosItem != null && itemInstance != null)
		{
			playerEquipment.UnEquip(previosItem);
			playerEquipment.Equip(itemInstance, this);
		}
	}

	/// <summary>
	/// This overload repeats the same clone, store and equip steps for a base item with an amount.
	/// </summary>
	public override void SetItem(Item_Base newItem, int amount)
	{	
		if(playerEquipment == null)
			playerEquipment = ComponentManager<PlayerEquipment>.Value;

		ItemInstance previosItem = ValidInstance(itemInstance) ? itemInstance.Clone() : null;

		base.SetItem(newItem, amount);

		if(playerEquipment == null)
		{
             Debug.LogError("Can't equip item because playerEquipment script could not be found");
			 return;
		}

		if (itemInstance == null && previosItem != null)
		{
			playerEquipment.UnEquip(previosItem);
		}
		else if (itemInstance != null && previosItem == null)
		{
			playerEquipment.Equip(itemInstance, this);
		}
		else if (previosItem != null && itemInstance != null)
		{
			playerEquipment.UnEquip(previosItem);
			playerEquipment.Equip(itemInstance, this);
		}
	}

    //Helper method for finding the equip slot holding an item of the given slot type
    public static Slot_Equip GetEquipSlotWithTag(EquipSlotType tag)
    {
        if (tag == EquipSlotType.None)
            return null;

        for (int i = 0; i < allEquipSlots.Count; i++)
        {
            var slot = allEquipSlots[i];

            // A destroyed slot compares equal to null under Unity's equality, so stale entries are
            // skipped rather than used.
            if (slot == null)
                continue;

            if (slot.IsEmpty)
                continue;

            if (slot.itemInstance.Type != ItemType.Equipable)
                continue;

            var equipSlotType = slot.itemInstance.settings_equipment.GetEquipSlotType();

            // The first matching slot in registration order is returned. A tag of None, or no
            // match, returns null.
            if(equipSlotType == tag)
            {
                return slot;
            }
        }

        return null;
    }
}
