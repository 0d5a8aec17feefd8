/*
 * A cost box that shows an item's description in the player inventory while the pointer is over
 * one of its sub icons. The inventory is cached in a static field shared by all instances. It is
 * filled on Start and cleared when the scene is left, so the next scene's first Start fetches it
 * again.
 */
using UnityEngine;

public class BuildingUI_CostBox_CraftingCost : BuildingUI_CostBox_Disabled, SceneEventInterface
{
    private static PlayerInventory playerInventory;

    public PlayerInventory PlayerInventory => playerInventory;

    private void Start()
    {
        if (playerInventory == null)
        {
            playerInventory = ComponentManager<PlayerInventory>.Value;
        }
    }

    void SceneEventInterface.OnSceneEvent(SceneEvent sceneEvent)
    {
        switch (sceneEvent)
        {
            case SceneEvent.OnSceneLeave:

                playerInventory = null;

                break;
        }
    }

    public override void PointerEnterSub(BuildingUI_CostBox_Sub sub)
    {
        if(sub != null && playerInventory != null)
        {
            playerInventory.SetItemDescription(sub.item);
        }
    }

    /// <summary>
    /// Passing null clears the description shown on enter.
    /// </summary>
    public override void PointerExitSub(BuildingUI_CostBox_Sub sub)
    {
        if (playerInventory != null)
        {
            playerInventory.SetItemDescription(null);
        }
    }
}
