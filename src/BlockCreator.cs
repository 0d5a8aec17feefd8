/*
 * Runs the hammer build mode: each frame it ray-casts from the player's camera to find a build
 * quad, moves and tints a ghost copy of the selected block there, and on left click creates the
 * real block. The host builds straight away and broadcasts the placement; a client sends its ghost
 * to the host, and Deserialize replays it through CreateBlock. The placed-block list and the floor
 * and foundation counters are static, so every player's instance works on one shared raft. Removal
 * destroys the block, then keeps destroying blocks that are no longer stable. Health and removal
 * changes are relayed the same host/client way.
 */
using FMODUnity;
using Steamworks;
using Sirenix.OdinInspector;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

public class BlockCreator : MonoBehaviour_Network, SceneEventInterface
{
    #region Variables
    /// <summary>
    /// Invoked after a block is created, with the placing player and a flag that is true only for
    /// the starting foundations laid by CreateNewGameLayout; replicated creations skip it.
    /// </summary>
    public static Action<Block, Network_Player, bool> PlaceBlockCallStack;
    /// <summary>
    /// Invoked from DestroyBlock for every block destroyed, including blocks removed in the
    /// instability cascade.
    /// </summary>
    public static Action<Block> RemoveBlockCallStack;

    public static float BlockSize = 1.5f;
    /// <summary>
    /// Computed once when the class is first initialised, so assigning BlockSize later does not
    /// change this value (0.75 with the default 1.5).
    /// </summary>
    public static float HalfBlockSize = BlockSize / 2f;
    public static float FullFloorHeight = 2.42f;
    public static float HalfFloorHeight = FullFloorHeight / 2f;
    /// <summary>
    /// Highest local Y of any created block; CreateBlock raises it and derives FloorCount from it,
    /// and a scene Load resets it to 1.
    /// </summary>
    public static float MaxHeight;
    public static int FloorCount;
    public static int FoundationCount;

    /// <summary>
    /// Shared by all player instances. Destroyed blocks can remain as null entries until
    /// RemoveBlock sweeps them out, so readers skip nulls.
    /// </summary>
    private static List<Block> placedBlocks = new List<Block>();
    /// <summary>
    /// Filled once from ItemManager by the first instance whose Start finds it empty, then reused.
    /// </summary>
    private static List<Item_Base> buildableItems = new List<Item_Base>();

    /// <summary>
    /// Mirrors whether the selected item is placeable. Update sets it while a ghost exists, and
    /// OnDisable clears it.
    /// </summary>
    [HideInInspector] public bool aimingWithPlaceable;

    [SerializeField] private Material ghostMaterialRed;
    [SerializeField] private Material ghostMaterialGreen;

    [SerializeField]
    [EventRef]
    [Title("FMOD")]
    private string eventRef_createBlock;

    [SerializeField]
    [EventRef]
    private string eventRef_placeBlock;

    private static Dravelin_Network network;
    private Network_Player playerNetwork;

    [HideInInspector] public Block selectedBlock;
    private Item_Base selectedBuildableItem;

    private CanvasHelper canvas;
    private PlayerInventory playerInventory;
    private PlayerAnimator playerAnimator;

    /// <summary>
    /// Written each local frame by GetQuadAtCursor. quadHit and quadSurface change only when a
    /// valid quad is found, so they can keep an older hit while quadAtCursor is null.
    /// </summary>
    private BlockQuad quadAtCursor;
    private BlockSurface quadSurface;
    private RaycastHit quadHit;

    /// <summary>
    /// Remembers the last grid-built (non-placeable) item, so that OnHammerSelect can bring it back
    /// after a placeable was in hand.
    /// </summary>
    private Item_Base lastSelectedNonPlaceable;

    private const float rotateDegreeSmooth = 5f;
    /// <summary>
    /// Seconds the Rotate button has been held; it separates a tap, which is a snap rotation, from
    /// a hold, which is free rotation.
    /// </summary>
    private float rotationKeyAccumulation;

    private RaftCollisionManager collisionManager;
    private BuildMenu buildMenu;

    /// <summary>
    /// Parent for ghosts and placed blocks. Positions and rotations passed to CreateBlock and sent
    /// over the network are local to this transform.
    /// </summary>
    private Transform lockedBuildPivot;
    private ColliderPrefabEnabler colliderPrefabEnabler;

    public float buildDelay = 2f;
    #endregion

    #region Unity Methods
    private void Awake()
    {
        // The singleton may not exist yet here; CreateBlock fetches the pivot again if it is still
        // null.
        if (GameManager.Singleton != null)
        {
            lockedBuildPivot = GameManager.Singleton.lockedPivot;
        }

        playerNetwork = GetComponentInParent<Network_Player>();
        playerAnimator = playerNetwork.Animator;
    }

    private void Start()
    {
        // The list is static, so only the first instance pays for the lookup.
        if (buildableItems == null || buildableItems.Count == 0)
        {
            buildableItems = ItemManager.GetBuildableItems();
        }

        collisionManager = ComponentManager<RaftCollisionManager>.Value;
        network = ComponentManager<Dravelin_Network>.Value;
        colliderPrefabEnabler = ComponentManager<ColliderPrefabEnabler>.Value;

        playerInventory = ComponentManager<PlayerInventory>.Value;
        canvas = ComponentManager<CanvasHelper>.Value;

        // Makes a foundation ghost right away, so selectedBlock and selectedBuildableItem hold
        // values before the first Update.
        SetBlockTypeToBuild("Block_Foundation");

        // Only the local player's instance owns the build menu; remote players' creators still
        // exist so they can replicate placements.
        if (playerNetwork.IsLocalPlayer)
        {
            buildMenu = ComponentManager<BuildMenu>.Value;
            buildMenu.Initialize(this);
        }

        // The object switches itself off after setup, so Update and the ghost logic run only once
        // something reactivates it.
        gameObject.SetActive(false);
    }

