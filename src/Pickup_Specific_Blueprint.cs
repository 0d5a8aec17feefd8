/*
 * Specific pickup that may grant one random blueprint once enough time has been played.
 */
using Sirenix.OdinInspector;
using UnityEngine;

public class Pickup_Specific_Blueprint : Pickup_Specific
{
    [SerializeField]
    [SuffixLabel("Min", Overlay = false)]
    private float requiredTimePlayed;
    [SerializeField]
    private RandomDropper blueprintDropper;

    public override void PickupSpecific(PlayerInventory inventory)
    {
        base.PickupSpecific(inventory);

        // requiredTimePlayed is in minutes and is multiplied by 60 before the comparison with
        // GameManager.TimePlayed; for example, 30 becomes 1800.
        if (GameManager.TimePlayed < requiredTimePlayed * 60f)
            return;

        var possibleResearchItem = blueprintDropper.GetRandomItem();

        if (possibleResearchItem == null)
            return;

        // make sure player doesn't already have research item
        if (inventory.GetItemCount(possibleResearchItem) == 0)
        {
            // The blueprint is given only if the player holds none and the research table, when
            // present, has not researched it.
            var researchTable = ComponentManager<Inventory_ResearchTable>.Value;

            // skip if it has already been researched
            if (researchTable != null && researchTable.HasBeenResearched(possibleResearchItem))
                return;

            // give player blueprint
            inventory.AddItem(possibleResearchItem.UniqueName, 1);
        }
    }
}
