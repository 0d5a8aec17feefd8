/*
 * Records which equipment slot an item goes into; Clone gives each item instance its own copy.
 */
using UnityEngine;

[System.Serializable]
public class ItemInstance_Equipment
{
    [SerializeField] private EquipSlotType slotType;

    public ItemInstance_Equipment(EquipSlotType slotType)
    {
        this.slotType = slotType;
    }

    public ItemInstance_Equipment Clone()
    {
        return (ItemInstance_Equipment)this.MemberwiseClone();
    }

    public EquipSlotType GetEquipSlotType()
    {
        return slotType;
    }
}
