using Steamworks;
using UnityEngine;

/// <summary>
/// The player's hub: its Steam ID, the components others reach through it, and its network
/// messages. The local player ticks its movement to the others; every copy applies the messages
/// sent about it.
/// </summary>
public class Network_Player : MonoBehaviour_NetworkTick
{
    public CSteamID steamID;
    public CharacterModelModifications currentModel;
    public Transform playerPivot;
    public Animator cameraBobAnimator;
    public Camera flightCamera;

    [SerializeField] private Camera playerCamera;
    [SerializeField] private PlayerAnimator animator;
    [SerializeField] private PlayerStats stats;
    [SerializeField] private PlayerItemManager playerItemManager;
    [SerializeField] private PersonController controller;
    [SerializeField] private Player playerScript;
    [SerializeField] private PlayerNetworkManager playerNetworkManager;
    [SerializeField] private PlayerEquipment playerEquipment;
    [SerializeField] private RessurectComponent ressurectComponent;
    [SerializeField] private BedComponent bedComponent;
    [SerializeField] private BlockCreator blockCreator;
    [SerializeField] private PlantManager plantManager;
    [SerializeField] private CookingStandManager cookingStandManager;
    [SerializeField] private StorageManager storageManager;
    [SerializeField] private Pickup pickupScript;

    private RGD_Settings_Character characterSettings;
    private MonoBehaviour_Network[] registeredBehaviours;

    public Dravelin_Network Network { get; set; }
    public PlayerInventory Inventory { get; set; }
    public bool IsLocalPlayer => Network != null && steamID == Network.LocalSteamID;

    public Camera Camera => Find(ref playerCamera);
    public Transform CameraTransform => Camera.transform;
    public PlayerAnimator Animator => Find(ref animator);
    public PlayerStats Stats => Find(ref stats);
    public PlayerItemManager PlayerItemManager => Find(ref playerItemManager);
    public PersonController Controller => Find(ref controller);
    public Player PlayerScript => Find(ref playerScript);
    public PlayerNetworkManager PlayerNetworkManager => Find(ref playerNetworkManager);
    public RessurectComponent RessurectComponent => Find(ref ressurectComponent);
    public BedComponent BedComponent => Find(ref bedComponent);
    public BlockCreator BlockCreator => Find(ref blockCreator);
    public PlantManager PlantManager => Find(ref plantManager);
    public CookingStandManager CookingStandManager => Find(ref cookingStandManager);
    public StorageManager StorageManager => Find(ref storageManager);
    public Pickup PickupScript => Find(ref pickupScript);

    /// <summary>
    /// The player's network behaviours in a fixed order; they take consecutive indices from the
    /// player's own.
    /// </summary>
    private MonoBehaviour_Network[] Behaviours => new MonoBehaviour_Network[] { this, BlockCreator, PlantManager, CookingStandManager, StorageManager, PlayerNetworkManager };

    private T Find<T>(ref T component) where T : Component
    {
        if (component == null)
            component = GetComponentInChildren<T>(true);
        return component;
    }

    private void Start()
    {
        WorldManager.OnWorldOriginShiftEvent += OnWorldShift;
    }

    private void Update()
    {
        if (IsLocalPlayer)
            UpdateNetworkTick();
    }

    private void OnDestroy()
    {
        WorldManager.OnWorldOriginShiftEvent -= OnWorldShift;
        if (registeredBehaviours != null)
        {
            foreach (MonoBehaviour_Network behaviour in registeredBehaviours)
                NetworkUpdateManager.RemoveBehaviour(behaviour);
        }
        Network_Host_Entities.RemoveNetworkEntity(stats);
    }

    /// <summary>
    /// Called by the network right after the player is made.
    /// </summary>
    public void OnPlayerCreated(Dravelin_Network network, CSteamID steamID, RGD_Settings_Character characterSettings)
    {
        Network = network;
        this.steamID = steamID;
        this.characterSettings = characterSettings;

        if (IsLocalPlayer)
            ComponentManager<Network_Player>.Value = this;
        else
            Camera.enabled = false; // only the local player's camera sees and picks what the mouse is over

        if (!Dravelin_Network.IsHost)
            return;

        // The host's own player waits for the world, so its indices come after the loaded ones.
        if (IsLocalPlayer)
            Dravelin_Network.OnWorldReceived += SetIndexHost;
        else
            SetIndexHost();
    }

    private void SetIndexHost()
    {
        Dravelin_Network.OnWorldReceived -= SetIndexHost;

        foreach (MonoBehaviour_Network behaviour in Behaviours)
            NetworkUpdateManager.SetIndexForBehaviour(behaviour);
        Register();
    }

