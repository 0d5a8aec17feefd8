/*
 * Lets the local player paint blocks. Holding RMB opens a paint menu where a ColorPicker keeps the
 * selected colour, and tool use raycasts for a block and sends a Message_PaintBlock with the
 * block's object index and colour index. The host relays that message and calls PaintBlock
 * directly. PaintBlock charges colour items and counts a stat only for the local painter, and on
 * every successful call it colours the block, plays particles tinted with the colour and plays a
 * sound. Update also keeps the cursor cost display visible while no menu is open.
 */
using UnityEngine;
using FMODUnity;
using Steamworks;
using Sirenix.OdinInspector;

public class PaintBrush : UsableTool
{
    /// <summary>
    /// References
    /// </summary>
    public ParticleSystem paintParticles = null;

    [SerializeField] [FMODUnity.EventRef] [Title("FMOD")] private string eventRef_paint;

    private PlayerInventory playerInventory = null;
    private CanvasHelper canvas = null;
    private ColorPicker colorPicker = null;

    /// <summary>
    /// Every particle system under paintParticles, itself included, is retinted on each paint.
    /// </summary>
    private ParticleSystem[] particleSystems = null;

    protected override void Start()
    {
        base.Start();

        playerInventory = ComponentManager<PlayerInventory>.Value;
        canvas = ComponentManager<CanvasHelper>.Value;

        /// On First start, open color menu to setup the scriptable object data
        canvas.OpenMenu(MenuType.PaintMenu);
        colorPicker = ComponentManager<ColorPicker>.Value;
        canvas.CloseMenu(MenuType.PaintMenu);

        particleSystems = paintParticles.GetComponentsInChildren<ParticleSystem>();
    }
    private void Update()
    {
        if (!playerNetwork.IsLocalPlayer)
            return;
        if (colorPicker == null)
            colorPicker = ComponentManager<ColorPicker>.Value;

        // Forced visible each frame and hidden again just below while a menu is open, so the cost
        // shows only when no menu is open.
        if (!colorPicker.cursorCostCollection.gameObject.activeInHierarchy)
            colorPicker.cursorCostCollection.gameObject.SetActive(true);

        if (CanvasHelper.ActiveMenu != MenuType.None && colorPicker.cursorCostCollection.gameObject.activeInHierarchy)
            colorPicker.cursorCostCollection.gameObject.SetActive(false);
        else
            colorPicker.cursorCostCollection.ShowCost(colorPicker.SelectedColorValue.PaintCost);

        if (CanvasHelper.ActiveMenu == MenuType.None)
        {
            // Shows the colour-menu prompt each frame while no menu is open.
            canvas.displayTextManager.ShowText(Helper.GetTerm("Game/ColorMenu"), MyInput.Keybinds["RMB"].MainKey, 1);
            if (MyInput.GetButtonDown("RMB"))
                canvas.OpenMenu(MenuType.PaintMenu);
        }
        else if (MyInput.GetButtonUp("RMB"))
        {
            // Releasing RMB closes the menu only when the paint menu is the one open, so RMB works
            // as hold-to-open.
            if (CanvasHelper.ActiveMenu == MenuType.PaintMenu)
            {
                canvas.CloseMenu(MenuType.PaintMenu);
                canvas.displayTextManager.HideDisplayTexts(1);
            }
        }
    }

    protected override void OnToolDeSelect()
    {
        if (canvas != null)
        {
            canvas.CloseMenu(MenuType.PaintMenu);
            canvas.displayTextManager.HideDisplayTexts(1);
        }

        if (colorPicker != null)
            colorPicker.cursorCostCollection.gameObject.SetActive(false);
    }
    protected override void OnToolUse()
    {
        /// Get the selected color
        if (colorPicker == null)
            colorPicker = ComponentManager<ColorPicker>.Value;

        // Without a selected colour nothing happens, not even the animation.
        ColorValue color = colorPicker.SelectedColorValue;
        if (color == null)
            return;

        if (colorPicker.HasEnoughMaterialsToPaint(color))
        {
            // Reach is 1.5 times the normal use distance, against block layers only.
            if (Helper.HitAtCursor(out RaycastHit hit, Player.UseDistance * 1.5f, LayerMasks.MASK_Block))
            {
                Block block = hit.transform.GetComponentInParent<Block>();

                /// We check if we can paint it and that we have the right amount of materials
                if (!block.paintable || block.HasColor(color))
                    return;

                var msg = new Message_PaintBlock(Messages.PaintBlock, playerNetwork, block.ObjectIndex, color);
                if (Dravelin_Network.IsHost)
                {
                    playerNetwork.Network.RPC(msg, Target.Other, EP2PSend.k_EP2PSendReliableWithBuffering, NetworkChannel.Channel_Game);
                    // Validity was checked just above, so the host skips the repeat checks.
                    PaintBlock(block, color, true);
                }
                else
                    playerNetwork.SendP2P(msg, EP2PSend.k_EP2PSendReliableWithBuffering, NetworkChannel.Channel_Game);
            }
            // Reached when nothing is hit or after a paint request is sent; the early return above
            // for unpaintable or same-colour blocks skips it.
            playerAnimator.SetAnimation(PlayerAnimation.Trigger_ItemHitTrigger, false);
        }
    }
    /// <summary>
    /// Returns false for a null block or, unless skipValidChecks is set, for an unpaintable block
    /// or one that already has this colour.
    /// </summary>
    public bool PaintBlock(Block block, ColorValue color, bool skipValidChecks)
    {
        if (block == null)
            return false;

        if (!skipValidChecks)
        {
            if (!block.paintable || block.HasColor(color))
                return false;
        }

        /// We have enought materials, so paint it
        if (playerNetwork.IsLocalPlayer)
        {
            // Each of the five colour costs is removed separately in its own amount.
            playerInventory.RemoveItem("Color_Red", color.redCost.amount);
            playerInventory.RemoveItem("Color_Yellow", color.yellowCost.amount);
            playerInventory.RemoveItem("Color_Blue", color.blueCost.amount);
            playerInventory.RemoveItem("Color_White", color.whiteCost.amount);
            playerInventory.RemoveItem("Color_Black", color.blackCost.amount);
            // The stat counter is incremented and the new value is pushed in one expression.
            AchievementHandler.SetStat(StatType.stat_build_paintCount, AchievementHandler.Stat_build_paintCount += 1);
        }

        block.SetInstanceColor(color);
        paintParticles.Play();
        RuntimeManager.PlayOneShot(eventRef_paint, block.transform.position);

        foreach (var particle in particleSystems)
        {
            // The start colour is set after Play, so only particles emitted from then on take the
            // new tint.
            var main = particle.main;
            main.startColor = color.buttonColor;
        }

        return true;
    }
}

[System.Serializable]
public class Message_PaintBlock : Message_NetworkBehaviour
{
    /// <summary>
    /// The colour travels as its uniqueColorIndex rather than as the object.
    /// </summary>
    public uint blockObjectIndex, uniqueColorIndex;
    public Message_PaintBlock(Messages type, MonoBehaviour_Network behaviour, uint blockObjectIndex, ColorValue colorValue) : base(type, behaviour)
    {
        this.blockObjectIndex = blockObjectIndex;
        this.uniqueColorIndex = colorValue.uniqueColorIndex;
    }
}
