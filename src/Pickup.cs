/*
 * Lets the local player pick up world items by looking at them and pressing Interact. Each frame
 * Update raycasts from the cursor, shows a prompt for a valid target and hides it once the view
 * leaves the last hit object. On Interact, nets hand over their collected items, and other items
 * go to PickupItem. Networked items are removed through PickupObjectManager, while local ones are
 * added through AddItemToInventory and returned to the pool.
 */
using UnityEngine;

public class Pickup : MonoBehaviour
{
    public LayerMask pickupMask = default;

    private PlayerInventory playerInventory;
    private PlayerAnimator playerAnimator;
    private DisplayTextManager displayTextManager;
    private GameObject prevItem;
    private float playerUseDistance; //We add a little for the look
    private Network_Player playerNetwork;

    void Awake()
    {
        this.playerUseDistance = Player.UseDistance;
    }

    private void Start()
    {
        playerNetwork = GetComponent<Network_Player>();
        playerAnimator = playerNetwork.Animator;
        displayTextManager = ComponentManager<DisplayTextManager>.Value;
        playerInventory = ComponentManager<PlayerInventory>.Value;
    }

    private void Update()
    {
        // For remote players or while a menu is open, any shown prompt is hidden once (prevItem
        // marks that one may be shown) and the frame ends.
        if (!(playerNetwork.IsLocalPlayer && CanvasHelper.ActiveMenu == MenuType.None))
        {
            if (prevItem != null)
            {
                prevItem = null;
                displayTextManager.HideDisplayTexts();
            }
            return;
        }

        RaycastHit _hit;
        PickupItem pickupItem = null;

        bool lookingAtPickupItem = false;
        // The reach is 10% beyond the use distance; for example, 3 becomes 3.3.
        if (Helper.HitAtCursor(out _hit, playerUseDistance * 1.1f, pickupMask))
        {
            pickupItem = _hit.transform.GetComponentInChildren<PickupItem>();
            // The component may sit on any child of the hit transform. Items tagged NotPickupable
            // or with canBePickedUp false are ignored.
            lookingAtPickupItem = pickupItem != null && pickupItem.canBePickedUp && pickupItem.transform.tag != "NotPickupable";


            //Display pickup texts
            if (lookingAtPickupItem && !(pickupItem is ItemNet))
            {
                // The name must be set in LocalizationParameters.itemX before GetTerm resolves the
                // PickUpX text.
                LocalizationParameters.itemX = pickupItem.PickupName;
                displayTextManager.ShowText(Helper.GetTerm("Game/PickUpX", true), MyInput.Keybinds["Interact"].MainKey);
            }


            //Set the new previously looked at item
            if (prevItem != _hit.transform.gameObject)
            {
                // prevItem is set for any hit object, pickupable or not, so looking away from
                // anything later hides the texts.
                prevItem = _hit.transform.gameObject;
            }
        }
        else if (prevItem != null)
        {
            prevItem = null;
            displayTextManager.HideDisplayTexts();
        }

        //Pick up item
        if (lookingAtPickupItem && MyInput.GetButtonDown("Interact") && _hit.transform != null)
        {
            if (pickupItem is ItemNet)
            {
                PickupItemNet(pickupItem as ItemNet);
            }
            else
                PickupItem(pickupItem);
        }
    }

    // manually adds an item to the inventory
    public void AddItemToInventory(PickupItem item)
    {
        if (item == null)
            return;

        // A valid item instance is added as it is, and its yield, dropper and specific pickup are
        // skipped.
        if (item.itemInstance.Valid)
        {
            playerInventory.AddItem(item.itemInstance);
        }
        else
        {
            foreach (var yieldItem in item.@yield)
            {
                playerInventory.AddItem(yieldItem.item.UniqueName, yieldItem.amount);
            }

            // apply random dropper items
            if (item.dropper != null)
            {
                Item_Base[] randItems = item.dropper.GetRandomItems();

                for (int i = 0; i < randItems.Length; i++)
                {
                    if (randItems[i] != null)
                        playerInventory.AddItem(randItems[i].UniqueName);
                }
            }

            // apply specific pickup
            if (item.specificPickup != null)
            {
                // call this after inventory is modded
                item.specificPickup.PickupSpecific(playerInventory);
            }
        }
    }

    public void PickupItem(PickupItem pickup, bool forcePickup = false)
    {
        // forcePickup bypasses the canBePickedUp flag.
        if (!forcePickup && !pickup.canBePickedUp)
            return;

        playerAnimator.SetAnimation(PlayerAnimation.Trigger_GrabItem);
        // networkID maintains the network state of this object

        if (pickup.networkID != null)
        {
            // The item is removed under the picking player's steamID, using the RPC path only when
            // stopTrackUseRPC is set. This branch adds nothing to the inventory itself.
            if (pickup.networkID.stopTrackUseRPC)
            {
                PickupObjectManager.RemovePickupItemNetwork(pickup.networkID, playerNetwork.steamID);
            }
            else
            {
                PickupObjectManager.RemovePickupItem(pickup.networkID, playerNetwork.steamID);
            }
        }
        else
        {
            AddItemToInventory(pickup);

            // A non-networked item is added directly, and its object is handed back to
            // PoolManager.
            PoolManager.ReturnObject(pickup.gameObject);
        }

        displayTextManager.HideDisplayTexts();
    }

    private void PickupItemNet(ItemNet itemNet)
    {
        playerAnimator.SetAnimation(PlayerAnimation.Trigger_GrabItem);

        itemNet.itemCollector.AddCollectedItemsToPlayer(playerNetwork);
    }
    
}
