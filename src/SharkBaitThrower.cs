/*
 * Drives shark bait through a sibling Throwable. Awake subscribes to the throw and water-hit
 * events, and Update starts the throw animation on the local player's left click. OnThrow clears
 * that animation flag and notifies other peers; on the host, the bait first gets a fresh object
 * index and is added to the placed blocks. OnHitWater hands the bait to the water, spawns a fresh
 * bait as the new throwable object, and has the local player use up one item from the selected hot
 * slot.
 */
using UnityEngine;

[RequireComponent(typeof(Throwable))]
public class SharkBaitThrower : MonoBehaviour
{
    [SerializeField] private Item_Base sharkbaitItem;
    [SerializeField] private SharkBait sharkBaitPrefab;
    [SerializeField] private ParticleSystem waterSplash;

    private Throwable throwable;
    private PlayerInventory inventory;

    [HideInInspector] public SharkBait currentSharkBait;

    private PlayerAnimator playerAnimator;
    private Network_Player playerNetwork;

    private void Awake()
    {
        throwable = GetComponent<Throwable>();

        throwable.SubscribeToThrowEvent(OnThrow);
        throwable.SubscribeToWaterHitEvent(OnHitWater);

        if (throwable != null)
            currentSharkBait = throwable.throwableObject.GetComponent<SharkBait>();
    }

    void Start()
    {
        playerNetwork = GetComponentInParent<Network_Player>();
        playerAnimator = playerNetwork.Animator;

        playerNetwork.PlayerItemManager.useItemController.OnSelectItem += OnSelectItem;
        playerNetwork.PlayerItemManager.useItemController.OnDeselectItem += OnDeSelectItem;
    }

    void Update()
    {
        // The throwable is disabled whenever the bait object is inactive, which also blocks the
        // throw input below.
        throwable.enabled = throwable.throwableObject.gameObject.activeInHierarchy;

        if (playerNetwork.IsLocalPlayer && throwable.CanThrow && throwable.enabled && CanvasHelper.ActiveMenu == MenuType.None)
            if (MyInput.GetButtonDown("LMB"))
                playerNetwork.Animator.anim.SetBool("HookThrow", true);

        // Remote copies in flight check for water hits themselves, since they get no local throw
        // events.
        if(!playerNetwork.IsLocalPlayer && !throwable.InWater && !throwable.InHand)
        {
            throwable.LookForWaterHitRemoteClient();
        }
    }

    public void OnSelectItem(Item_Base item)
    {
        // These callbacks can arrive before Start has found the player, so the player is looked up
        // on demand.
        if (playerNetwork == null)
        {
            playerNetwork = GetComponentInParent<Network_Player>();
        }
            
        // Only the bait item, matched by UniqueIndex, toggles the in-hand animation.
        if (item.UniqueIndex == sharkbaitItem.UniqueIndex)
        {
            playerNetwork.Animator.anim.SetBool("HookInHand", true);
        }
    }

    public void OnDeSelectItem(Item_Base item)
    {
        if (playerNetwork == null)
        {
            playerNetwork = GetComponentInParent<Network_Player>();
        }

        if (item.UniqueIndex == sharkbaitItem.UniqueIndex)
        {
            playerNetwork.Animator.anim.SetBool("HookInHand", false);
        }
    }

    void OnThrow()
    {
        playerAnimator.anim.SetBool("HookThrow", false);

        if (playerNetwork.IsLocalPlayer)
        {
            Message_SharkBait msg = new Message_SharkBait(Messages.Shark_Bait, playerNetwork);

            if (Dravelin_Network.IsHost)
            {
                // Only the host assigns the object index; a client sends the message without one.
                currentSharkBait.ObjectIndex = SaveAndLoad.GetUniqueObjectIndex();
                msg.sharkBaitObjectIndex = currentSharkBait.ObjectIndex;
                BlockCreator.GetPlacedBlocks().Add(currentSharkBait);

                playerNetwork.Network.RPC(msg, Target.Other, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
            }
            else
            {
                playerNetwork.SendP2P(msg, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
            }
        }
    }

    void OnHitWater()
    {
        currentSharkBait.OnHitWater();

        waterSplash.transform.eulerAngles = Vector3.zero;
        waterSplash.transform.position = currentSharkBait.transform.position;
        waterSplash.Play();

        // Clearing the reference is what lets CreateNewThrowable spawn a replacement; it does
        // nothing while a bait is still assigned.
        currentSharkBait = null;
        CreateNewThrowable();

        if (playerNetwork.IsLocalPlayer)
            playerNetwork.Inventory.RemoveSelectedHotSlotItem(1);

    }

    void CreateNewThrowable()
    {
        if (currentSharkBait == null)
        {
            // The new bait is a child of this object at its position. Its float, transform and
            // rigidbody are wired into the throwable before PickupThrowable runs.
            SharkBait newThrowObject = Object.Instantiate(sharkBaitPrefab, transform.position, Quaternion.identity, transform);
            throwable.waterFloat = newThrowObject.transform.GetComponent<WaterFloatDravelin2>();

            throwable.throwableObject = newThrowObject.transform;
            throwable.throwableObjectBody = newThrowObject.transform.GetComponent<Rigidbody>();

            throwable.CanThrow = true;
            throwable.PickupThrowable(false);
            currentSharkBait = newThrowObject;
        }
    }
}

[System.Serializable]
public class Message_SharkBait : Message_NetworkBehaviour
{
    public Message_SharkBait(Messages type, MonoBehaviour_Network behaviour) : base(type, behaviour) { }

    public uint sharkBaitObjectIndex;
}