    void SceneEventInterface.OnSceneEvent(SceneEvent sceneEvent)
    {
        switch (sceneEvent)
        {
            // A load clears every static piece of state. The network reference is dropped here and
            // picked up again lazily in CreateBlock.
            case SceneEvent.Load:
                FoundationCount = 0;
                MaxHeight = 1f;
                FloorCount = 1;
                RemoveBlockCallStack = null;
                network = null;
                placedBlocks.Clear();
                break;
        }
    }

    private void Update()
    {
        // Remote players' instances never aim, show a ghost or read input; they only build through
        // CreateBlock and Deserialize.
        if (playerNetwork.IsLocalPlayer)
        {
            colliderPrefabEnabler.ShowCollider();

            quadAtCursor = GetQuadAtCursor();

            // After a placement CreateBlock clears the ghost. This rebuilds one from the
            // still-selected item, for example after the build menu changed the item.
            if (selectedBuildableItem != null && selectedBlock == null)
            {
                SetBlockTypeToBuild(selectedBuildableItem.UniqueName);
            }

            if (!selectedBlock)
            {
                return;
            }


            // Shows the build-menu hint in display slot 1 only when the held item is not placeable
            // and no menu is open.
            if ((!selectedBlock || !selectedBlock.buildableItem.settings_buildable.Placeable) && CanvasHelper.ActiveMenu == MenuType.None)
            {
                canvas.displayTextManager.ShowText(Helper.GetTerm("Game/BuildMenu"), MyInput.Keybinds["RMB"].MainKey, 1);
            }
            else
            {
                canvas.displayTextManager.HideDisplayTexts(1);
            }

            // Holding RMB opens the build menu and releasing it closes the menu again. The menu
            // opens only for non-placeable items, so RMB stays free for placeables.
            if (MyInput.GetButtonDown("RMB") && CanvasHelper.ActiveMenu == MenuType.None)
            {
                if (!selectedBlock || !selectedBlock.buildableItem.settings_buildable.Placeable)
                {
                    canvas.OpenMenu(MenuType.BuildMenu, false);
                }
            }
            else if (MyInput.GetButtonUp("RMB"))
            {
                if (CanvasHelper.ActiveMenu == MenuType.BuildMenu)
                {
                    canvas.CloseMenu(MenuType.BuildMenu);
                }
            }

            aimingWithPlaceable = selectedBuildableItem.settings_buildable.Placeable;
            // With no quad under the cursor the ghost is hidden and the frame ends, so nothing
            // below runs on empty ground.
            SetGhostBlockVisibility(quadAtCursor != null);

            if (quadAtCursor == null)
            {
                return;
            }

            // Rotation is applied before positioning, because SetGhostBlockPositionAndRotation
            // reads currentRotationY when it orients the ghost.
            HandleRotationOfSelectedBlock();
            SetGhostBlockPositionAndRotation();

            // An item can have a different prefab for each surface type. A null result means the
            // item cannot go on this surface, so the ghost and the hints are hidden.
            Block prefabAtSurface = selectedBuildableItem.settings_buildable.GetBlockPrefab(quadSurface.dpsType);
            if (prefabAtSurface == null)
            {
                SetGhostBlockVisibility(false);
                canvas.displayTextManager.HideDisplayTexts(1);
                return;
            }

            // If the surface calls for another prefab variant, the ghost is swapped for that
            // variant's item; the status check below then tests the new ghost.
            if (selectedBlock.dpsType != prefabAtSurface.dpsType)
            {
                SetBlockTypeToBuild(prefabAtSurface.buildableItem.UniqueName);
            }

            // Checks run in order: open menu, stability, overlap, resources. The first failure
            // decides the ghost colour below.
            BuildError buildStatus = CanBuildBlock(selectedBlock);

            if (GameManager.UseCheats && buildStatus != BuildError.None)
            {
                if (Input.GetKeyDown(KeyCode.LeftControl))
                {
                    Debug.Log(buildStatus);
                }
            }

            switch (buildStatus)
            {
                case BuildError.PositionOccupied:
                    selectedBlock.occupyingComponent.SetNewMaterial(ghostMaterialRed);
                    break;
                case BuildError.PositionOccupied_Same:
                    //Hide the ghost instead of showing red unless it is a placeable
                    if (!aimingWithPlaceable)
                    {
                        SetGhostBlockVisibility(false);
                    }
                    else
                    {
                        selectedBlock.occupyingComponent.SetNewMaterial(ghostMaterialRed);
                    }
                    break;
                case BuildError.InMenu:
                    SetGhostBlockVisibility(false);
                    break;
                case BuildError.NoResources:
                    selectedBlock.occupyingComponent.SetNewMaterial(ghostMaterialRed);
                    break;
                case BuildError.NotStable:
                    selectedBlock.occupyingComponent.SetNewMaterial(ghostMaterialRed);
                    break;
                case BuildError.None:
                    selectedBlock.occupyingComponent.SetNewMaterial(ghostMaterialGreen);
                    break;
            }

            //Display interaction
            if (buildStatus != BuildError.InMenu)
            {
                if (selectedBlock.isRotateable)
                {
                    // Placeables put the rotate hint in display slot 1, because no build-menu hint
                    // is shown for them; grid blocks use slot 2.
                    int rotateIndex = aimingWithPlaceable ? 1 : 2;
                    if (selectedBlock.canRotateFreely)
                    {
                        canvas.displayTextManager.ShowText(Helper.GetTerm("Game/RotateSmooth"), MyInput.Keybinds["Rotate"].MainKey, rotateIndex);
                    }
                    else
                    {
                        canvas.displayTextManager.ShowText(Helper.GetTerm("Controls/Rotate"), MyInput.Keybinds["Rotate"].MainKey, rotateIndex);
                    }
                }
            }
            else
            {
                canvas.displayTextManager.HideDisplayTexts();
            }

            // Only a fully valid ghost (green) can be confirmed with LMB.
            if (buildStatus != BuildError.None)
            {
                return;
            }

            if (MyInput.GetButtonDown("LMB"))
            {
                // The host is the authority: it creates the block with a fresh object index and
                // then sends the resulting block to the other players. A client only sends its
                // ghost to the host, and its own block appears once the placement comes back
                // through Deserialize.
                if (Dravelin_Network.IsHost)
                {
                    Block block = CreateBlock(selectedBuildableItem, selectedBlock.transform.localPosition, selectedBlock.transform.localEulerAngles, quadSurface.dpsType, false, SaveAndLoad.GetUniqueObjectIndex());
                    playerNetwork.Network.RPC(new Message_BlockCreator_PlaceBlock(Messages.BlockCreator_PlaceBlock, this, block, quadSurface.dpsType), Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                }
                else
                {
                    playerNetwork.SendP2P(new Message_BlockCreator_PlaceBlock(Messages.BlockCreator_PlaceBlock, this, selectedBlock, quadSurface.dpsType), EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                }
            }
        }
    }
    private void OnDisable()
    {
        // These references may not be cached yet if the object is disabled before Start has run.
        if (colliderPrefabEnabler != null)
        {
            colliderPrefabEnabler.HideCollider();
        }

        aimingWithPlaceable = false;
        if(canvas != null)
        {
            canvas.displayTextManager.HideDisplayTexts();
        }
    }
    #endregion
    #region Internal Methods
    /// <summary>
    /// Returns the shared list itself, not a copy, so callers see and can affect later changes.
    /// </summary>
    public static List<Block> GetPlacedBlocks()
    {
        return placedBlocks;
    }
    /// <summary>
    /// Returns null if no block has that index. A destroyed entry that has not been swept yet would
    /// throw when its ObjectIndex is read.
    /// </summary>
    public static Block GetBlockByObjectIndex(uint objectIndex)
    {
        return placedBlocks.Find(b => b.ObjectIndex == objectIndex);
    }
    /// <summary>
    /// The host removes the block locally and tells the others. A client only asks the host and
    /// does not remove anything itself; that happens when the host's removal message arrives.
    /// </summary>
    public static void RemoveBlockNetwork(Block block)
    {
        if (Dravelin_Network.IsHost)
        {
            network.RPC(new Message_BlockCreator_RemoveBlock(Messages.BlockCreator_RemoveBlock, network.GetLocalPlayer().BlockCreator, block), Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
            RemoveBlock(block);
        }
        else
        {
            network.SendP2P(network.HostID, new Message_BlockCreator_RemoveBlock(Messages.BlockCreator_RemoveBlock, network.GetLocalPlayer().BlockCreator, block), EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
        }
    }

    public static void UpdateHealthNetwork(Block block)
    {
        if (network == null)
        {
            Debug.LogWarning("Could not update health of block because network reference is null in block creator");
            return;
        }

        // Sends the full current and maximum health, not a change, so receivers just overwrite
        // their values.
        var msg = new Message_BlockCreator_UpdateHealth(Messages.BlockCreator_UpdateHealth, network.GetLocalPlayer().BlockCreator, block.ObjectIndex, block.Health, block.MaxHealth);
        if (Dravelin_Network.IsHost)
        {
            network.RPC(msg, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
        }
        else
        {
            network.SendP2P(network.HostID, msg, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
        }
    }

    public static void RemoveBlock(Block block)
    {
        // The last argument is true only for items whose UniqueIndex is 2 or 96.
        ComponentManager<SoundManager>.Value.PlayBlockBreak(block.transform.position, block.buildableItem.UniqueIndex == 2 || block.buildableItem.UniqueIndex == 96);
        DestroyBlock(block);
        // DestroyImmediate makes destroyed blocks compare equal to null, so this pass drops the
        // block and any blocks the cascade destroyed. i-- makes sure the element that slides into
        // slot i is checked too.
        for (int i = 0; i < placedBlocks.Count; i++)
        {
            if (placedBlocks[i] == null)
            {
                placedBlocks.RemoveAt(i--);
            }
        }
    }
    private static void DestroyBlock(Block block)
    {
        if (block != null)
        {
            // Break particles appear only for grid blocks. They are parented to the raft pivot so
            // they travel with the raft.
            if(!block.buildableItem.settings_buildable.Placeable)
            {
                GameObject p = ParticleManager.PlaySystem("Particle_BlockBreak", block.transform.position, true);
                if (p != null)
                {
                    p.transform.SetParent(block.transform.parent);
                }
            }

            if (RemoveBlockCallStack != null)
            {
                RemoveBlockCallStack(block);
            }

            if (block.networkedBehaviour != null)
            {
                NetworkUpdateManager.RemoveBehaviour(block.networkedBehaviour);
            }

            // DestroyImmediate rather than Destroy, so the block is already gone when the
            // stability checks below run; a delayed destroy would let it still hold up its
            // neighbours.
            DestroyImmediate(block.gameObject);
        }

        // Destroys the first block that is now unstable. That call scans again, so the collapse
        // spreads one block at a time until a scan finds no unstable block. The list is not
        // changed during the scan, and destroyed entries fail the null check.
        foreach (Block b in placedBlocks)
        {
            if (b == block)
                continue;

            if (b != null && !b.IsStable())
            {
                DestroyBlock(b);
                break;
            }
        }
    }

    /// <summary>
    /// Only blocks whose item UniqueIndex is 2 are considered, and null is returned if there are
    /// none. With ignoreYPosition the distance is measured in the horizontal plane only; on equal
    /// distances the earlier block in the list wins.
    /// </summary>
    public static Block ClosestFoundationToPosition(Vector3 position, bool ignoreYPosition = false)
    {
        float closestDistance = float.MaxValue;
        Block result = null;
        for (int i = 0; i < placedBlocks.Count; i++)
        {
            Block block = placedBlocks[i];

            if (block == null)
            {
                continue;
            }

            if (block.buildableItem.UniqueIndex == 2)
            {
                Vector3 blockPosition = block.transform.position;
                if (ignoreYPosition)
                {
                    blockPosition.y = position.y;
                }

                if (!result)
                {
                    result = block;
                    closestDistance = Vector3.Distance(blockPosition, position);
                }
                else
                {
                    float distance = Vector3.Distance(blockPosition, position);
                    if (distance < closestDistance)
                    {
                        closestDistance = distance;
                        result = block;
                    }
                }
            }
        }

        return result;
    }

    public Item_Base GetCurrentBlockType()
    {
        return selectedBuildableItem;
    }
    /// <summary>
    /// selectedBuildableItem is updated even if no prefab exists for the surface, in which case the
    /// old ghost stays in place. With no surface cached, the default surface type is used.
    /// </summary>
    public void SetBlockTypeToBuild(string uniqueBlockName)
    {
        selectedBuildableItem = ItemManager.GetItemByName(uniqueBlockName);

        Block prefab = selectedBuildableItem.settings_buildable.GetBlockPrefab(quadSurface == null ? DPS.Default : quadSurface.dpsType);
        if (prefab == null)
        {
            return;
        }

        if (selectedBlock != null)
        {
            Destroy(selectedBlock.gameObject);
        }

        // The ghost is parented to the raft pivot, with its pitch and roll taken from the pivot
        // and its heading from the prefab, so it lines up with the raft.
        selectedBlock = Instantiate(prefab, Vector3.zero, prefab.transform.rotation, lockedBuildPivot);
        if (selectedBlock.transform.parent != null)
        {
            selectedBlock.transform.eulerAngles = new Vector3(selectedBlock.transform.parent.eulerAngles.x, prefab.transform.eulerAngles.y, selectedBlock.transform.parent.eulerAngles.z);
        }
        selectedBlock.OnStartingPlacement();

        if (selectedBlock.occupyingComponent != null && playerNetwork.IsLocalPlayer)
        {
            selectedBlock.occupyingComponent.SetNewMaterial(ghostMaterialRed);
        }

        // The new ghost starts red and hidden; the next Update positions it, shows it and colours
        // it by build status.
        SetGhostBlockVisibility(false);

        if (!selectedBuildableItem.settings_buildable.Placeable)
        {
            lastSelectedNonPlaceable = selectedBuildableItem;
        }
    }
    public void SetGhostBlockVisibility(bool visible)
    {
        if (selectedBlock == null)
        {
            return;
        }

        selectedBlock.gameObject.SetActive(visible);
    }

    public void CreateNewGameLayout()
    {
        var fItem = ItemManager.GetItemByName("Block_Foundation");
        Vector3[] positions = new Vector3[]
        {
            new Vector3(-0.75f, 0, -0.75f),
            new Vector3(-0.75f, 0, 0.75f),
            new Vector3(0.75f, 0, 0.75f),
            new Vector3(0.75f, 0, -0.75f)
        };
        for (int i = 0; i < 4; i++)
        {
            Block fPrefab = fItem.settings_buildable.GetBlockPrefab(DPS.Default);
            Block foundation = Instantiate(fPrefab, positions[i], fPrefab.transform.rotation, lockedBuildPivot);
            foundation.transform.localPosition = positions[i];
            foundation.OnStartingPlacement();
            placedBlocks.Add(foundation);
            // Each foundation gets a fresh save index, and its networked behaviour, if any, is
            // registered before OnFinishedPlacement runs.
            foundation.ObjectIndex = SaveAndLoad.GetUniqueObjectIndex();

            if (foundation.networkedBehaviour != null)
            {
                NetworkUpdateManager.SetIndexForBehaviour(foundation.networkedBehaviour);
                NetworkUpdateManager.AddBehaviour(foundation.networkedBehaviour);
            }
            foundation.OnFinishedPlacement();

            if (PlaceBlockCallStack != null)
            {
                PlaceBlockCallStack(foundation, playerNetwork, true);
            }
            FoundationCount++;
        }
    }
    /// <summary>
    /// Creates one real block. replicating is true when restoring the raft from a Create message:
    /// then cursor, sound, particle, cost and animation effects are skipped and PlaceBlockCallStack
    /// is not called. An index argument of 0 means a new unique index is generated here. It can run
    /// on a remote player's instance, which is why each reference is fetched again if missing.
    /// </summary>
    public Block CreateBlock(Item_Base blockItem, Vector3 localBuildPosition, Vector3 localBuildRotation, DPS dpsType, bool replicating, uint blockObjectIndex, uint networkedObjectIndex = 0, uint networkedBehaviourIndex = 0)
    {
        if (network == null)
        {
            network = ComponentManager<Dravelin_Network>.Value;
        }
        if (playerNetwork == null)
        {
            playerNetwork = GetComponentInParent<Network_Player>();
        }
        if (collisionManager == null)
        {
            collisionManager = ComponentManager<RaftCollisionManager>.Value;
        }
        if (playerAnimator == null)
        {
            playerAnimator = playerNetwork.Animator;
        }
        if (lockedBuildPivot == null)
        {
            lockedBuildPivot = GameManager.Singleton.lockedPivot;
        }

        // An unknown item index from a message gives a null item, and nothing is created.
        if (blockItem == null)
        {
            return null;
        }

        bool placeable = blockItem.settings_buildable.Placeable;
        Block blockPrefab = blockItem.settings_buildable.GetBlockPrefab(dpsType);

        //Snap build position if build mode
        if (!placeable)
        {
            SnapBuildPosition(ref localBuildPosition);
            SnapBuildRotation(ref localBuildRotation, blockPrefab);
        }

        if (!replicating)
        {
            if (canvas != null)
            {
                canvas.displayTextManager.HideDisplayTexts();
            }
            if (playerNetwork != null)
            {
                // Turns mouse look back on in case a free rotation was still in progress when the
                // click came.
                playerNetwork.PlayerScript.SetMouseLookScripts(true);
            }
        }

        //Destroy the ghost block
        if (selectedBlock != null)
        {
            Destroy(selectedBlock.gameObject);
            selectedBlock = null;
        }

        // The world position passed to Instantiate is really a local offset, so the local position
        // and rotation are set again right after parenting, as the comment below notes.
        Block newBlock = Instantiate(blockPrefab, localBuildPosition, blockPrefab.transform.rotation, lockedBuildPivot);

        //Otherwise the block layout will be offset
        newBlock.transform.localPosition = localBuildPosition;
        newBlock.transform.localEulerAngles = localBuildRotation;

        newBlock.OnStartingPlacement();

        if (!replicating)
        {
            //Animation and particles
            if (placeable)
            {
                RuntimeManager.PlayOneShot(eventRef_placeBlock, newBlock.transform.position);
                var placeDust = ParticleManager.PlaySystem("Particle_BlockBuildPlaceable", newBlock.transform.position, true);
                if (placeDust != null)
                {
                    placeDust.transform.SetParent(newBlock.transform);
                }
            }
            else
            {
                RuntimeManager.PlayOneShot(eventRef_createBlock, newBlock.transform.position);
                var buildDust = ParticleManager.PlaySystem("Particle_BlockBuild", newBlock.transform.position, true);
                if (buildDust != null)
                {
                    buildDust.transform.SetParent(newBlock.transform);
                }
            }

            if (!placeable)
            {
                // Grid blocks take their recipe cost only from the local player's inventory. When
                // a remote player's placement is replicated, nobody else's inventory is charged.
                if (playerNetwork.IsLocalPlayer)
                {
                    playerNetwork.Inventory.RemoveCostMultiple(newBlock.buildableItem.settings_recipe.NewCost);
                }
            }
            else
            {
                playerAnimator.SetAnimation(PlayerAnimation.Trigger_PointPlace, true);
            }
        }

        //Add to block list
        placedBlocks.Add(newBlock);
        if (newBlock.occupyingComponent != null)
        {
            newBlock.occupyingComponent.RestoreToDefaultMaterial();
        }

        // Received messages carry the sender's indices, so every machine uses the same
        // ObjectIndex; that is what lets removal and health updates find the block by index.
        if (blockObjectIndex == 0)
        {
            blockObjectIndex = SaveAndLoad.GetUniqueObjectIndex();
        }
        newBlock.ObjectIndex = blockObjectIndex;

        if(newBlock.networkedBehaviour != null)
        {
            if (networkedObjectIndex == 0)
            {
                networkedObjectIndex = SaveAndLoad.GetUniqueObjectIndex();
            }
            if (networkedBehaviourIndex == 0)
            {
                networkedBehaviourIndex = NetworkUpdateManager.GetUniqueBehaviourIndex();
            }
            newBlock.networkedBehaviour.ObjectIndex = networkedObjectIndex;
            newBlock.networkedBehaviour.BehaviourIndex = networkedBehaviourIndex;
            NetworkUpdateManager.AddBehaviour(newBlock.networkedBehaviour);
        }

        newBlock.OnFinishedPlacement();

        // Any item whose unique name contains "Foundation" is counted, including variants.
        if(newBlock.buildableItem.UniqueName.Contains("Foundation"))
        {
            FoundationCount++;
        }

        if (newBlock.transform.localPosition.y > MaxHeight)
        {
            MaxHeight = newBlock.transform.localPosition.y;
            // Floors are counted in half-floor steps and truncated. For example, a block at local
            // y 2.5 gives 2.5 / 1.21 ≈ 2.07, so FloorCount is 2. The count only ever rises, until
            // a scene Load.
            FloorCount = Mathf.Clamp((int)(MaxHeight / HalfFloorHeight), 0, int.MaxValue);
        }

        // Clearing the item stops Update from rebuilding a ghost on its own. Grid blocks get their
        // ghost back just below, and for placeables the item has left the inventory.
        selectedBuildableItem = null;

        if (PlaceBlockCallStack != null && !replicating)
        {
            PlaceBlockCallStack(newBlock, playerNetwork, false);
        }

        if (!Dravelin_Network.IsHost)
        {
            //Reset the block position if not host, to avoid desync
            newBlock.transform.localPosition = localBuildPosition;
        }

        if (!replicating && playerNetwork.IsLocalPlayer)
        {
            if (placeable)
            {
                //Remove block from inventory that was built
                selectedBlock = null;
                playerInventory.RemoveItem(blockItem.UniqueName, 1);
            }
            else
            {
                //Set this to the same as ghost
                SetBlockTypeToBuild(blockItem.UniqueName);
            }
        }

        // Returns the list's last entry, the block appended above.
        return placedBlocks.Last();
    }

    public Network_Player GetPlayerNetwork()
    {
        return playerNetwork;
    }
    #endregion
    #region External Methods
    public void OnHammerSelect()
    {
        // A new ghost is made only if there is none yet or the current one is a placeable.
        // quadSurface is cleared so that SetBlockTypeToBuild uses the default surface prefab. The
        // last grid block chosen comes back, or a foundation if there was none.
        if (playerNetwork.IsLocalPlayer)
        {
            if (!selectedBlock || selectedBlock.buildableItem.settings_buildable.Placeable)
            {
                quadSurface = null;

                if (lastSelectedNonPlaceable == null)
                {
                    SetBlockTypeToBuild("Block_Foundation");
                }
                else
                {
                    SetBlockTypeToBuild(lastSelectedNonPlaceable.UniqueName);
                }
            }
        }
    }
    /// <summary>
    /// The ghost is destroyed on every instance, but only the local player has a build menu to
    /// notify.
    /// </summary>
    public void OnHammerDeselect()
    {
        if (selectedBlock != null)
        {
            Destroy(selectedBlock.gameObject);
            selectedBlock = null;
        }
        if (playerNetwork.IsLocalPlayer)
        {
            buildMenu.OnHammerDeselect();
        }
    }
    #endregion
    #region Private Methods
    private BuildError CanBuildBlock(Block block)
    {
        if (CanvasHelper.ActiveMenu != MenuType.None)
        {
            return BuildError.InMenu;
        }
        // Stability is checked on the selectedBlock field rather than on the argument; Update
        // passes the ghost, so the two are the same object.
        if (!selectedBlock.IsStable())
        {
            return BuildError.NotStable;
        }
        var overlap = block.IsOverlapping();
        if (overlap == OverlappType.Overlapp)
        {
            return BuildError.PositionOccupied;
        }
        else if (overlap == OverlappType.Overlapp_Same)
        {
            return BuildError.PositionOccupied_Same;
        }
        if (!HasEnoughResourcesToBuild(block))
        {
            return BuildError.NoResources;
        }
        return BuildError.None;
    }
    /// <summary>
    /// A null cost list counts as unaffordable, while an empty list counts as free; every entry
    /// must be covered by the player's inventory.
    /// </summary>
    public bool HasEnoughResourcesToBuild(CostMultiple[] buildCost)
    {
        if (buildCost == null)
        {
            return false;
        }

        foreach (var cost in buildCost)
        {
            if (!cost.HasEnoughInInventory(playerInventory))
            {
                return false;
            }
        }

        return true;
    }
    public bool HasEnoughResourcesToBuild(Block block)
    {
        // Placeables are items taken from the inventory, so they never need recipe resources.
        if (block.buildableItem.settings_buildable.Placeable)
        {
            return true;
        }
        return HasEnoughResourcesToBuild(block.buildableItem.settings_recipe.NewCost);
    }
    /// <summary>
    /// For blocks with fixed steps, pressing Rotate turns the block one step. For freely rotating
    /// blocks, a press of under 0.2 s snaps one step on release, and holding longer turns the block
    /// by mouse X × 5 degrees per frame. Mouse look is off between press and release, so the mouse
    /// turns the block rather than the camera.
    /// </summary>
    private void HandleRotationOfSelectedBlock()
    {
        if (selectedBlock.isRotateable)
        {
            if (MyInput.GetButtonDown("Rotate"))
            {
                if (selectedBlock.canRotateFreely)
                {
                    playerNetwork.PlayerScript.SetMouseLookScripts(false);
                }
                else
                {
                    RotateBlock(selectedBlock, selectedBlock.rotateAmount, true);
                }
            }
            if (selectedBlock.canRotateFreely)
            {
                float overrideTime = 0.2f;
                if (MyInput.GetButton("Rotate"))
                {
                    rotationKeyAccumulation += Time.deltaTime;
                    if (rotationKeyAccumulation >= overrideTime)
                    {
                        RotateBlock(selectedBlock, Input.GetAxis("Mouse X") * rotateDegreeSmooth, false);
                    }
                }
                if (MyInput.GetButtonUp("Rotate"))
                {
                    if (rotationKeyAccumulation < overrideTime)
                    {
                        RotateBlock(selectedBlock, selectedBlock.rotateAmount, true);
                    }
                    rotationKeyAccumulation = 0f;

                    playerNetwork.PlayerScript.SetMouseLookScripts(true);
                }
            }
        }
    }
    /// <summary>
    /// The angle is kept in the item's settings, not only on the transform, so later ghosts of the
    /// same item start at the same heading. For example, with 80 stored, a step of 90 and snap on,
    /// 170 / 90 ≈ 1.89 rounds to 2, giving 180. Only values above 360 wrap, so exactly 360 is kept.
    /// </summary>
    private void RotateBlock(Block block, float degrees, bool snap = false)
    {
        if (block == null)
        {
            return;
        }

        float yDegrees = block.buildableItem.settings_buildable.currentRotationY;
        yDegrees += degrees;
        if (snap)
        {
            yDegrees = Mathf.RoundToInt(yDegrees / block.rotateAmount) * block.rotateAmount;
        }
        if (yDegrees > 360f)
        {
            yDegrees -= 360f;
        }

        block.buildableItem.settings_buildable.currentRotationY = yDegrees;
        var blockTrans = block.transform;
        blockTrans.eulerAngles = new Vector3(blockTrans.eulerAngles.x, yDegrees, blockTrans.eulerAngles.z);
    }
    private void SetGhostBlockPositionAndRotation()
    {
        if (selectedBlock == null || quadAtCursor == null)
        {
            return;
        }

        //Position
        if (selectedBlock.snapsToQuads)
        {
            selectedBlock.transform.position = quadAtCursor.transform.position;
        }
        else
        {
            selectedBlock.transform.position = quadHit.point;
        }

        //Rotation
        if (selectedBlock.forceRotationToQuadDirection)
        {
            selectedBlock.transform.rotation = Quaternion.LookRotation(quadAtCursor.transform.forward, quadAtCursor.transform.up);
            selectedBlock.transform.Rotate(GetPerpendicularDirection(selectedBlock), selectedBlock.buildableItem.settings_buildable.currentRotationY, Space.World);
        }
        else if (quadAtCursor.snapToQuadRotation)
        {
            AlignBlockPerpendicular(selectedBlock, quadAtCursor.transform.up);
        }
        else
        {
            AlignBlockPerpendicular(selectedBlock, quadHit.normal);
        }

        //Pivot Offset
        if (selectedBlock.pivotOffset != Vector3.zero)
        {
            Vector3 pivotOffset = selectedBlock.pivotOffset;

            Vector3 scale = Vector3.one;
            if (selectedBlock.flipPivot)
            {
                Vector3 pointTransform = quadAtCursor.transform.InverseTransformPoint(quadHit.point);
                if (pointTransform.z < 0)
                {
                    scale.z *= -1;
                }
                if (pointTransform.x < 0)
                {
                    scale.x *= -1;
                }
                if (pointTransform.y < 0)
                {
                    scale.y *= -1;
                }
            }
            else
            {
                if (quadAtCursor.transform.forward != quadHit.normal)
                {
                    scale.z *= -1;
                }
                if (quadAtCursor.transform.right != quadHit.normal)
                {
                    scale.x *= -1;
                }
                if (quadAtCursor.transform.up != quadHit.normal)
                {
                    scale.y *= -1;
                }
            }
            Vector3 offset = ((quadAtCursor.transform.forward * pivotOffset.z * scale.z) +
                              (quadAtCursor.transform.right * pivotOffset.x * scale.x) +
                              (quadAtCursor.transform.up * pivotOffset.y * scale.y));
            selectedBlock.transform.position += offset;
        }
    }
    #region QuadHit
    private BlockQuad GetQuadAtCursor()
    {
        // Looks twice the normal use distance along the camera's forward ray, against build-quad
        // colliders only, and sorts the hits nearest first along the ray.
        RaycastHit[] hitArray = Physics.RaycastAll(playerNetwork.CameraTransform.position, playerNetwork.CameraTransform.forward, Player.UseDistance * 2f, LayerMasks.MASK_BuildQuad).OrderBy((RaycastHit h) => h.distance).ToArray();
        if (hitArray.Length > 0)
        {
            BlockQuadHitInfo blockQuadHitInfo = new BlockQuadHitInfo();
            float currentDistance = float.MaxValue;
            for (int i = 0; i < hitArray.Length; i++)
            {
                RaycastHit hit = hitArray[i];
                if (hit.transform == null)
                {
                    continue;
                }

                BlockQuad quad = hit.collider.transform.GetComponent<BlockQuad>();
                // A quad counts only if it accepts the selected item and allows building on the
                // face that was hit.
                if (quad && quad.quadType.AcceptsBlock(selectedBuildableItem) && quad.CanBuildOnSurface(hit.normal))
                {
                    float distance = Vector3.Distance(transform.position, quad.transform.position);

                    //Checking for cases where other surfaces cut in fron't of the wanted quad by a tiny fracture
                    if (currentDistance == float.MaxValue || Mathf.Abs(distance - currentDistance) <= 0.05f)
                    {
                        //Checking if wrong parent
                        if (blockQuadHitInfo.valid && blockQuadHitInfo.quad.ParentBlock != null && quad.ParentBlock != null)
                        {
                            float assignedDistance = Vector3.Distance(blockQuadHitInfo.quad.ParentBlock.transform.position, transform.position);
                            float newDistance = Vector3.Distance(quad.ParentBlock.transform.position, transform.position);

                            if (newDistance < assignedDistance)
                            {
                                blockQuadHitInfo.valid = false;
                            }
                        }

                        //If this quad is closer to the player, use it instead
                        if (!blockQuadHitInfo.valid)
                        {
                            blockQuadHitInfo.valid = true;
                            currentDistance = distance;
                            blockQuadHitInfo.quad = quad;
                            blockQuadHitInfo.hit = hit;
                        }
                    }
                }
            }

            if (blockQuadHitInfo.valid)
            {
                quadHit = blockQuadHitInfo.hit;
                // The surface is read from the face normal that was hit; Update uses its type to
                // pick the prefab variant.
                quadSurface = blockQuadHitInfo.quad.GetSurfaceFromNormal(blockQuadHitInfo.hit.normal);
                return blockQuadHitInfo.quad;
            }
        }

        return null;
    }
    #endregion
    /// <summary>
    /// Points the block's chosen axis along the normal, or against it for the negative axes. Then
    /// the local Euler angle about that same axis is set to the stored rotation, or to 0 for blocks
    /// that cannot rotate.
    /// </summary>
    private void AlignBlockPerpendicular(Block block, Vector3 normalDirection)
    {
        #region Perpendicular axis
        switch (block.perpendicularAxis)
        {
            case Axis.Z:
                block.transform.forward = normalDirection;
                break;
            case Axis.Y:
                block.transform.up = normalDirection;
                break;
            case Axis.X:
                block.transform.right = normalDirection;
                break;
            case Axis.NZ:
                block.transform.forward = -normalDirection;
                break;
            case Axis.NY:
                block.transform.up = -normalDirection;
                break;
            case Axis.NX:
                block.transform.right = -normalDirection;
                break;
        }
        #endregion

        float yEuler = block.buildableItem.settings_buildable.currentRotationY;
        if (!block.isRotateable)
        {
            yEuler = 0f;
        }

        Vector3 euler = block.transform.localEulerAngles;
        switch (block.perpendicularAxis)
        {
            case Axis.Z:
            case Axis.NZ:
                euler.z = yEuler;
                break;
            case Axis.Y:
            case Axis.NY:
                euler.y = yEuler;
                break;
            case Axis.X:
            case Axis.NX:
                euler.x = yEuler;
                break;
        }
        block.transform.localEulerAngles = euler;
    }
    /// <summary>
    /// Falls back to the block's up when the axis value matches no case.
    /// </summary>
    private Vector3 GetPerpendicularDirection(Block block)
    {
        Transform t = block.transform;
        switch (block.perpendicularAxis)
        {
            case Axis.X:
                return t.right;
            case Axis.Y:
                return t.up;
            case Axis.Z:
                return t.forward;
            case Axis.NX:
                return -t.right;
            case Axis.NY:
                return -t.up;
            case Axis.NZ:
                return -t.forward;
        }

        return t.up;
    }
    /// <summary>
    /// Rounds X and Z to the 0.75 half-block grid and Y to the 1.21 half-floor grid. For example, x
    /// 1.6 → 1.6 / 0.75 ≈ 2.13 → 2 → 1.5, and y 2.3 → 2.3 / 1.21 ≈ 1.90 → 2 → 2.42.
    /// </summary>
    private void SnapBuildPosition(ref Vector3 position)
    {
        position.x = Mathf.RoundToInt(position.x / HalfBlockSize) * HalfBlockSize;
        position.z = Mathf.RoundToInt(position.z / HalfBlockSize) * HalfBlockSize;
        position.y = Mathf.RoundToInt(position.y / HalfFloorHeight) * HalfFloorHeight;
    }
    /// <summary>
    /// Zeroes the two angles off the perpendicular axis, then rounds the remaining one to a tenth
    /// of a rotation step. For example, with a step of 90, 91.3 gives 1.014 steps, which rounds to
    /// 1.0, so 90. With a step of 45, 100 gives 2.22 steps, which rounds to 2.2, so 99.
    /// </summary>
    private void SnapBuildRotation(ref Vector3 euler, Block blockPrefab)
    {
        switch (blockPrefab.perpendicularAxis)
        {
            case Axis.X:
            case Axis.NX:
                euler.z = 0;
                euler.y = 0;
                euler.x = Mathf.Round((euler.x / blockPrefab.rotateAmount) * 10) / 10 * blockPrefab.rotateAmount;
                break;
            case Axis.Y:
            case Axis.NY:
                euler.x = 0;
                euler.z = 0;
                euler.y = Mathf.Round((euler.y / blockPrefab.rotateAmount) * 10) / 10 * blockPrefab.rotateAmount;
                break;
            case Axis.Z:
            case Axis.NZ:
                euler.x = 0;
                euler.y = 0;
                euler.z = Mathf.Round((euler.z / blockPrefab.rotateAmount) * 10) / 10 * blockPrefab.rotateAmount;
                break;
        }
    }
    #endregion

    #region Pack / Unpack
    public override void Serialize_Create()
    {
        // Sends a Create message built from this creator; Deserialize reads it back as an array of
        // saved blocks.
        AddMessage(new Message_BlockCreator_Create(Messages.BlockCreator_Create, this));
    }
    public override bool Deserialize(Message_NetworkBehaviour msg, CSteamID remoteID)
    {
        switch (msg.type)
        {
            case Messages.BlockCreator_Create:
                var msgCreate = msg as Message_BlockCreator_Create;
                // Rebuilds each saved block as a replicated creation, keeping its saved indices,
                // and then restores the rest of its saved state onto it.
                for (var i = 0; i < msgCreate.rgdBlocks.Length; i++)
                {
                    RGD_Block rgdBlock = msgCreate.rgdBlocks[i];
                    Block createdBlock = CreateBlock(ItemManager.GetItemByIndex(rgdBlock.blockIndex), rgdBlock.LocalBlockPosition.Value, rgdBlock.LocalBlockRotation.Value, rgdBlock.dpsType, true, rgdBlock.blockObjectIndex, rgdBlock.networkedObjectIndex, rgdBlock.networkedBehaviourIndex);
                    rgdBlock.RestoreBlock(createdBlock);
                }

                RaftBounds bounds = FindObjectOfType<RaftBounds>();
                if (bounds != null)
                {
                    bounds.Initialize();
                }
                return false;
            case Messages.BlockCreator_PlaceBlock:
                var msgCreateBlock = msg as Message_BlockCreator_PlaceBlock;
                // Runs as a non-replicated creation, so effects play. If this creator's player is
                // local, CreateBlock also takes the cost or the item and resets the ghost.
                Block block = CreateBlock(ItemManager.GetItemByIndex(msgCreateBlock.uniqueBlockIndex), msgCreateBlock.LocalPosition, msgCreateBlock.LocalEuler, msgCreateBlock.dpsType, false, msgCreateBlock.blockObjectIndex, msgCreateBlock.networkedObjectIndex, msgCreateBlock.networkedBehaviourIndex);

                // The host checks the finished block for overlap. If it is clear, the host writes
                // its own final position, rotation and indices back into the message and returns
                // true. If not, it deletes the block and returns false; a client's copy is kept as
                // it arrives.
                if (Dravelin_Network.IsHost)
                {
                    //Check overlap
                    var error = block.IsOverlapping();
                    if (error == OverlappType.None)
                    {
                        msgCreateBlock.LocalPosition = block.transform.localPosition;
                        msgCreateBlock.LocalEuler = block.transform.localEulerAngles;
                        msgCreateBlock.blockObjectIndex = block.ObjectIndex;

                        if(block.networkedBehaviour != null)
                        {
                            msgCreateBlock.networkedObjectIndex = block.networkedBehaviour.ObjectIndex;
                            msgCreateBlock.networkedBehaviourIndex = block.networkedBehaviour.BehaviourIndex;
                        }
                        return true;
                    }
                    else
                    {
                        placedBlocks.Remove(block);
                        if (block.networkedBehaviour != null)
                            NetworkUpdateManager.RemoveBehaviour(block.networkedBehaviour);
                        Destroy(block.gameObject);
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            case Messages.BlockCreator_RemoveBlock:
                var msgRemove = msg as Message_BlockCreator_RemoveBlock;
                // Looks the block up by the object index shared across machines. If it is missing,
                // the request is logged and ignored, and false is returned.
                Block blockToRemove = placedBlocks.Find(b => b.ObjectIndex == msgRemove.blockObjectIndex);
                if (blockToRemove == null)
                {
                    Debug.Log(Messages.BlockCreator_RemoveBlock.ToString() + ", NULL: Could not remove block because no block with index " + msgRemove.blockObjectIndex + " could be found");
                    return false;
                }
                RemoveBlock(blockToRemove);
                return true;
            case Messages.BlockCreator_UpdateHealth:
                var msgHealth = msg as Message_BlockCreator_UpdateHealth;
                Block blockToUpdate = placedBlocks.Find(b => b.ObjectIndex == msgHealth.blockObjectIndex);
                if (blockToUpdate != null)
                {
                    // MaxHealth is set first, so SetHealth runs with the new maximum. An unknown
                    // index is ignored, but true is still returned.
                    blockToUpdate.MaxHealth = msgHealth.newMaxHealth;
                    blockToUpdate.SetHealth(msgHealth.newHealth);
                }
                return true;
        }

        return false;
    }
    private IEnumerator CreateBlockLate(Block newBlock, Message_BlockCreator_PlaceBlock msg)
    {
        yield return new WaitForSeconds(buildDelay);

        var error = newBlock.IsOverlapping();
        if (error == OverlappType.None)
        {
            msg.LocalPosition = newBlock.transform.localPosition;
            msg.LocalEuler = newBlock.transform.localEulerAngles;
            msg.blockObjectIndex = newBlock.ObjectIndex;

            if(newBlock.networkedBehaviour != null)
            {
                msg.networkedObjectIndex = newBlock.networkedBehaviour.ObjectIndex;
                msg.networkedBehaviourIndex = newBlock.networkedBehaviour.BehaviourIndex;
            }
            playerNetwork.Network.RPC(msg, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
        }
        else
        {
            placedBlocks.Remove(newBlock);
            if (newBlock.networkedBehaviour != null)
                NetworkUpdateManager.RemoveBehaviour(newBlock.networkedBehaviour);
            Destroy(newBlock.gameObject);
        }
    }
    #endregion
}