    /// <summary>
    /// Gives the player and its behaviours the indices the host chose: objectIndex and
    /// behaviourIndex for the player, the next ones for the behaviours in order.
    /// </summary>
    public void SetIndexRemotePlayer(uint objectIndex, uint behaviourIndex)
    {
        MonoBehaviour_Network[] behaviours = Behaviours;
        for (int i = 0; i < behaviours.Length; i++)
        {
            behaviours[i].ObjectIndex = objectIndex + (uint)i;
            behaviours[i].BehaviourIndex = behaviourIndex + (uint)i;
        }
        Register();
    }

    private void Register()
    {
        registeredBehaviours = Behaviours;
        foreach (MonoBehaviour_Network behaviour in registeredBehaviours)
            NetworkUpdateManager.AddBehaviour(behaviour);

        // The stats are the player's damageable entity and share its object index.
        Stats.ObjectIndex = ObjectIndex;
    }

    /// <summary>
    /// Puts the player on the raft: above the foundation nearest the raft's centre, clear of blocks.
    /// </summary>
    public void SetToValidSpawnPoint()
    {
        Transform pivot = SingletonGeneric<GameManager>.Singleton.lockedPivot;
        Block foundation = BlockCreator.ClosestFoundationToPosition(pivot.position);

        transform.SetParent(pivot);
        transform.position = (foundation != null ? foundation.transform.position : pivot.position) + Vector3.up;
        PlayerScript.MakeUnStuck();
    }

    /// <summary>
    /// A player with no parent (in the sea, in the air, on an island) is in world space and is shifted with the
    /// origin, the remote copies' lerp target too; on the raft he moves with it.
    /// </summary>
    private void OnWorldShift(Vector3 shift)
    {
        if (transform.parent != null)
            return;
        transform.position -= shift;
        Controller.SetNetworkPosition(transform.position);
    }

    public void SendP2P(Message message, EP2PSend sendType, NetworkChannel channel)
    {
        Network.SendP2P(Network.HostID, message, sendType, channel);
    }

    public override void Serialize_Create()
    {
        AddMessage(new Message_Player_Create(Messages.CreatePlayer, this, steamID, characterSettings, PlayerScript.IsDead));
        AddMessage(new Message_Equipment_Create(Messages.Equipment_Create, this, Find(ref playerEquipment)));
    }

    public override void Serialize_Update()
    {
        AddMessage(new Message_Player_Update(Messages.Update, this));
    }

