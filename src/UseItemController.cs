/*
 * Keeps track of the one item a player holds and switches the hand object, animation and building
 * mode to match it. SelectItem first undoes the old item through DeselectCurrent, which raises
 * OnDeselectItem, and then sets up the new item and raises OnSelectItem, so listeners always see
 * the deselect before the select. Placing a block while holding an item with ReselectOnBuild sets
 * a flag, which Update clears on a later frame while reselecting the current hotbar slot.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows the item in the player's hand: each connected item has a hand object, active only while
/// that item is held, which gets OnSelect/OnDeSelect. A held placeable drives the player's
/// BlockCreator.
/// </summary>
public class UseItemController : MonoBehaviour
{
    [Serializable]
    public class ItemConnection
    {
        public Item_Base item;
        public GameObject obj;
    }

    public event Action<Item_Base> OnSelectItem;
    public event Action<Item_Base> OnDeselectItem;

    [SerializeField] private Network_Player playerNetwork;
    [SerializeField] private List<ItemConnection> itemConnections = new List<ItemConnection>();

    private Item_Base currentItem;
    private GameObject currentObject;
    private bool reselectAfterBuild;

    public GameObject CurrentObject => currentObject;

    /// <summary>
    /// Subscribing in OnEnable and unsubscribing in OnDisable keeps the static placing event from
    /// calling a disabled or destroyed controller.
    /// </summary>
    private void OnEnable()
    {
        BlockCreator.PlaceBlockCallStack += OnBlockPlaced;
    }

    private void OnDisable()
    {
        BlockCreator.PlaceBlockCallStack -= OnBlockPlaced;
    }

    private void Update()
    {
        // The built item leaves the inventory after the placing event, so this waits a frame.
        if (reselectAfterBuild)
        {
            reselectAfterBuild = false;
            playerNetwork.Inventory.hotbar.ReselectCurrentSlot();
        }
    }

    public Item_Base GetCurrentItemInHand()
    {
        return currentItem;
    }

    /// <summary>
    /// Null empties the hand and returns the player to the idle pose.
    /// </summary>
    public void SelectItem(Item_Base item)
    {
        // DeselectCurrent reads currentItem's settings, so it runs only while an item is held.
        if (currentItem != null)
        {
            DeselectCurrent();
        }

        currentItem = item;
        if (item == null)
        {
            playerNetwork.Animator.SetAnimation(PlayerAnimation.Index_0_Idle);
            return;
        }

        ItemInstance_Usable usable = item.settings_usable;
        playerNetwork.Animator.SetAnimation(usable.AnimationOnSelect != PlayerAnimation.None ? usable.AnimationOnSelect : PlayerAnimation.Index_0_Idle, usable.ForceAnimationIndex, false);

        // Connections are matched by UniqueIndex, and entries with no item are skipped. An item
        // without a connection shows no hand object and leaves currentObject null.
        ItemConnection connection = itemConnections.Find(c => c.item != null && c.item.UniqueIndex == item.UniqueIndex);
        if (connection != null)
        {
            currentObject = connection.obj;
            currentObject.SetActive(true);
            currentObject.SendMessage("OnSelect", SendMessageOptions.DontRequireReceiver);
        }

        // Only the local player's BlockCreator is switched on, so a remote player's buildable
        // changes no builder here.
        if (item.GetType() == ItemType.Buildable && playerNetwork.IsLocalPlayer)
        {
            playerNetwork.BlockCreator.gameObject.SetActive(true);
            playerNetwork.BlockCreator.SetBlockTypeToBuild(item.UniqueName);
        }

        OnSelectItem?.Invoke(item);
    }

    private void DeselectCurrent()
    {
        if (currentObject != null)
        {
            currentObject.SendMessage("OnDeSelect", SendMessageOptions.DontRequireReceiver);
            currentObject.SetActive(false);
            currentObject = null;
        }

        // currentItem still holds the old item at this point. It is cleared only after these
        // steps, and OnDeselectItem receives the old item.
        if (currentItem.GetType() == ItemType.Buildable && playerNetwork.IsLocalPlayer)
        {
            playerNetwork.BlockCreator.OnHammerDeselect();
            playerNetwork.BlockCreator.gameObject.SetActive(false);
        }

        string resetTrigger = currentItem.settings_usable.ResetTriggerOnDeselect;
        if (!string.IsNullOrEmpty(resetTrigger))
        {
            playerNetwork.Animator.anim.ResetTrigger(resetTrigger);
        }

        Item_Base previous = currentItem;
        currentItem = null;
        OnDeselectItem?.Invoke(previous);
    }

    private void OnBlockPlaced(Block block, Network_Player player, bool replicating)
    {
        // The flag is set only for placements by this controller's own player, and only when that
        // player is the local one.
        if (player == playerNetwork && playerNetwork.IsLocalPlayer && currentItem != null && currentItem.settings_buildable.ReselectOnBuild)
        {
            reselectAfterBuild = true;
        }
    }
}
