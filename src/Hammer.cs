/*
 * Drives the hammer for the local player. Selecting it enables the BlockCreator; deselecting hides
 * the ghost block and disables the BlockCreator. Each frame HandleRepairs raycasts blocks at the
 * cursor and shows a health prompt on repairable blocks whose item index is 2 or 8. On input it
 * spends the repair item's recipe cost to repair the block. aimingAtBlock tracks whether that
 * prompt is shown, so the prompt is hidden once when the player looks away.
 */
using UnityEngine;
using Sirenix.OdinInspector;

public class Hammer : MonoBehaviour
{
    [SerializeField]
    private int blockRepairAmount;
    [SerializeField]
    private BlockCreator blockCreator;
    [SerializeField]
    private ParticleController woodParticles;
    [SerializeField]
    private Item_Base repairItem;

    private Network_Player playerNetwork;
    private CanvasHelper canvas;
    bool aimingAtBlock;

    [FMODUnity.EventRef]
    [Title("FMOD")]
    [SerializeField] private string eventRef_swing;

    void Start()
    {
        canvas = ComponentManager<CanvasHelper>.Value;
        playerNetwork = GetComponentInParent<Network_Player>();

        // The particle parent is detached from the hammer, so particles stay at the hit point
        // instead of moving with the player.
        this.woodParticles.particleParent.SetParent(null);
    }

    void Update()
    {
        if (!this.playerNetwork.IsLocalPlayer)
            return;

        this.HandleRepairs();
    }

    public void OnSelect()
    {
        this.blockCreator.gameObject.SetActive(true);
        this.blockCreator.OnHammerSelect();
    }

    public void OnDeSelect()
    {
        this.blockCreator.OnHammerDeselect();
        this.blockCreator.SetGhostBlockVisibility(false);
        this.blockCreator.gameObject.SetActive(false);
        if (canvas != null)
            canvas.displayTextManager.HideDisplayTexts();
    }

    public void OnHammerStart()
    {
        FMODUnity.RuntimeManager.PlayOneShotAttached(this.eventRef_swing, this.gameObject);
    }

    private void HandleRepairs()
    {
        if (aimingAtBlock)
        {
            // The busy and menu checks apply only while a prompt is showing; in that case they
            // hide it and skip the frame.
            if (PlayerItemManager.IsBusy || CanvasHelper.ActiveMenu != MenuType.None)
            {
                canvas.displayTextManager.HideDisplayTexts();
                return;
            }
        }

        if (Helper.HitAtCursor(out RaycastHit hit, Player.UseDistance, LayerMasks.MASK_Block))
        {
            Block currentBlock = hit.transform.GetComponentInParent<Block>();
            // A hit with no Block maps to 0, which never passes the index check below.
            int uniqueIndex = currentBlock != null ? currentBlock.buildableItem.UniqueIndex : 0;

            if (currentBlock != null && (uniqueIndex == 2 || uniqueIndex == 8))
            {
                if (currentBlock.CanBeRepaired())
                {
                    aimingAtBlock = true;
                    // Health is shown as a percentage; for example, a NormalizedHealth of 0.6
                    // displays as 60%.
                    canvas.displayTextManager.ShowText(currentBlock.NormalizedHealth * 100f + "% " + Helper.GetTerm("Game/Health"), 0);

                    Item_Base currentBlockType = this.blockCreator.GetCurrentBlockType();

                    // Because && binds tighter than ||, the repair fires on LMB when the repair
                    // item is the current block type, or on MMB with any block type.
                    if (currentBlockType != null && currentBlockType.UniqueIndex == this.repairItem.UniqueIndex && MyInput.GetButtonDown("LMB") || MyInput.GetButtonDown("MMB"))
                    {
                        if (this.blockCreator.HasEnoughResourcesToBuild(this.repairItem.settings_recipe.NewCost))
                        {
                            this.woodParticles.SetPosition(hit.point);
                            this.woodParticles.SetLookRotation(hit.normal);
                            this.woodParticles.PlayParticles();

                            this.playerNetwork.Animator.SetAnimation(PlayerAnimation.Trigger_ItemHitTrigger);
                            // The cost is checked before it is removed, so in this branch a repair
                            // only runs after paying.
                            this.playerNetwork.Inventory.RemoveCostMultiple(this.repairItem.settings_recipe.NewCost);

                            currentBlock.Repair(this.blockRepairAmount);
                            canvas.displayTextManager.HideDisplayTexts();
                        }
                    }

                    // Returning here keeps aimingAtBlock true while the player stays on a
                    // repairable block.
                    return;
                }
            }
        }

        if (aimingAtBlock)
        {
            canvas.displayTextManager.HideDisplayTexts();
            aimingAtBlock = false;
        }
    }
}