    /// <summary>
    /// Applies a message about this player. The return value tells the host whether to pass it on
    /// to the others; the sender then gets it back too, which is how a client's own request comes
    /// into effect.
    /// </summary>
    public override bool Deserialize(Message_NetworkBehaviour msg, CSteamID remoteID)
    {
        switch (msg.type)
        {
            case Messages.Update:
                if (IsLocalPlayer)
                    return false;
                Message_Player_Update update = msg as Message_Player_Update;
                Controller.SetNetworkProperties(update);
                Animator.SetNetworkProperties(update);
                return true;

            case Messages.PlayerKilled:
                PlayerScript.Kill(!IsLocalPlayer);
                return true;

            case Messages.Respawn_Start:
                if (RessurectComponent.BeingCarried)
                    RessurectComponent.CarriedByPlayer.RessurectComponent.StopCarryingPlayer(false);
                PlayerScript.StartRespawn(BedManager.FindClosestBedToPlayer(this), true);
                return true;

            case Messages.Respawn_Complete:
                PlayerScript.OnRespawnComplete();
                return true;

            case Messages.RessurectComponent_StartCarry:
                return RessurectComponent.StartCarryingPlayer(Network.GetPlayerFromID((msg as Message_NetworkBehaviour_SteamID).SteamID));

            case Messages.RessurectComponent_StopCarry:
                RessurectComponent.StopCarryingPlayer(true);
                return true;

            case Messages.RessurectComponent_PlaceInBed:
                return RessurectComponent.PlaceInBed(BedManager.GetBedFromIndex((msg as Message_Bed_Enter).bedObjectIndex));

            case Messages.ItemManager_SelectItem:
                if (!IsLocalPlayer)
                {
                    int itemIndex = (msg as Message_SelectItem).itemIndex;
                    PlayerItemManager.SelectUsable(itemIndex < 0 ? null : ItemManager.GetItemByIndex(itemIndex));
                }
                return true;

            case Messages.Consume:
                if (!IsLocalPlayer)
                    Stats.Consume(ItemManager.GetItemByIndex((msg as Message_SelectItem).itemIndex));
                return true;

            case Messages.ThrowableThrow:
                if (!IsLocalPlayer)
                    GetComponentInChildren<Throwable>().Throw((msg as Message_Throw).Force);
                return true;

            case Messages.Bed_Enter:
                BedComponent.EnterBed(BedManager.GetBedFromIndex((msg as Message_Bed_Enter).bedObjectIndex));
                return true;

            case Messages.Bed_Exit:
                BedComponent.StopSleep();
                return true;

            case Messages.Equipment_Create:
                Find(ref playerEquipment).HandleCreateMessage(msg as Message_Equipment_Create);
                return false;

            case Messages.Equipment_Equip:
                return Find(ref playerEquipment).EquipItemNetwork((msg as Message_Equipment).equipmentIndex);

            case Messages.Equipment_UnEquip:
                return Find(ref playerEquipment).UnEquipItemNetwork((msg as Message_Equipment).equipmentIndex);

            case Messages.Axe_RemoveBlock:
                return GetComponentInChildren<Axe>(true).DestroyBlock(BlockCreator.GetBlockByObjectIndex((msg as Message_BlockCreator_RemoveBlock).blockObjectIndex));

            case Messages.AxeHit:
                Message_AxeHit axeHit = msg as Message_AxeHit;
                if (axeHit.treeObjectIndex >= 0)
                {
                    // Every peer takes the same yield from the tree; only the chopper gets the items.
                    PickupItem_Networked treePickup = PickupObjectManager.GetTrackedItemFromIndex((uint)axeHit.treeObjectIndex);
                    Tree tree = treePickup != null ? treePickup.GetComponent<Tree>() : null;
                    if (tree != null)
                        tree.Harvest(IsLocalPlayer ? Inventory : null);
                }
                GetComponentInChildren<Axe>(true).PlayEffect(transform.parent, axeHit.HitPoint, axeHit.HitNormal);
                return true;

            case Messages.Bow_Shoot:
                return GetComponentInChildren<Bow>(true).Shoot(msg as Message_NetworkBehaviour_Physics_Initialize);

            case Messages.BeachBall_Initialize:
                return GetComponentInChildren<BeachBallThrower>(true).Throw(msg as Message_NetworkBehaviour_Physics_Initialize);

            case Messages.Arrow_Hit:
                if (IsLocalPlayer)
                    return false;
                Message_Arrow_Hit arrowHit = msg as Message_Arrow_Hit;
                PickupItem_Networked arrowPickup = PickupObjectManager.GetTrackedItemFromIndex(arrowHit.arrowObjectIndex);
                Arrow arrow = arrowPickup != null ? arrowPickup.GetComponentInParent<Arrow>() : null;
                if (arrow == null)
                    return false;
                arrow.HandleHit(arrowHit);
                return true;

            case Messages.Paddle:
                Message_Paddle paddle = msg as Message_Paddle;
                GetComponentInChildren<Paddle>(true).PaddlePaddle(paddle.Position, paddle.Direction, paddle.paddleForce);
                return true;

            case Messages.PaintBlock:
                Message_PaintBlock paint = msg as Message_PaintBlock;
                ColorValue color = System.Array.Find(ColorPicker.Colors, c => c.uniqueColorIndex == paint.uniqueColorIndex);
                return GetComponentInChildren<PaintBrush>(true).PaintBlock(BlockCreator.GetBlockByObjectIndex(paint.blockObjectIndex), color, false);

            case Messages.Shark_Bait:
                // The bait in flight gets its object index from the host and counts as a placed block.
                Message_SharkBait sharkBait = msg as Message_SharkBait;
                SharkBait bait = GetComponentInChildren<SharkBaitThrower>(true).currentSharkBait;
                if (bait == null)
                    return false;
                if (Dravelin_Network.IsHost)
                    sharkBait.sharkBaitObjectIndex = SaveAndLoad.GetUniqueObjectIndex();
                bait.ObjectIndex = sharkBait.sharkBaitObjectIndex;
                BlockCreator.GetPlacedBlocks().Add(bait);
                return true;

            case Messages.TextWriter_Write:
                Message_TextWriter_Write write = msg as Message_TextWriter_Write;
                TextWriterObject sign = ComponentManager<Network_Host>.Value.textWriterManager.GetTextWriterObjectFromObjectIndex(write.blockObjectIndex);
                if (sign == null)
                    return false;
                if (!IsLocalPlayer)
                    sign.SetText(write.text);
                return true;
        }

        return false;
    }
}
