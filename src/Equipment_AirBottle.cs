/*
 * Air bottle that scales the player's oxygen loss rate while equipped and spends one slot use per
 * second of full submersion.
 */
using Sirenix.OdinInspector;
using UnityEngine;
using UltimateWater;

public class Equipment_AirBottle : Equipment
{
    [SerializeField]
    [TitleAttribute("AirBottle settings, 1 durability lost per second")]
    private PersonController controller;
    [SerializeField]
    private PlayerStats playerStats;

    private float timer;
    [SerializeField]
    private float oxygenLostMultiplier = 0.6f;

    public override void UpdateEquipment()
    {
        base.UpdateEquipment();

        if (controller.SubmersionState == SubmersionState.Full)
        {
            timer += Time.deltaTime;
            if (timer >= 1f)
            {
                // Resetting to zero instead of subtracting one drops the leftover part of each
                // second.
                timer = 0;
                equippedSlot.IncrementUses(-1);
            }
        }
    }

    public override void Equip(Slot_Equip equippedSlot)
    {
        base.Equip(equippedSlot);
        float currOxygenLost = playerStats.stat_oxygen.GetOxygenLostPerSecond();
        // With the default 0.6, a loss of 1 per second becomes 0.6, and UnEquip divides it back to
        // 1. Equip and UnEquip must alternate for the rate to return to where it started.
        playerStats.stat_oxygen.SetOxygenLostPerSecond(currOxygenLost * oxygenLostMultiplier);
    }

    public override void UnEquip()
    {
        base.UnEquip();
        float currOxygenLost = playerStats.stat_oxygen.GetOxygenLostPerSecond();
        playerStats.stat_oxygen.SetOxygenLostPerSecond(currOxygenLost / oxygenLostMultiplier);
    }
}
