/*
 * Lets a player pick up a dead player, carry them, and either drop them or lay them in a free bed
 * to start their respawn. The carrier's component holds carriedPlayer and isCarrying and writes
 * carriedByPlayer and beingCarried into the carried player's component, so both sides can be
 * queried; StopCarryingPlayer undoes all four. Update either scans for a carry target or runs the
 * carry loop. Input is read only on the local player. On a key press the host sends an RPC to the
 * others and applies the change at once, while a client only sends the message by SendP2P and
 * changes nothing here.
 */
using Sirenix.OdinInspector;
using UnityEngine;

public class RessurectComponent : MonoBehaviour
{
    /// <summary>
    /// The carrier's own player. Its IsLocalPlayer decides whether input is handled and which carry
    /// anchor is used.
    /// </summary>
    [SerializeField] private Network_Player playerNetwork;
    /// <summary>
    /// The anchor the carried player is parented to: the first-person one on the carrier's own
    /// machine, the third-person one on remote copies.
    /// </summary>
    [SerializeField] private Transform firstPersonCarryTransform;
    [SerializeField] private Transform thirdPersonCarryTransform;

    /// <summary>
    /// isCarrying on the carrier and beingCarried on the carried player are set together in
    /// StartCarryingPlayer and cleared together in StopCarryingPlayer.
    /// </summary>
    [SerializeField, ReadOnly] private bool isCarrying;
    [SerializeField, ReadOnly] private bool beingCarried;
    /// <summary>
    /// True while the carry prompt is shown, so the prompt is hidden only once when the aim moves
    /// away.
    /// </summary>
    private bool aimingAtDead;

    private DisplayTextManager displayTextManager;

    [SerializeField, ReadOnly] private Network_Player carriedPlayer;
    [SerializeField, ReadOnly] private Network_Player carriedByPlayer;

    /// <summary>
    /// Set on each raycast hit in CheckForPlayerToCarry; a miss leaves the last value in place.
    /// </summary>
    private Network_Player incapacitatedPlayerAtCursor;

    //Getters
    public bool BeingCarried
    {
        get => beingCarried;
        set => beingCarried = value;
    }
    public bool IsCarrying => isCarrying;
    public Network_Player CarriedPlayer => carriedPlayer;
    public Network_Player CarriedByPlayer
    {
        get => carriedByPlayer;
        set => carriedByPlayer = value;
    }
    public Network_Player IncapacitatedPlayerAtCursor => incapacitatedPlayerAtCursor;

    private void Start()
    {
        displayTextManager = ComponentManager<DisplayTextManager>.Value;

    }

    private void Update()
    {
        // A player who is carrying no longer looks for targets, so at most one player is carried
        // at a time.
        if (!IsCarrying)
        {
            CheckForPlayerToCarry();
        }
        else
        {
            HandleCarrying();
        }
    }

    public bool StartCarryingPlayer(Network_Player otherPlayer)
    {
        //If the other player is null, don't carry anything and return false
        if (otherPlayer == null)
        {
            Debug.LogWarning("Can't carry a player which is null");
            return false;
        }

        //Diable the item manager and stop the player from using items
        if (playerNetwork.IsLocalPlayer)
            PlayerItemManager.IsBusy = true;

        //Save reference and override player states
        otherPlayer.RessurectComponent.carriedByPlayer = playerNetwork;
        carriedPlayer = otherPlayer;
        isCarrying = true;
        // The carrier gets the carry animation, while the Carried bool on the other player's
        // animator drives their held pose.
        playerNetwork.Animator.SetAnimation(PlayerAnimation.Index_7_CarryPlayer, false);
        otherPlayer.RessurectComponent.beingCarried = true;
        otherPlayer.Animator.anim.SetBool("Carried", true);
        //Disable the other players controller so it doesn't move with it's own movement input
        otherPlayer.Controller.enabled = false;
        otherPlayer.Controller.waterFloatDravelin.setToSurface = false;

        //Set transform position and parent to the transform within the player model either first or third person depending on local or remote
        Transform parentTransform = (playerNetwork.IsLocalPlayer) ? firstPersonCarryTransform : thirdPersonCarryTransform;
        // Zeroing the local position and angles snaps the carried player onto the anchor, which
        // then moves them along with the carrier.
        otherPlayer.transform.SetParent(parentTransform);
        otherPlayer.transform.localPosition = Vector3.zero;
        otherPlayer.transform.localEulerAngles = Vector3.zero;
        otherPlayer.transform.localEulerAngles = Vector3.zero;
        otherPlayer.playerPivot.localEulerAngles = Vector3.zero;

        return true;
    }

