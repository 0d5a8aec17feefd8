using Steamworks;
using UnityEngine;

/// <summary>
/// Puts items in the player's hand and uses them: each frame the held item's use button (its
/// ItemInstance_Usable settings) drives the hand tool's OnUse and OnResetUse, and food or drink
/// is consumed. IsBusy blocks item use and switching while the player does something else.
/// </summary>
public class PlayerItemManager : MonoBehaviour
{
    public static bool IsBusy { get; set; }

    public UseItemController useItemController;
    [SerializeField] private Network_Player playerNetwork;

    private float cooldownTimer;
    private bool lockDuringCooldown;

    /// <summary>
    /// True while the last use still cools down and the item asks to stay in hand meanwhile.
    /// </summary>
    public bool ItemLocked => lockDuringCooldown && cooldownTimer > 0f;

    public void SelectUsable(Item_Base item)
    {
        if (item == useItemController.GetCurrentItemInHand())
        {
            return;
        }

        useItemController.SelectItem(item);
        cooldownTimer = 0f;

        // Other players show the same item in this player's hand.
        if (playerNetwork.IsLocalPlayer)
        {
            Send(new Message_SelectItem(Messages.ItemManager_SelectItem, playerNetwork, item != null ? item.UniqueIndex : -1));
        }
    }

    /// <summary>
    /// IsBusy is static, so it must not outlive the local player into the next game.
    /// </summary>
    private void OnDestroy()
    {
        if (playerNetwork != null && playerNetwork.IsLocalPlayer)
        {
            IsBusy = false;
        }
    }

    private void Update()
    {
        cooldownTimer -= Time.deltaTime;

        Item_Base item = useItemController.GetCurrentItemInHand();
        if (!playerNetwork.IsLocalPlayer || item == null || !item.settings_usable.IsUsable())
        {
            return;
        }

        ItemInstance_Usable usable = item.settings_usable;
        string button = usable.GetUseButtonName();
        UsableTool tool = GetTool();

        if (tool != null && MyInput.GetButtonUp(button))
        {
            tool.OnResetUse();
        }

        if (IsBusy || CanvasHelper.ActiveMenu != MenuType.None || cooldownTimer > 0f)
        {
            return;
        }

        if (usable.AllowHoldButton() ? MyInput.GetButton(button) : MyInput.GetButtonDown(button))
        {
            cooldownTimer = usable.UseButtonCooldown;
            lockDuringCooldown = usable.LockItemDuringCooldown;

            if (usable.AnimationOnUse != PlayerAnimation.None)
            {
                playerNetwork.Animator.SetAnimation(usable.AnimationOnUse, usable.SetTriggering);
            }

            if (item.settings_consumeable.HungerYield != 0f || item.settings_consumeable.ThirstYield != 0f)
            {
                Consume(item, usable.ConsumeUseAmount);
            }

            if (tool != null)
            {
                tool.OnUse();
            }
        }
    }

    /// <summary>
    /// Eats or drinks the held item: uses come off the selected hot slot (an emptied cup takes its
    /// place through ItemAfterUse) and every player hears it.
    /// </summary>
    private void Consume(Item_Base item, int useAmount)
    {
        Slot slot = playerNetwork.Inventory.GetSelectedHotbarSlot();
        if (slot.GetItemBase() != item)
        {
            return;
        }

        playerNetwork.Stats.Consume(item);
        slot.IncrementUses(-useAmount);
        Send(new Message_SelectItem(Messages.Consume, playerNetwork, item.UniqueIndex));
    }

    private UsableTool GetTool()
    {
        GameObject handObject = useItemController.CurrentObject;
        return handObject != null ? handObject.GetComponent<UsableTool>() : null;
    }

    private void Send(Message_NetworkBehaviour message)
    {
        if (Dravelin_Network.IsHost)
        {
            playerNetwork.Network.RPC(message, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
        }
        else
        {
            playerNetwork.SendP2P(message, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
        }
    }
}
