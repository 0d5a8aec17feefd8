using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.SceneManagement;

public class RemovePlaceables : MonoBehaviour
{
    /// <summary>
    /// Gives the player the materials from a removed block. It uses the block's return item plus
    /// any stored contents; otherwise it refunds half the recipe cost.
    /// </summary>
    public static void ReturnItemsFromBlock(Block block, Network_Player player)
    {
        //The block will spawn new items on death (In a way that makes some items more important to save for base building)
        //Only spawn new items if the destroyed block actually has an item value to return. If not, return the same items it initially cost to build it
        if (block.itemToReturnOnDestroy != null)
        {
            player.Inventory.AddItem(block.itemToReturnOnDestroy.UniqueName);

            //Check if the block is a container with it's own invnetory (Storage Small/Large, Reciever, Reserach Table)
            //If it is, we will give all items within it's inventory to the player as well
            switch (block.buildableItem.UniqueIndex)
            {
                //Small/Large Storage
                case 42:
                // Both sizes use the Storage_Small component.
                case 140:
                    {
                        if (block.gameObject.GetComponent<Storage_Small>() is Storage_Small storage && storage != null)
                        {
                            Inventory storageInventory = storage.GetInventoryReference();

                            //Iterate through the Block's inventory slots
                            for (int i = 0; i < storageInventory.GetSlotCount(); i++)
                            {
                                Slot currentSlot = storageInventory.GetSlot(i);
                                if (!currentSlot.IsEmpty) //Check if the slot isn't empty
                                    player.Inventory.AddItem(currentSlot.itemInstance);
                            }
                        }
                        break;
                    }
                //Reciever battery
                case 173:
                    {
                        if ((block.gameObject.GetComponent<Reciever>() is Reciever reciever) && reciever != null)
                        {
                            if (!reciever.battery.BatterySlotIsEmpty) //Check if it's empty
                            {
                                // Taking the battery with its remaining uses keeps its charge.
                                reciever.battery.Take(player, reciever.battery.BatteryUses);
                            }
                        }
                        break;
                    }
                //Research table inventory
                case 113:
                    {
                        if (block.gameObject.GetComponent<ResearchTable>() is ResearchTable table && table != null)
                        {
                            Inventory_ResearchTable inventory = table.InventoryReference;
                            // Only slot 0 of the research table is refunded.
                            Slot slot = inventory.GetSlot(0);
                            //Check if the slot isn't empty
                            if (slot != null && !slot.IsEmpty)
                            {
                                player.Inventory.AddItem(slot.itemInstance);
                            }
                        }
                        break;
                    }
                default:
                    break;
            }
        }
        else
        {
            // Creative mode refunds nothing when there is no return item.
            if (GameManager.GameMode != GameMode.Creative)
            {
                foreach (var cost in block.buildableItem.settings_recipe.NewCost)
                {
                    // Ceil means half rounds up: a cost of 3 gives 2 back and 1 gives 1. Only the
                    // first item of each cost entry is given.
                    int amount = Mathf.CeilToInt(cost.amount * 0.5f);
                    player.Inventory.AddItem(cost.items[0].UniqueName, amount);
                }
            }
        }
    }

    //The time it takes to remove the object
    [SerializeField] private float removeTime = 3;
    private float removeTimer;

    //Refrences
    private Network_Player playerNetwork;
    private CanvasHelper canvas;
    private Block currentBlock;
    private bool showingText;

    private void Awake() => playerNetwork = GetComponentInParent<Network_Player>();
    private void Start() => canvas = ComponentManager<CanvasHelper>.Value;

    private void Update()
    {
        // The prompt and progress are reset when a menu opens or on remote copies, so holding the
        // key cannot keep counting in the background.
        if (CanvasHelper.ActiveMenu != MenuType.None || !playerNetwork.IsLocalPlayer)
        {
            if (showingText) { ResetRemove(); }
            return;
        }

        if (Helper.HitAtCursor(out RaycastHit hit, 5f, LayerMasks.MASK_Block))
        {
            Block block = hit.transform.GetComponentInParent<Block>();
            // The raycast reaches 5 units, but removal also needs the local player within twice
            // the use distance of the block.
            if (block != null && block.canBeRemoved && block.buildableItem.settings_buildable.Placeable && Helper.LocalPlayerIsWithinDistance(block.transform.position, Player.UseDistance * 2))
            {
                canvas.displayTextManager.ShowText(Helper.GetTerm("Game/Remove"), MyInput.Keybinds["Remove"].MainKey, 3);
                showingText = true;

                // Aiming at another block restarts the hold timer.
                if (block != currentBlock)
                {
                    currentBlock = block;
                    removeTimer = 0;
                }

                if (MyInput.GetButton("Remove"))
                {
                    removeTimer += Time.deltaTime;
                }
                else if (MyInput.GetButtonUp("Remove"))
                {
                    ResetRemove();
                }

                // In creative mode the hold time is 0.25 s; otherwise it is removeTime, 3 s by
                // default.
                float timeRequirmentToRemove = (GameManager.GameMode == GameMode.Creative) ? 0.25f : removeTime;
                if (removeTimer >= timeRequirmentToRemove)
                {
                    PickupBlock(currentBlock);
                    ResetRemove();
                    currentBlock = null;
                }

                canvas.SetLoadCircle(removeTimer > 0);
                // Progress is a fraction, for example 1.5 s of 3 s gives 0.5.
                canvas.SetLoadCircle(removeTimer / timeRequirmentToRemove);
            }
            else if (showingText)
            {
                ResetRemove();
            }
        }
        else if (showingText)
        {
            ResetRemove();
        }
    }

    private void ResetRemove()
    {
        removeTimer = 0;
        currentBlock = null;
        canvas.SetLoadCircle(false);
        showingText = false;
        canvas.displayTextManager.HideDisplayTexts();
    }

    /// <summary>
    /// Items are granted before the block is removed, while its storage is still readable.
    /// </summary>
    private void PickupBlock(Block block)
    {
        ReturnItemsFromBlock(block, playerNetwork);
        BlockCreator.RemoveBlockNetwork(block);
        AchievementHandler.SetStat(StatType.stat_build_removeCount, ++AchievementHandler.Stat_build_removeCount);
    }
}
