/*
 * Owns a list of plantation slots and adds itself to PlantManager.allCropplots once placement
 * finishes. It shows a plant or water prompt while the local player aims at it. Requests start in
 * OnMouseOver and go through PlantSeedNetwork or WaterNetwork, so the host acts first and then
 * tells the clients. PlantSeed fills the first free slot and registers the plant's pickup ID with
 * PickupObjectManager; OnDestroy stops tracking those IDs and removes the cropplot from the static
 * list. RGD_Cropplot also calls PlantSeed when restoring a save.
 */
using System.Collections.Generic;
using System.Linq;
using Steamworks;
using UnityEngine;

/// <summary>
/// A block with plantation slots. The local player plants the seed in hand, or waters the plot
/// with fresh water in hand, by aiming at it and pressing Interact; both go through the player's
/// PlantManager so every peer does the same.
/// </summary>
public class Cropplot : Block
{
    /// <summary>
    /// Order matters: a plant's plantationSlotIndex and every per-slot array in RGD_Cropplot refer
    /// to positions in this list.
    /// </summary>
    public List<PlantationSlot> plantationSlots = new List<PlantationSlot>();
    [Tooltip("Seagulls can peck the crops")]
    public bool peckable = true;

    /// <summary>
    /// Stays false until OnFinishedPlacement, so a block that is still being positioned shows no
    /// prompt.
    /// </summary>
    private bool placed;

    /// <summary>
    /// True if any slot is busy; false for an empty slot list.
    /// </summary>
    public bool ContainsCrops { get { return plantationSlots.Any(s => s.busy); } }

    public override void OnFinishedPlacement()
    {
        base.OnFinishedPlacement();
        placed = true;
        // The check keeps the static list free of duplicates if placement finishes more than once.
        if (!PlantManager.allCropplots.Contains(this))
            PlantManager.allCropplots.Add(this);
    }

    private void OnDestroy()
    {
        PlantManager.allCropplots.Remove(this);
        // Each planted slot's pickup ID is untracked, so PickupObjectManager keeps no IDs of
        // plants destroyed along with the cropplot.
        foreach (PlantationSlot slot in plantationSlots)
        {
            if (slot.plant != null)
                PickupObjectManager.StopTrackingPickup(slot.plant.pickupComponent.networkID);
        }
    }

    /// <summary>
    /// Plants into the first slot that is not busy, in list order. The plant is parented to the
    /// slot, gets the given pickup object index and is tracked. Returns null when every slot is
    /// busy. Example: slots [busy, free, free] put the plant in slot 1.
    /// </summary>
    public Plant PlantSeed(Plant plantPrefab, uint plantObjectIndex)
    {
        for (int i = 0; i < plantationSlots.Count; i++)
        {
            PlantationSlot slot = plantationSlots[i];
            if (slot.busy)
                continue;

            Plant plant = Instantiate(plantPrefab, slot.transform.position, slot.transform.rotation, slot.transform);
            plant.cropplot = this;
            plant.plantationSlotIndex = i;
            plant.pickupComponent.networkID.ObjectIndex = plantObjectIndex;
            PickupObjectManager.StartTrackingPickup(plant.pickupComponent.networkID);
            slot.busy = true;
            slot.plant = plant;
            return plant;
        }
        return null;
    }

    public bool SlotsNeedWater()
    {
        // True when at least one slot lacks water; false for an empty list.
        return plantationSlots.Any(s => !s.hasWater);
    }

    public void AddWater()
    {
        // Only dry slots are watered; slots that already have water are left alone.
        foreach (PlantationSlot slot in plantationSlots)
        {
            if (!slot.hasWater)
                slot.AddWater();
        }
    }

    /// <summary>
    /// Returns false for an empty slot. An index outside the list throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    public bool SetPlantComplete(int slotIndex)
    {
        Plant plant = plantationSlots[slotIndex].plant;
        if (plant == null)
            return false;

        plant.Complete();
        return true;
    }

