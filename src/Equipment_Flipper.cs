/*
 * Flippers that multiply the player's swim speed while equipped and spend one slot use per second
 * of moving in water.
 */
using Sirenix.OdinInspector;
using UnityEngine;

public class Equipment_Flipper : Equipment
{
    [SerializeField]
    [TitleAttribute("Flipper settings, 1 durability lost per second")]
    private PersonController controller;

    private float timer;
    [SerializeField]
    private float swimSpeedMultiplier = 1.4f;

    public override void UpdateEquipment()
    {
        base.UpdateEquipment();

        if (controller.controllerType == ControllerType.Water && controller.moving)
        {
            timer += Time.deltaTime;
            if (timer >= 1f)
            {
                timer = 0;
                equippedSlot.IncrementUses(-1);
            }
        }
    }

    public override void Equip(Slot_Equip equippedSlot)
    {
        base.Equip(equippedSlot);
        // With the default 1.4, a swim speed of 5 becomes 7, and UnEquip divides it back to 5.
        controller.swimSpeed *= swimSpeedMultiplier;
    }

    public override void UnEquip()
    {
        base.UnEquip();
        controller.swimSpeed /= swimSpeedMultiplier;
    }
}
