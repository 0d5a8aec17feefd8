/*
 * Lets the local player remove non-placeable blocks by holding the mouse button on them, and chop
 * trees on each swing hit. Both actions follow one network pattern: the host applies the change
 * itself and relays it with an RPC, while a client only sends the message. Update tracks the block
 * under the cursor in currentBlockToRemove and chopTimer, drives the load circle, and removes the
 * block through DestroyBlock once enough time has passed. OnAxeHit raycasts once per swing,
 * charges durability, harvests a tree on the host, and plays the shared particle and sound effect.
 */
using UnityEngine;
using Sirenix.OdinInspector;
using Steamworks;
using FMODUnity;
public class Axe : MonoBehaviour
{
    public AxeMode mode;
    public LayerMask hitmask;
    [SerializeField] ParticleController woodParticles;
    [SerializeField] PlantManager plantManager = null;
    PlayerAnimator playerAnimator;
    Network_Player playerNetwork;
    PlayerInventory playerInventory;
    CanvasHelper canvas;
    /// <summary>
    /// Seconds the button has been held on currentBlockToRemove; switching to another block resets
    /// it.
    /// </summary>
    float chopTimer;
    Block currentBlockToRemove;
    Tree currentTreeToChop;
    RaycastHit chopHitPoint;
    /// <summary>
    /// Seconds needed to remove a block outside Creative mode, where 0.25 is used instead.
    /// </summary>
    public float chopBlockTime = 2;

    [SerializeField]
    private StudioEventEmitter axeSoundEmitter;

    [Title("FMOD")]
    [EventRef, SerializeField]
    private string eventRef_swing;

    // Use this for initialization
    void Start()
    {
        canvas = ComponentManager<CanvasHelper>.Value;
        playerNetwork = GetComponentInParent<Network_Player>();
        playerAnimator = playerNetwork.Animator;
        playerInventory = ComponentManager<PlayerInventory>.Value;
        // Detaches the particle root from the axe so it stays free until PlayEffect parents it at
        // a hit location.
        woodParticles.particleParent.parent = null;
    }

