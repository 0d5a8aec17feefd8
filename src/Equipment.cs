/*
 * Base for wearable items: Equip records the slot and marks the item equipped, UnEquip clears
 * both, and UpdateEquipment is a per-frame hook for subclasses.
 */
using Sirenix.OdinInspector;
using UnityEngine;

public class Equipment : MonoBehaviour
{
    [TitleAttribute("Equipment settings")]
    public Item_Base equipableItem;
    [Tooltip("Send equip/unequip messages")]
    public bool sendNetworkInfo;

    protected Slot_Equip equippedSlot;
    private bool equipped;
    public bool Equipped
    {
        get { return equipped; }
    }

    public virtual void UpdateEquipment()
    {

    }

    /// <summary>
    /// The slot is null when the item is equipped from a network message.
    /// </summary>
    public virtual void Equip(Slot_Equip equippedSlot)
    {
        this.equippedSlot = equippedSlot;
        this.equipped = true;
    }

    public virtual void UnEquip()
    {
        equippedSlot = null;
        equipped = false;
    }
}
