/*
 * Water purifier version of the cooking stand: salt water cooks into fresh water, and collecting
 * means filling a drinkable the player is holding. Each frame, Update mirrors slot states on two
 * fluid meshes. When Interact is pressed at a suitable drink, CheckForCollecting has the host run
 * CollectItem through the manager and RPC the others, while a client only sends the request to the
 * host. CollectItem then converts or tops up the local player's drink and resets the slot, or only
 * resets the slot for a remote player.
 */
using Steamworks;
using UnityEngine;

public class CookingStand_Purifier : CookingStand
{
    /// <summary>
    /// Fluid visuals: saltWater tracks slots still cooking and freshWater tracks finished ones;
    /// either may be left unassigned.
    /// </summary>
    [SerializeField] private FluidComponent freshWater;
    [SerializeField] private FluidComponent saltWater;

    protected override void Update()
    {
        base.Update();

        // 如果 saltWater 指向此 FluidComponent
        if (saltWater != null)
        {
            // Example: with three slots where two are cooking and one is done, saltWater steps to
            // 2 and freshWater to 1; a zero count hides that fluid instead.
            int slotCount = GetActiveSlotCount();
            if (slotCount == 0)
            {
                saltWater.HideFluid(false);
            }
            else
            {
                saltWater.SetStep(slotCount);
            }
        }

        // 如果 freshWater 指向此 FluidComponent
        if (freshWater != null)
        {
            int slotCount = GetCompleteSlotCount();
            if (slotCount == 0)
            {
                freshWater.HideFluid(false);
            }
            else
            {
                freshWater.SetStep(slotCount);
            }
        }
    }

    public override bool CollectItem(CookingSlot cookingSlot, bool localPlayer)
    {
        if (cookingSlot == null)
        {
            return false;
        }

        // For a remote player only the slot is cleared; no inventory is touched on this machine.
        if (!localPlayer)
        {
            // When a connectedSlot is linked, it is reset instead of this slot.
            if (cookingSlot.connectedSlot != null)
            {
                cookingSlot.connectedSlot.ResetSlot();
            }
            else
            {
                cookingSlot.ResetSlot();
            }

            return true;
        }
        else
        {
            // The local player must hold a drinkable in the selected hotbar slot; anything else
            // leaves the slot uncollected and returns false.
            ItemInstance selectedItem = playerNetwork.Inventory.GetSelectedHotbarItem();
            if (selectedItem == null || selectedItem.Type != ItemType.Drinkable)
            {
                return false;
            }

            if (selectedItem.settings_consumeable.FoodType == FoodType.SaltWater)
            {
                // The granted item is the cooking result of the held salt water, not of the slot's
                // contents.
                Item_Base itemToGrant = selectedItem.settings_cookable.CookingResult.item;

                // The slot reference is taken before the removal so the cooked item goes back into
                // the same hotbar slot.
                Slot hotbarSlot = playerNetwork.Inventory.GetSelectedHotbarSlot();

                // Remove the salt water from the players inventory
                playerNetwork.Inventory.RemoveSelectedHotSlotItem(1);

                // Grant the player the newly cooked item and set the uses to 1, because cooking is uses -1
                playerNetwork.Inventory.AddItem(itemToGrant.UniqueName, hotbarSlot, 1);
                hotbarSlot.SetUses(1);


                if (cookingSlot.connectedSlot != null)
                {
                    cookingSlot.connectedSlot.ResetSlot();
                }
                else
                {
                    cookingSlot.ResetSlot();
                }

                return true;
            }
            else
            {
                // Any other drinkable gains one use when it matches the FoodType of the slot's
                // cooking result and is not already at max uses.
                Cost cookingResult = cookingSlot.CurrentItem.settings_cookable.CookingResult;

                if (selectedItem.settings_consumeable.FoodType == cookingResult.item.settings_consumeable.FoodType && !selectedItem.HasMaxUses)
                {
                    Slot hotbarSlot = playerNetwork.Inventory.GetSelectedHotbarSlot();
                    hotbarSlot.IncrementUses(1);

                    if (cookingSlot.connectedSlot != null)
                    {
                        cookingSlot.connectedSlot.ResetSlot();
                    }
                    else
                    {
                        cookingSlot.ResetSlot();
                    }

                    return true;
                }
            }
        }

        // Reached when the held drinkable matches neither case.
        return false;
    }