    // Update is called once per frame
    void Update()
    {
        //die axt kann nur verwendet werden, wenn kein anderes Menü geöffnet ist
        if (CanvasHelper.ActiveMenu != MenuType.None || !playerNetwork.IsLocalPlayer)
            return;

        if (MyInput.GetButton("LMB"))
        {
            if (Helper.HitAtCursor(out chopHitPoint, 5f, hitmask))
            {

                Block block = chopHitPoint.transform.GetComponentInParent<Block>();
                // Tree hits are left to OnAxeHit, so they neither advance nor reset the block
                // timer here.
                if (chopHitPoint.transform.tag != "Tree")
                {
                    if (block != null && !block.buildableItem.settings_buildable.Placeable)
                    {
                        chopTimer += Time.deltaTime;
                        // The timer has already been advanced before this check, so a new target,
                        // or one cleared by DestroyBlock, starts again from zero.
                        if (block != currentBlockToRemove || currentBlockToRemove == null)
                        {
                            chopTimer = 0;
                            currentBlockToRemove = block;
                        }
                        float chopTime = GameManager.GameMode == GameMode.Creative ? 0.25f : chopBlockTime;
                        if (chopTimer >= chopTime)
                        {
                            // Subtracting keeps the overflow: with chopTime 2, a timer of 2.01
                            // removes the block and leaves 0.01.
                            chopTimer -= chopTime;
                            Message_BlockCreator_RemoveBlock message = new Message_BlockCreator_RemoveBlock(Messages.Axe_RemoveBlock, playerNetwork, currentBlockToRemove);
                            // The host tells the other peers and removes the block itself; a
                            // client only sends the request to the host.
                            if (Dravelin_Network.IsHost)
                            {
                                playerNetwork.Network.RPC(message, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                                DestroyBlock(currentBlockToRemove);
                            }
                            else
                            {
                                playerNetwork.SendP2P(message, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                            }
                        }
                        canvas.SetLoadCircle(chopTimer > 0);
                        canvas.SetLoadCircle(chopTimer / chopTime);
                    }
                    else
                    {
                        chopTimer = 0;
                        currentBlockToRemove = null;
                        canvas.SetLoadCircle(false);
                    }
                }
            }
            else
            {
                chopTimer = 0;
                canvas.SetLoadCircle(false);
            }
        }
        else if (currentBlockToRemove != null)
        {
            currentBlockToRemove = null;
            canvas.SetLoadCircle(false);
        }

    }

    public void OnAxeStart()
    {
        RuntimeManager.PlayOneShotAttached(eventRef_swing, gameObject);
    }

    public void OnAxeHit()
    {
        if (!playerNetwork.IsLocalPlayer)
        {
            return;
        }
        currentTreeToChop = null;

        // A miss returns before any message, durability loss or effect.
        if (Helper.HitAtCursor(out chopHitPoint, 5f, hitmask))
        {
            if (chopHitPoint.transform.tag == "Tree")
            {
                Tree tree = chopHitPoint.transform.GetComponentInParent<Tree>();
                if (tree != null && !tree.Depleted)
                {
                    currentTreeToChop = tree;
                }
            }
        }
        else
        {
            return;
        }

        // treeObjectIndex stays -1 unless a tree that is not depleted was hit, and only the host
        // harvests it directly.
        Message_AxeHit message = new Message_AxeHit(Messages.AxeHit, playerNetwork, playerNetwork.steamID); ;
        if (currentTreeToChop != null)
        {
            message.treeObjectIndex = (int)currentTreeToChop.PickupNetwork.ObjectIndex;
            if (Dravelin_Network.IsHost)
            {
                currentTreeToChop.Harvest(playerInventory);
            }
        }

        message.HitPoint = chopHitPoint.point;
        message.HitNormal = chopHitPoint.normal;
        // Every hit that lands, whether on a tree or not, costs one durability from the hot slot.
        playerNetwork.Inventory.RemoveDurabillityFromHotSlot(1);

        if (Dravelin_Network.IsHost)
        {
            playerNetwork.Network.RPC(message, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
            // Only the host plays the effect here, under the player's parent transform; a client
            // sends the hit and plays nothing in this method.
            PlayEffect(playerNetwork.transform.parent, message.HitPoint, message.HitNormal);
        }
        else
        {
            playerNetwork.SendP2P(message, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
        }

        currentTreeToChop = null;

        if (mode == AxeMode.Chopping)
            mode = AxeMode.None;
    }

    public void OnDeSelect()
    {
        if (canvas != null)
            canvas.SetLoadCircle(false);
    }

    /// <summary>
    /// Returns false only for a null block. Only the local player gets the items back and raises
    /// the removal stat, while every peer removes the block and clears the current target.
    /// </summary>
    public bool DestroyBlock(Block block)
    {
        if (block == null)
            return false;
        // Filled here when Start has not yet run.
        if (playerInventory == null)
            playerInventory = ComponentManager<PlayerInventory>.Value;

        if (playerNetwork.IsLocalPlayer)
        {
            RemovePlaceables.ReturnItemsFromBlock(block, playerNetwork);
            AchievementHandler.SetStat(StatType.stat_build_removeCount, AchievementHandler.Stat_build_removeCount += 1);
        }
        BlockCreator.RemoveBlock(block);
        currentBlockToRemove = null;
        return true;
    }

    /// <summary>
    /// Moves the one particle object and the one sound emitter under effectParent at the hit point,
    /// so every hit reuses the same two objects.
    /// </summary>
    public void PlayEffect(Transform effectParent, Vector3 position, Vector3 normalRotation)
    {
        //particles play
        if (woodParticles != null)
        {
            woodParticles.particleParent.SetParent(effectParent);
            woodParticles.SetPosition(position);
            woodParticles.SetLookRotation(normalRotation);
            woodParticles.PlayParticles();
        }
        if (axeSoundEmitter != null)
        {
            //sound play
            axeSoundEmitter.transform.SetParent(effectParent);
            axeSoundEmitter.transform.position = position;
            axeSoundEmitter.Play();
        }
    }
}

[System.Serializable]
public class Message_AxeHit : Message_NetworkBehaviour_SteamID
{
    /// <summary>
    /// Carries the hit point and normal as six plain floats; each property getter builds a new
    /// Vector3 from them.
    /// </summary>
    public Message_AxeHit(Messages type, MonoBehaviour_Network behaviour, Steamworks.CSteamID playerID) : base(type, behaviour, playerID)
    {
    }

    public Vector3 HitPoint
    {
        get
        {
            return new Vector3(posX, posY, posZ);
        }
        set
        {
            posX = value.x;
            posY = value.y;
            posZ = value.z;
        }
    }

    public Vector3 HitNormal
    {
        get
        {
            return new Vector3(rotX, rotY, rotZ);
        }
        set
        {
            rotX = value.x;
            rotY = value.y;
            rotZ = value.z;
        }
    }

    float posX, posY, posZ;
    float rotX, rotY, rotZ;
    public int treeObjectIndex = -1;

}
