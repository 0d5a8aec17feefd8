/*
 * Manages a stand block for a throwable anchor through four phases: stored on the stand, carried
 * by a player, thrown, and settled on the seabed. ConnectStandWithThrowable links a player's
 * Anchor_Throwable to this stand and swaps the item in their hands. OnThrowableThrow takes over
 * the flying Anchor, and Update draws the rope for whichever phase is active and spots the seabed.
 * The host's OnAnchorHit freezes the anchor, registers it with the raft and broadcasts its pose.
 * Receiving peers destroy any local thrown anchor and place pickupModel at that pose instead. For
 * that reason GetThrownAnchor, OnWorldShift and OnDestroy fall back to pickupModel.
 */
using UnityEngine;
using System.Collections;

public class Anchor_Throwable_Stand : MonoBehaviour_Network 
{
    [SerializeField] private GameObject pickupModel;
    [SerializeField] private Item_Base usableItemOnPickup;
    [SerializeField] private Rope rope;
    [SerializeField] private Transform ropeConnectionTransform;
    
    public GameObject PickupModel { get { return pickupModel; } }
    public Rope Rope { get { return rope; } }
    public Transform RopeConnectionTransform { get { return ropeConnectionTransform; } }
    public bool FullyAnchored { get { return fullyAnchored; } set { fullyAnchored = value; } }
    public bool HasThrownAnchor { get { return hasThrownAnchor; } set { hasThrownAnchor = value; } }

    /// <summary>
    /// Static, so it is shared by every stand; each Start assigns the same value from
    /// ComponentManager.
    /// </summary>
    private static Raft raft;

    /// <summary>
    /// Set while a player carries this stand's anchor. IsConnected also needs that object's
    /// anchor_stand to point back here.
    /// </summary>
    private Anchor_Throwable anchor_Throwable;
    /// <summary>
    /// The anchor object after a throw. It is null on peers that settled through a
    /// ThrowableStandCreate message.
    /// </summary>
    private Anchor thrownAnchor;
    private bool fullyAnchored = false;
    private bool hasThrownAnchor = false;

    /// <summary>
    /// Remembered on pickup and restored both on disconnect and shortly after a throw.
    /// </summary>
    private Item_Base previousItemInHand;
    private Dravelin_Network network;
    private Network_Player playerNetwork;
    private Block block;

    private void Start () 
    {
        block = GetComponent<Block>();

        raft = ComponentManager<Raft>.Value;
        network = ComponentManager<Dravelin_Network>.Value;
        WorldManager.OnWorldOriginShiftEvent += OnWorldShift;
    }