    public void StopCarryingPlayer(bool manipulatePosition)
    {
        //Override player vars
        if (playerNetwork.IsLocalPlayer)
        {
            // Item use is unblocked and the prompt hidden only on the local machine, which is
            // where StartCarryingPlayer blocked it.
            PlayerItemManager.IsBusy = false;
            displayTextManager.HideDisplayTexts();
        }

        // The carrier returns to the held item's select animation if it has one, otherwise to
        // idle.
        Item_Base item = playerNetwork.PlayerItemManager.useItemController.GetCurrentItemInHand();
        if (item != null && item.settings_usable.AnimationOnSelect != PlayerAnimation.None)
        {
            playerNetwork.Animator.SetAnimation(item.settings_usable.AnimationOnSelect, false);
        }
        else
        {
            playerNetwork.Animator.SetAnimation(PlayerAnimation.Index_0_Idle);
        }

        // Cleared even when carriedPlayer is already null, which is how HandleCarrying ends a
        // carry whose carried player has vanished.
        isCarrying = false;

        if (carriedPlayer != null)
        {
            carriedPlayer.RessurectComponent.beingCarried = false;
            carriedPlayer.Animator.anim.SetBool("Carried", false);
            //Give the other player this player's parent since this player is no longer carrying them
            carriedPlayer.transform.SetParent(playerNetwork.transform.parent);
            // With manipulatePosition the body is set upright, and it is moved to the carrier's
            // position only when the carrier has a parent.
            if (manipulatePosition)
            {
                if (playerNetwork.transform.parent != null)
                    carriedPlayer.transform.position = playerNetwork.transform.position;
                carriedPlayer.transform.eulerAngles = Vector3.zero;
            }

            //Enable controller of other player so it can move independently
            carriedPlayer.Controller.enabled = true;

            //Set remotes water settings
            carriedPlayer.Controller.SwitchControllerType(playerNetwork.Controller.controllerType);
            carriedPlayer.Controller.waterFloatDravelin.setToSurface = playerNetwork.Controller.waterFloatDravelin.setToSurface;

            //Handle if player dies in water
            if (carriedPlayer.PlayerScript.diedUnderWater && playerNetwork.Controller.controllerType == ControllerType.Ground)
                carriedPlayer.PlayerScript.diedUnderWater = false;
            if (carriedPlayer.Controller.controllerType == ControllerType.Water && carriedPlayer.Controller.waterFloatDravelin.setToSurface == false)
                carriedPlayer.PlayerScript.diedUnderWater = true;

            //Remove the saved reference because it's no longer needed since this player isn't carrying someone
            carriedPlayer.RessurectComponent.CarriedByPlayer = null;
            carriedPlayer = null;
        }


    }

    public bool PlaceInBed(Bed bed)
    {
        if (bed == null)
        {
            Debug.LogError("Can't placed player in bed because the assigned bed is null");
            return false;
        }

        // The reference is saved because StopCarryingPlayer clears carriedPlayer; the saved player
        // then starts respawning at the bed.
        Network_Player playerToPlaceInBed = carriedPlayer;
        StopCarryingPlayer(false);
        playerToPlaceInBed.PlayerScript.StartRespawn(bed, false);

        return true;
    }

    /// <summary>
    /// A target qualifies only if this player carries no one and the target is dead, not already
    /// carried and not sleeping.
    /// </summary>
    public bool CanCarryPlayer(Network_Player otherPlayer)
    {
        if (IsCarrying)
            return false;

        if (!otherPlayer.PlayerScript.IsDead)
            return false;

        if (otherPlayer.RessurectComponent.BeingCarried)
            return false;

        if (otherPlayer.BedComponent.Sleeping)
            return false;

        return true;
    }