    /// <summary>
    /// Called for a slot under the cursor; the fill prompt shows only while a drinkable is
    /// selected, using the same two conditions that CollectItem checks.
    /// </summary>
    protected override void CheckForCollecting(CookingSlot slot)
    {
        // Check if player has a drinkable active
        ItemInstance activeItem = playerNetwork.Inventory.GetSelectedHotbarItem();

        if (activeItem != null && activeItem.Type == ItemType.Drinkable)
        {
            Cost cookingResult = slot.CurrentItem.settings_cookable.CookingResult;

            if (activeItem.settings_consumeable.FoodType == FoodType.SaltWater)
            {
                displayTextManager.ShowText(Helper.GetTerm("Game/FillWater", true), MyInput.Keybinds["Interact"].MainKey);
                if (MyInput.GetButtonDown("Interact"))
                {
                    displayTextManager.HideDisplayTexts();
                    Message_CookingStand_Collect msg = new Message_CookingStand_Collect((Messages.CookingStandManager_CollectItem), cookingstandManager, this, slot);
                    // The host applies the collect itself and sends it to everyone else; a client
                    // changes nothing locally and only sends the request to the host.
                    if (Dravelin_Network.IsHost)
                    {
                        playerNetwork.Network.RPC(msg, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                        cookingstandManager.CollectItem(this, slot);
                    }
                    else
                    {
                        playerNetwork.Network.SendP2P(playerNetwork.Network.HostID, msg, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                    }
                }
            }
            else if (activeItem.settings_consumeable.FoodType == cookingResult.item.settings_consumeable.FoodType && !activeItem.HasMaxUses)
            {
                displayTextManager.ShowText(Helper.GetTerm("Game/FillWater", true), MyInput.Keybinds["Interact"].MainKey);
                if (MyInput.GetButtonDown("Interact"))
                {
                    displayTextManager.HideDisplayTexts();
                    Message_CookingStand_Collect msg = new Message_CookingStand_Collect((Messages.CookingStandManager_CollectItem), cookingstandManager, this, slot);
                    if (Dravelin_Network.IsHost)
                    {
                        playerNetwork.Network.RPC(msg, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                        cookingstandManager.CollectItem(this, slot);
                    }
                    else
                    {
                        playerNetwork.Network.SendP2P(playerNetwork.Network.HostID, msg, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                    }
                }
            }
        }
        else
        {
            // Prompts are hidden when nothing drinkable is selected.
            displayTextManager.HideDisplayTexts();
        }
    }

    /// <summary>
    /// 获取`cookingSlots`中活动的槽的数量。
    /// 活动的槽是指处于繁忙状态且尚未完成的槽。
    /// </summary>
    /// <returns>活动槽的数量。</returns>
    private int GetActiveSlotCount()
    {
        // 初始化一个变量来跟踪活动槽的数量
        int activeSlotCount = 0;

        // 遍历所有cookingSlots
        for (int j = 0; j < cookingSlots.Length; j++)
        {
            // 检查槽是否处于繁忙状态且尚未完成
            // 如果是，则递增计数器
            if (cookingSlots[j].IsBusy && !cookingSlots[j].IsComplete)
            {
                activeSlotCount++;
            }
        }

        // 返回活动槽的总数
        return activeSlotCount;
    }

    /// <summary>
    /// 获取已完成槽的数量。
    /// </summary>
    /// <returns>已完成槽的数量。</returns>
    private int GetCompleteSlotCount()
    {
        // 初始化一个变量来跟踪已完成槽的数量
        int completeSlotCount = 0;

        // 遍历所有cookingSlots
        for (int j = 0; j < cookingSlots.Length; j++)
        {
            // 检查槽是否已完成 
            // 如果是，则递增计数器
            if (cookingSlots[j].IsComplete)
            {
                // Active and complete counts never overlap, so their sum never exceeds
                // cookingSlots.Length.
                completeSlotCount++;
            }
        }

        // 返回已完成槽的总数
        return completeSlotCount;
    }
}