    private void Update ()
    {
        // Once settled, Update only turns the rope back on, since DisconnectThrowableWithStand
        // hides it. It no longer repositions the rope.
        if(FullyAnchored)
        {
            if(!rope.gameObject.activeInHierarchy)
                rope.gameObject.SetActive(true);
            return;
        }

        if (IsConnected())
        {
            // While carried, the rope runs from the player's anchor to the stand.
            rope.SetPosition(0, anchor_Throwable.anchorParent);
            rope.SetPosition(1, ropeConnectionTransform.position);

            if(playerNetwork.IsLocalPlayer && MyInput.GetButtonDown("LMB"))
            {
                // LMB only starts the throw animation; OnThrowableThrow handles the throw itself.
                playerNetwork.Animator.anim.SetBool("HookThrow", true);
            }
            else if(playerNetwork.IsLocalPlayer && MyInput.GetButtonDown("RMB") &&!MyInput.GetButton("LMB")) // RMB is also held down as it's the throwable, wait until this is pressed.
            {
                // The host broadcasts the disconnect and applies it. A client only asks the host,
                // which runs it through Deserialize.
                if (Dravelin_Network.IsHost)
                {
                    network.RPC(new Message_NetworkBehaviour(Messages.DisconnectThrowableAnchorStand, this), Target.Other, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                    DisconnectThrowableWithStand();
                }
                else
                {
                    // Ask host.
                    network.SendP2P(network.HostID, new Message_NetworkBehaviour(Messages.DisconnectThrowableAnchorStand, this), Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                }
            }
        }
        else if(thrownAnchor != null)
        {
            // In flight, the rope follows the thrown anchor.
            rope.SetPosition(0, thrownAnchor.transform);
            rope.SetPosition(1, ropeConnectionTransform.position);

            if (!FullyAnchored)
            {
                // Every peer runs this check, but OnAnchorHit acts only on the host.
                if(thrownAnchor.transform.position.y < GameManager.OceanBottom)
                {
                    OnAnchorHit();
                }
            }
        }
        else
        {
            // Idle: the rope hangs between the stand and the stored pickup model.
            rope.ResetParent();
            rope.SetPosition(0, ropeConnectionTransform.position);
            rope.SetPosition(1, pickupModel.transform.position);
        }
    }
    private void OnDestroy()
    {
        // A settled anchor is removed from the raft under whichever transform this peer
        // registered: the thrown anchor on the host, the pickup model elsewhere.
        if(fullyAnchored)
        {
            if(thrownAnchor != null)
                raft.RemoveAnchor(thrownAnchor.transform);
            else if (PickupModel != null)
                raft.RemoveAnchor(PickupModel.transform);
        }
        

        // Releases any carrying player so their item and busy flag are restored. The call returns
        // at once when nobody is connected.
        DisconnectThrowableWithStand();

        // Both objects are detached from the stand by then, so neither is destroyed with it.
        if (thrownAnchor != null)
            Destroy(thrownAnchor.gameObject);
        else if (fullyAnchored)
            Destroy(PickupModel.gameObject);

        WorldManager.OnWorldOriginShiftEvent -= OnWorldShift;
    }
    /// <summary>
    /// True while a player carries this stand's anchor.
    /// </summary>
    public bool IsBusy()
    {
        return anchor_Throwable != null;
    }
    public void OnThrowableThrow(Anchor thrownAnchor)
    {
        // While the anchor is out, the block cannot be removed and gives back no item.
        block.itemToReturnOnDestroy = null;
        block.canBeRemoved = false;
        this.thrownAnchor = thrownAnchor;
        this.thrownAnchor.SetReciever(transform);
        // Unparented so the anchor flies freely. OnWorldShift shifts it by hand from then on.
        this.thrownAnchor.transform.SetParent(null);
        HasThrownAnchor = true;
        playerNetwork.Animator.anim.SetBool("HookThrow", false);
        playerNetwork.Animator.anim.SetBool("HookInHand", false);
        if (playerNetwork.IsLocalPlayer)
        {
            // The local player's hands are emptied at once, and their previous item comes back
            // after half a second.
            playerNetwork.PlayerItemManager.SelectUsable(null);

            StartCoroutine(ReselectItem(.5f));
        }
    }
    /// <summary>
    /// Each reference is null-checked because the player or their components may be gone by the
    /// time the delay ends.
    /// </summary>
    IEnumerator ReselectItem(float timeDelay)
    {
        yield return new WaitForSeconds(timeDelay);

        if (playerNetwork != null)
        {
            if (playerNetwork.PlayerItemManager != null)
            {
                playerNetwork.PlayerItemManager.SelectUsable(previousItemInHand);
            }
            if (playerNetwork.Inventory != null)
            {
                playerNetwork.Inventory.hotbar.ReselectCurrentSlot();
            }
            if (playerNetwork.IsLocalPlayer)
            {
                // Clears the static busy flag set in ConnectStandWithThrowable.
                PlayerItemManager.IsBusy = false;
            }
        }
    }
    public void OnAnchorHit()
    {
        // Runs only on the host and only once. Later calls find fullyAnchored already set.
        if (!FullyAnchored && Dravelin_Network.IsHost)
        {
            // Made kinematic so the anchor stays fixed on the seabed.
            thrownAnchor.GetComponent<Rigidbody>().isKinematic = true;
            fullyAnchored = true;
            // The pose is broadcast before the raft registration. Receivers apply it to
            // pickupModel and register that with their own raft.
            network.RPC(new Message_ThrowableStandCreate(Messages.ThrowableStandCreate, this, thrownAnchor.transform), 
                Target.Other, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
            raft.AddAnchor(thrownAnchor.transform, true, gameObject);
        }
    }
    public void DestroyStand()
    {
        // Removes the whole block containing this stand through the networked block removal.
        BlockCreator.RemoveBlockNetwork(GetComponentInParent<Block>());
    }
    public bool ConnectStandWithThrowable(Network_Player player)
    {
        // Returns false when the same player is already linked, or when anyone else holds the
        // anchor.
        if (playerNetwork == player)
            return false;

        // Can't store more than one.
        if (IsConnected())
            return false;

        block.canBeRemoved = false;
        // The stored model is hidden because the player is now holding the anchor.
        pickupModel.SetActive(false);

        anchor_Throwable = player.GetComponentInChildren<Anchor_Throwable>();
        // Sets the back-reference that IsConnected checks.
        anchor_Throwable.anchor_stand = this;

        playerNetwork = player;
        playerNetwork.Animator.SetAnimation(PlayerAnimation.Index_2_Hook, false);

        if (player.IsLocalPlayer)
        {
            // Only the local player's item selection and busy flag change; remote players get only
            // the animation.
            previousItemInHand = playerNetwork.PlayerItemManager.useItemController.GetCurrentItemInHand();
            playerNetwork.PlayerItemManager.SelectUsable(usableItemOnPickup);
            playerNetwork.Animator.anim.SetBool("HookInHand", true);
            PlayerItemManager.IsBusy = true;
        }

        return true;
    }
    public void DisconnectThrowableWithStand()
    {
        // Does nothing when no player is connected, which makes calling it from OnDestroy
        // harmless.
        if (!IsConnected())
            return;

        if(block != null)
        {
            block.canBeRemoved = true;
        }
        anchor_Throwable.anchor_stand = null;
        pickupModel.SetActive(true);

        if(playerNetwork.IsLocalPlayer)
        {
            playerNetwork.Animator.anim.SetBool("HookInHand", false);
            playerNetwork.PlayerItemManager.SelectUsable(previousItemInHand);
            PlayerItemManager.IsBusy = false;
        }

        // Resets and hides the rope. Update re-enables it only once the anchor has settled.
        rope.ResetParent();
        rope.gameObject.SetActive(false);
        playerNetwork = null;
        anchor_Throwable = null;
    }
    public Transform GetThrownAnchor()
    {
        // Peers that settled by message have no thrownAnchor, so they get the pickup model. In
        // every other case thrownAnchor must be set.
        if (FullyAnchored && thrownAnchor == null)
            return PickupModel.transform;
        return thrownAnchor.transform;
    }
    private bool IsConnected()
    {
        if (anchor_Throwable == null)
            return false;
        // Both links are needed. A player's Anchor_Throwable that has moved on to another stand no
        // longer counts as connected here.
        return anchor_Throwable.anchor_stand == this;
    }
    private void OnWorldShift(Vector3 shift)
    {
        // Detached anchor objects do not move with a parent, so they are shifted against the
        // world-origin move.
        if (thrownAnchor != null)
            thrownAnchor.transform.position -= shift;
        else if (FullyAnchored)
            PickupModel.transform.position -= shift;
    }

    #region Network
    public override RGD Serialize_Save()
    {
        return new RGD_AnchorThrowable(RGDType.Block_AnchorThrowable, GetComponent<Block>(), this);
    }
    public override void Serialize_Create()
    {
        // Newly joining peers get the settled pose, taken from whichever transform marks it on
        // this peer.
        if (HasThrownAnchor && FullyAnchored)
        {
            AddMessage(new Message_ThrowableStandCreate(Messages.ThrowableStandCreate, this, thrownAnchor == null ? PickupModel.transform : thrownAnchor.transform));
        }
        if(IsConnected())
        {
            // Also tells newly joining peers which player, by Steam ID, is carrying the anchor.
            AddMessage(new Message_NetworkBehaviour_SteamID(Messages.ConnectThrowableAnchorStand, this, network.GetIDFromPlayer(playerNetwork)));
        }
    }
    public override bool Deserialize(Message_NetworkBehaviour msg, Steamworks.CSteamID remoteID)
    {
        switch (msg.type)
        {
            case Messages.ThrowableStandCreateInAir:
                // While the anchor is in flight, the stored model and the rope are hidden.
                pickupModel.SetActive(false);
                rope.gameObject.SetActive(false);
                return false;

            case Messages.ThrowableStandCreate:
                // Any local thrown anchor is discarded; the pickup model marks the resting place
                // from now on.
                if (thrownAnchor != null)
                    Destroy(thrownAnchor.gameObject);
                Message_ThrowableStandCreate tmsg = (Message_ThrowableStandCreate)msg;
                pickupModel.SetActive(true);
                // Detached from the stand so it can sit at the world pose that was sent.
                pickupModel.transform.SetParent(null);
                pickupModel.transform.position = tmsg.Position;
                pickupModel.transform.eulerAngles = tmsg.Rotation;
                fullyAnchored = true;
                rope.SetPosition(0, ropeConnectionTransform);
                rope.SetPosition(1, pickupModel.transform);
                // Fetched here if still null before the anchor is registered with the raft.
                if (raft == null)
                    raft = ComponentManager<Raft>.Value;
                raft.AddAnchor(pickupModel.transform, true, gameObject);
                return false;

            case Messages.ConnectThrowableAnchorStand:
                Message_NetworkBehaviour_SteamID stmsg = (Message_NetworkBehaviour_SteamID)msg;
                // Returns whatever ConnectStandWithThrowable reports.
                return ConnectStandWithThrowable(network.GetPlayerFromID(stmsg.SteamID));

            case Messages.DisconnectThrowableAnchorStand:
                DisconnectThrowableWithStand();
                return true;
        }
        return false;
    }
    #endregion
}

#region Network Messages

/// <summary>
/// Carries a settled throwable anchor's pose. Position and euler rotation are held as six floats
/// and rebuilt into Vector3s by the properties.
/// </summary>
[System.Serializable]
public class Message_ThrowableStandCreate : Message_NetworkBehaviour
{
    // positional
    float xPos;
    float yPos;
    float zPos;
    // rotation
    float xRot;
    float yRot;
    float zRot;

    public Message_ThrowableStandCreate(Messages type, MonoBehaviour_Network behaviour, Transform anchor) : base(type, behaviour)
    {
        Position = anchor.position;
        Rotation = anchor.eulerAngles;
    }
    public Vector3 Position { get => new Vector3(xPos, yPos, zPos); set { xPos = value.x; yPos = value.y; zPos = value.z; } }
    public Vector3 Rotation { get => new Vector3(xRot, yRot, zRot); set { xRot = value.x; yRot = value.y; zRot = value.z; } }
}


#endregion