    public override RGD Serialize_Save()
    {
        return new RGD_Cropplot(RGDType.Block_Cropplot, this);
    }

    private void OnMouseOver()
    {
        DisplayTextManager displayTextManager = ComponentManager<DisplayTextManager>.Value;
        Network_Player player = ComponentManager<Network_Player>.Value;
        // No prompt until the block is placed, a local player exists, no menu is open, no item
        // action is running and the player is within use distance.
        if (!placed || player == null || CanvasHelper.ActiveMenu != MenuType.None || PlayerItemManager.IsBusy
            || !Helper.LocalPlayerIsWithinDistance(transform.position, Player.UseDistance))
            return;

        ItemInstance itemInHand = player.Inventory.GetSelectedHotbarItem();
        if (itemInHand == null || !itemInHand.Valid)
            return;

        // When the held item maps to a plant prefab and a slot is free, planting is offered. A
        // seed with no free slot falls through to the water check below.
        Plant plantPrefab = player.PlantManager.GetPlantByIndex(itemInHand.UniqueIndex);
        if (plantPrefab != null && plantationSlots.Any(s => !s.busy))
        {
            displayTextManager.ShowText(Helper.GetTerm("Game/Plant"), MyInput.Keybinds["Interact"].MainKey);
            if (MyInput.GetButtonDown("Interact"))
            {
                displayTextManager.HideDisplayTexts();
                PlantSeedNetwork(player, plantPrefab);
            }
        }
        else if (itemInHand.baseItem.GetType() == ItemType.Drinkable && itemInHand.settings_consumeable.FoodType == FoodType.Water && SlotsNeedWater())
        {
            // Watering needs a drinkable item whose food type is Water, so SaltWater is refused,
            // and at least one dry slot.
            displayTextManager.ShowText(Helper.GetTerm("Game/Water"), MyInput.Keybinds["Interact"].MainKey);
            if (MyInput.GetButtonDown("Interact"))
            {
                displayTextManager.HideDisplayTexts();
                // One use of the held item is spent locally before the request is sent, on the
                // host and on clients alike.
                player.Inventory.GetSelectedHotbarSlot().IncrementUses(-1);
                WaterNetwork(player);
            }
        }
    }

    private void OnMouseExit()
    {
        DisplayTextManager displayTextManager = ComponentManager<DisplayTextManager>.Value;
        if (displayTextManager != null)
            displayTextManager.HideDisplayTexts();
    }

    /// <summary>
    /// The host gives the plant its object index, plants and tells the clients; a client asks the
    /// host and plants when the host's message comes back.
    /// </summary>
    private void PlantSeedNetwork(Network_Player player, Plant plantPrefab)
    {
        Message_PlantSeed msg = new Message_PlantSeed(Messages.PlantManager_PlantSeed, player.PlantManager, this, plantPrefab);
        if (Dravelin_Network.IsHost)
        {
            // Only the host hands out the plant's object index, so every peer gives the plant's
            // pickup the same ID.
            msg.plantObjectIndex = SaveAndLoad.GetUniqueObjectIndex();
            // Clients are told only if planting succeeded on the host.
            if (player.PlantManager.PlantSeed(this, plantPrefab, msg.plantObjectIndex))
                player.Network.RPC(msg, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
        }
        else
        {
            // A client plants nothing itself and leaves plantObjectIndex unset; it waits for the
            // host's reply.
            player.SendP2P(msg, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
        }
    }

    private void WaterNetwork(Network_Player player)
    {
        Message_WaterCrop msg = new Message_WaterCrop(Messages.PlantManager_WaterPlant, player.PlantManager, this);
        if (Dravelin_Network.IsHost)
        {
            // Unlike planting, the host broadcasts the watering whatever the result.
            player.PlantManager.WaterCropplot(this);
            player.Network.RPC(msg, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
        }
        else
        {
            player.SendP2P(msg, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
        }
    }
}
