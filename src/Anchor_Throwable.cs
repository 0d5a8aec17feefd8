/*
 * Lets the local player pick up an anchor from a stand, throw it, and remove a fully anchored
 * stand by holding the interact button. Awake hooks OnThrow into the Throwable's throw event, and
 * Start finds the owning Network_Player that Update depends on. Each frame Update raycasts at the
 * cursor to show pick-up or remove prompts. A pick-up goes through the network: the host
 * broadcasts the connect message and connects the stand itself, while other players only send the
 * message. After a throw, OnThrow hands the thrown anchor to the stand, clears anchor_stand and
 * spawns a fresh kinematic anchor in hand.
 */
using UnityEngine;

public class Anchor_Throwable : MonoBehaviour
{
    /// <summary>
    /// The stand the player is carrying an anchor from. While it is set, PlayerItemManager stays
    /// busy every frame; OnThrow clears it.
    /// </summary>
    public Anchor_Throwable_Stand anchor_stand;
    
    [SerializeField]
    private Anchor anchorPrefab;
    public Transform anchorParent;
    public Throwable throwable;

    private PlayerAnimator playerAnimator;
    private Network_Player playerNetwork;
    private CanvasHelper canvas;
    /// <summary>
    /// Seconds the interact button has been held on a fully anchored stand. It resets to 0 when
    /// removal fires, when the button is released, or when the cursor leaves the stand.
    /// </summary>
    float holdRemoveValue;

    #region MonoBehaviour Functions
    void Awake()
    {
        // With no Throwable assigned, OnThrow is never subscribed.
        if (this.throwable != null)
        {
            this.throwable.setThrowableToSurface = false;
            this.throwable.SubscribeToThrowEvent(this.OnThrow);
        }
    }

    // Use this for initialization
    void Start()
    {
        canvas = ComponentManager<CanvasHelper>.Value;
        // Requires a Network_Player on this object or a parent, because Update and OnThrow use the
        // references set here.
        playerNetwork = this.GetComponentInParent<Network_Player>();
        playerAnimator = playerNetwork.Animator;
    }

    private void OnDestroy()
    {
        // Releases the stand if this object is destroyed while still carrying from it.
        if (this.anchor_stand != null)
            this.anchor_stand.DisconnectThrowableWithStand();
    }

    // Update is called once per frame
    void Update()
    {
        // Only the local player's copy reads input and drives prompts.
        if (!playerNetwork.IsLocalPlayer)
            return;

        if (this.anchor_stand != null)
        {
            PlayerItemManager.IsBusy = true;
        }
        else if (CanvasHelper.ActiveMenu == MenuType.None && !PlayerItemManager.IsBusy)
        {
            if (Helper.HitAtCursor(out RaycastHit hit, Player.UseDistance, LayerMasks.MASK_Item) && hit.transform.tag == "ThrowableAnchor")
            {
                Anchor_Throwable_Stand localStand = hit.transform.GetComponent<Anchor_Throwable_Stand>();
                if (localStand.FullyAnchored)
                {
                    canvas.displayTextManager.ShowText(Helper.GetTerm("Game/Remove"), MyInput.Keybinds["Interact"].MainKey, 0, true);

                    if (MyInput.GetButton("Interact"))
                    {
                        // Hold to remove. Frame time accumulates, so removal happens after about
                        // one second of continuous holding. Releasing or removing resets the timer.
                        holdRemoveValue += Time.deltaTime;
                        canvas.SetLoadCircle(holdRemoveValue);

                        if (holdRemoveValue >= 1f)
                        {
                            canvas.SetLoadCircle(false);
                            canvas.displayTextManager.HideDisplayTexts(0);
                            localStand.DestroyStand();
                            holdRemoveValue = 0f;
                        }
                    }
                    else if (holdRemoveValue > 0f)
                    {
                        canvas.SetLoadCircle(false);
                        holdRemoveValue = 0f;
                    }
                    
                }
                else if (this.anchor_stand == null && !localStand.IsBusy() && !localStand.HasThrownAnchor)
                {
                    canvas.displayTextManager.ShowText(Helper.GetTerm("Game/PickUp"), MyInput.Keybinds["Interact"].MainKey, 0, false);

                    if (MyInput.GetButtonDown("Interact"))
                    {
                        canvas.displayTextManager.HideDisplayTexts();

                        Message_NetworkBehaviour_SteamID msg = new Message_NetworkBehaviour_SteamID(Messages.ConnectThrowableAnchorStand, localStand, playerNetwork.Network.GetIDFromPlayer(playerNetwork));
                        // The host tells every other player and connects the stand locally, while
                        // a non-host only sends the message and does not connect here.
                        if (Dravelin_Network.IsHost)
                        {
                            playerNetwork.Network.RPC(msg, Target.Other, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                            localStand.ConnectStandWithThrowable(playerNetwork);
                        }
                        else
                            playerNetwork.SendP2P(msg, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                    }
                }
                else
                {
                    canvas.displayTextManager.HideDisplayTexts(0);
                }
            }
            else if (holdRemoveValue > 0f)
            {
                canvas.SetLoadCircle(false);
                holdRemoveValue = 0f;
            }
        }
    }

    void OnThrow()
    {
        this.playerAnimator.anim.SetBool("HookThrow", false);
        this.playerAnimator.anim.SetBool("HookInHand", false);

        if (this.anchor_stand == null)
            Debug.LogError("Anchor stand is null(missing)", this.gameObject);

        if (this.throwable == null)
            Debug.LogError("Throwable is null", this.gameObject);
        else if (this.throwable.throwableObject == null)
            Debug.LogError("Throwable object is null", this.gameObject);

        // The thrown object is handed to the stand before throwableObject is replaced below; with
        // the order swapped, the stand would get the new in-hand anchor instead.
        this.anchor_stand.OnThrowableThrow(this.throwable.throwableObject.GetComponent<Anchor>());
        this.anchor_stand = null;

        // A new anchor is spawned at the anchor parent and wired into the Throwable as its next
        // object, held kinematic in hand until thrown.
        Anchor anchor = Instantiate<Anchor>(this.anchorPrefab, this.anchorParent.position, Quaternion.identity, this.anchorParent);

        this.throwable.throwableObject = anchor.transform;
        this.throwable.throwableObjectBody = anchor.transform.GetComponent<Rigidbody>();
        this.throwable.waterFloat = anchor.transform.GetComponent<WaterFloatDravelin2>();
        this.throwable.CanThrow = true;

        this.throwable.throwableObjectBody.isKinematic = true;

        this.throwable.PickupThrowable(true);
        this.throwable.ResetCanThrow();
    }
    #endregion
}