    private void CheckForPlayerToCarry()
    {
        // Only the local player searches for a target, and not while a menu is open or
        // PlayerItemManager is busy.
        if (!playerNetwork.IsLocalPlayer || CanvasHelper.ActiveMenu != MenuType.None || PlayerItemManager.IsBusy)
            return;

        // The ray sees only the remote-player mask within Player.UseDistance.
        if (Helper.HitAtCursor(out RaycastHit rcHit, Player.UseDistance, LayerMasks.MASK_RemotePlayer))
        {
            incapacitatedPlayerAtCursor = rcHit.transform.GetComponentInParent<Network_Player>();
            if (incapacitatedPlayerAtCursor == null)
            {
                if (aimingAtDead)
                {
                    aimingAtDead = false;
                    displayTextManager.HideDisplayTexts();
                }
                return;
            }

            if (CanCarryPlayer(incapacitatedPlayerAtCursor))
            {
                aimingAtDead = true;

                // showUntilTargetLost keeps the prompt up while aiming. The code hides it itself
                // when the aim leaves or the target stops qualifying.
                displayTextManager.ShowText(Helper.GetTerm("Game/Carry", true), MyInput.Keybinds["Interact"].MainKey, showUntilTargetLost: true);

                if (MyInput.GetButtonDown("Interact"))
                {
                    aimingAtDead = false;
                    displayTextManager.HideDisplayTexts();

                    // The message carries the target's steamID so that receivers can look up the
                    // same player.
                    Message_NetworkBehaviour_SteamID startCarry = new Message_NetworkBehaviour_SteamID(Messages.RessurectComponent_StartCarry, playerNetwork, incapacitatedPlayerAtCursor.steamID);
                    if (Dravelin_Network.IsHost)
                    {
                        playerNetwork.Network.RPC(startCarry, Target.Other, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                        StartCarryingPlayer(incapacitatedPlayerAtCursor);
                    }
                    else
                    {
                        playerNetwork.SendP2P(startCarry, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                    }
                }
            }
            else
            {
                aimingAtDead = false;
                displayTextManager.HideDisplayTexts();
            }
        }
        else
        {
            if (aimingAtDead)
            {
                aimingAtDead = false;
                displayTextManager.HideDisplayTexts();
            }
        }
    }

    private void HandleCarrying()
    {
        // A carried player that disappears ends the carry locally, without any network message.
        if (carriedPlayer == null)
        {
            StopCarryingPlayer(false);
            return;
        }

        // Runs on every copy, so the carried body's InWater and MoveSpeed follow the carrier's
        // controller on all machines.
        carriedPlayer.Animator.anim.SetBool("InWater", playerNetwork.Controller.controllerType == ControllerType.Water);
        carriedPlayer.Animator.anim.SetFloat("MoveSpeed", (playerNetwork.Controller.moving) ? 1 : 0);

        // The prompts and input below apply only to the local carrier while no menu is open.
        if (!playerNetwork.IsLocalPlayer || CanvasHelper.ActiveMenu != MenuType.None)
            return;

        if (playerNetwork.IsLocalPlayer)
        {
            //Highlight interact to drop carried player
            displayTextManager.ShowText(Helper.GetTerm("DeathMenu/FindBed"), MyInput.Keybinds["Interact"].MainKey, showUntilTargetLost: true);

            //Cast a ray and from camera and check if the player is aiming at a bed
            //if so, display hint to sleep
            if (Helper.HitAtCursor(out RaycastHit hit, Player.UseDistance, LayerMasks.MASK_Item) && hit.transform.tag == "Bed")
            {
                //Try to get the bed component
                Bed bed = hit.transform.GetComponent<Bed>();
                //Check if bed exist
                if (bed != null)
                {
                    //Check if the bed is busy or not
                    if (!bed.Busy)
                    {
                        // A free bed replaces the drop prompt with the place-in-bed prompt; a busy
                        // bed hides the prompts for this frame.
                        displayTextManager.ShowText(Helper.GetTerm("Game/PlaceInBed", true), MyInput.Keybinds["Interact"].MainKey, showUntilTargetLost: true);
                        //Check if interact is pressed
                        if (MyInput.GetButtonDown("Interact"))
                        {
                            displayTextManager.HideDisplayTexts();

                            // The bed travels in the message as its ObjectIndex, and the host
                            // applies PlaceInBed right after sending.
                            Message_Bed_Enter placeIn = new Message_Bed_Enter(Messages.RessurectComponent_PlaceInBed, playerNetwork, bed.ObjectIndex);
                            if (Dravelin_Network.IsHost)
                            {
                                playerNetwork.Network.RPC(placeIn, Target.Other, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                                PlaceInBed(bed);
                            }
                            else
                            {
                                playerNetwork.SendP2P(placeIn, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                            }
                        }
                    }
                    else
                    {
                        displayTextManager.HideDisplayTexts();
                    }
                }
            }
            else if (MyInput.GetButtonDown("Interact"))
            {
                // Interact drops the player only when the ray did not hit a Bed-tagged object, so
                // aiming at a busy bed never drops them.
                displayTextManager.HideDisplayTexts();

                Message_NetworkBehaviour stopCarry = new Message_NetworkBehaviour(Messages.RessurectComponent_StopCarry, playerNetwork);
                if (Dravelin_Network.IsHost)
                {
                    playerNetwork.Network.RPC(stopCarry, Target.Other, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                    // The host drops with manipulatePosition true, which places the body at the
                    // carrier's position when the carrier has a parent.
                    StopCarryingPlayer(manipulatePosition: true);
                }
                else
                {
                    playerNetwork.SendP2P(stopCarry, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                }
            }
        }
    }
}
