/*
 * Sets up a game session and hands out the player's starting state. Awake copies the cheat flag
 * into a static, subscribes OnWorldRecieved to the network's world-received event and registers
 * shared objects with ComponentManager; Start runs Helper.Start and, 0.2 s later, flags the
 * network that this Start has run. When the world arrives, OnWorldRecieved looks up the local
 * player and then, on the host, creates, loads or quick-starts the world, while a client restores
 * its own save or receives starting items. Update drives per-frame helpers and counts play time.
 */
using UnityEngine;
using System;
using UnityEngine.SceneManagement;
using Sirenix.OdinInspector;
using UnityEngine.Rendering;
using Steamworks;

public class GameManager : SingletonGeneric<GameManager>, SceneEventInterface // a basic singleton
{
    /// <summary>
    /// Static session settings read by OnWorldRecieved; of these, only UseCheats and TimePlayed are
    /// assigned in this class.
    /// </summary>
    public static GameMode GameMode;
    public static bool FriendlyFire;
    public static bool IsInNewGame, UseCheats, QuickStartGame;
    public static float TimePlayed = 0f;

    public static float OceanBottom = -40f;
    /// <summary>
    /// Update pushes this into Application.targetFrameRate whenever the two differ, so changing the
    /// static takes effect on the next frame.
    /// </summary>
    public static int targetFrameRate = 60;

    public bool useCheats; // check this box if you want to use cheats
    public bool loadGameQuickStart; // this is only used in editor. if QuickStartGame is true, check this box to load that world. if it's false, start new game
    public bool LogBuildToEditor; // log for build testing

    [ReadOnly] public AzureSkyController skyController;
    public Texture2D cursorTexture;
    public Transform raftColliderParent;

    public UltimateWater.Water water;
    [SerializeField] private DeathMenu deathMenu;
    public FadePanel sleepFadePanel;

    public Buoyancy buoyancy;

    [Title("Raft pivots")] public Transform lockedPivot; // the center of the raft. a player spawns on this object and it is also used for our warping system
    public Transform buoyancyPivot; // the pivot on which our bounding mesh object will rotate to match the water
    public Transform raftFollowParent; // the object that faces the forward vector of the water

    private Cheat cheat;

    private void Awake()
	{
        // Statics outlive scene loads, so the play-time counter is zeroed each time a GameManager
        // wakes.
        TimePlayed = 0f;

        UseCheats = useCheats;
        // The Cheat object exists only when cheats are on; its later calls in OnWorldRecieved and
        // Update check the same static flag.
        if (UseCheats)
        {
            cheat = new Cheat();
        }

        Dravelin_Network.OnWorldReceived += OnWorldRecieved;
        ItemManager.Initialize();

        Inventory.Parent = GameObject.FindWithTag("InventoryParent").transform; // point our static reference of the inventory parent holder to our local script

        // Resources.FindObjectsOfTypeAll also returns inactive objects and assets, so masks
        // outside the active hierarchy are initialized too.
        BlockCollisionMask[] blockMasks = Resources.FindObjectsOfTypeAll<BlockCollisionMask>();
        foreach (BlockCollisionMask mask in blockMasks)
        {
            mask.Initialize();
        }

        skyController = FindObjectOfType<AzureSkyController>();
        ComponentManager<AzureSkyController>.Value = skyController;

        // find research table manually, because we are enabling it on the local players inventory but we need a value to find it
        ComponentManager<Inventory_ResearchTable>.Value = GameObject.FindWithTag("InventoryParent").GetComponentInChildren<Inventory_ResearchTable>(true);
    }

	private void Start()
	{
        Helper.Start();

        // Invoke finds LateStart by its string name, so renaming the method stops this delayed
        // call without a compile error.
        Invoke("LateStart", 0.2f);
    }

    private void LateStart()
    {
        ComponentManager<Dravelin_Network>.Value.gameManagerStartCalled = true;
    }

    public void OnWorldRecieved()
	{
        if (UseCheats)
        {
            cheat.Initialize();
        }

        CanvasHelper canvasHelper = ComponentManager<CanvasHelper>.Value;
        // Opening and then at once closing the inventory runs it through its open path once and
        // leaves it closed.
        canvasHelper.OpenMenu(MenuType.Inventory, false);
        canvasHelper.CloseMenu(MenuType.Inventory);

        Dravelin_Network network = ComponentManager<Dravelin_Network>.Value;
        Network_Player localPlayer = ComponentManager<Network_Player>.Value;
        SaveAndLoad SaveAndLoad = ComponentManager<SaveAndLoad>.Value;

        // Fallback lookup: first a scene search for a Network_Player marked IsLocalPlayer, then
        // Dravelin_Network.GetLocalPlayer; each step writes to the build log.
        if (localPlayer == null)
        {
            Helper.LogBuild("GameManager: LocalPlayer is null at DelayedStart");
            Helper.LogBuild("GameManager: Attempting to find players in scene (" + SceneManager.GetActiveScene().name + ")");

            Network_Player[] foundPlayers = FindObjectsOfType<Network_Player>();
            if (foundPlayers != null)
            {
                Helper.LogBuild("GameManager: Found " + foundPlayers.Length + " number of players in scene");

                for (int i = 0; i < foundPlayers.Length; i++)
                {
                    if (foundPlayers[i] != null && foundPlayers[i].IsLocalPlayer)
                    {
                        localPlayer = foundPlayers[i];
                        Helper.LogBuild("GameManager: Sucess! Found local player in scene");
                        break;
                    }
                }

                if (localPlayer == null)
                {
                    Helper.LogBuild("GameManager: Failed! Did not find local player in scene");
                }
            }
            else
            {
                Helper.LogBuild("GameManager: Failed! No players were found in scene");
            }

            if (localPlayer == null)
            {
                Helper.LogBuild("GameManager: Attempting to find local player via Networkmanager");

                if (network == null)
                {
                    Helper.LogBuild("GameManager: Can't find search via Networkmanager because it is null");
                }
                else
                {
                    Helper.LogBuild("GameManager: Networkmanager has " + network.remoteUsers.Count + " player references");

                    localPlayer = network.GetLocalPlayer();

                    if (localPlayer == null)
                    {
                        Helper.LogBuild("GameManager: Failed! Did not find local player in Networkmanager");
                    }
                    else
                    {
                        Helper.LogBuild("GameManager: Success! Found local player in Networkmanager");
                    }
                }
            }
        }
        else
        {
            Helper.LogBuild("GameManager: Managed to find local player on first try!");
        }

        if (Dravelin_Network.IsHost)
        {
            // A fresh raft layout is built for a new game and for a quick start that does not load
            // the quick-start save; Creative mode skips the spawner prewarm.
            if (IsInNewGame || (QuickStartGame && !loadGameQuickStart))
            {
                localPlayer.BlockCreator.CreateNewGameLayout();

                if (GameMode != GameMode.Creative)
                {
                    ComponentManager<ObjectSpawnerManager>.Value.PrewarmStart();
                }
            }

            // Host cases: a new game gets a new WorldGuid, starting items and a user save; a
            // normal load restores WorldToLoad and then the user; a quick-start load reads the
            // "QuickStartGame" file; a fresh quick start only gives starting items, with no save.
            if (IsInNewGame)
            {
                SaveAndLoad.WorldGuid = Guid.NewGuid();

                localPlayer.Inventory.GiveStartingItems();
                SaveAndLoad.SaveUser();
            }
            else if (!QuickStartGame)
            {
                SaveAndLoad.RestoreRGDGame(SaveAndLoad.WorldToLoad);
                SaveAndLoad.RestoreUser();
            }
            else if (loadGameQuickStart)
            {
                RGD_Game rgdGame;
                string path;

                path = SaveAndLoad.WorldPath + "QuickStartGame";
                rgdGame = SaveAndLoad.Load<RGD_Game>(path);

                // When the quick-start file does not load, nothing is restored and no starting
                // items are given.
                if (rgdGame != null)
                {
                    SaveAndLoad.RestoreRGDGame(rgdGame);
                    SaveAndLoad.RestoreUser();
                }
            }
            else
            {
                localPlayer.Inventory.GiveStartingItems();
            }
        }
        else
        {
            // A client restores its own save when the world holds one for this player; otherwise
            // it gets starting items, an immediate save and a move to a valid spawn point.
            bool hasUserSave = SaveAndLoad.PlayerSaveExistsInWorld(localPlayer);
            NetworkUI.Singleton.Console("UserSave exists=" + hasUserSave);

            if (!hasUserSave)
            {
                if (localPlayer != null)
                {
                    localPlayer.Inventory.GiveStartingItems();
                    SaveAndLoad.SaveUser();
                }

                if (localPlayer != null)
                {
                    localPlayer.SetToValidSpawnPoint();
                }
            }
            else
            {
                SaveAndLoad.RestoreUser();
            }
        }
    }

    void SceneEventInterface.OnSceneEvent(SceneEvent sceneEvent)
    {
        if (sceneEvent == SceneEvent.LeaveGame)
        {
            Helper.OnLeaveGame();
        }
    }

    private void Update()
	{
        AchievementHandler.Update();

        Helper.Update();
        // The cursor is set every frame with its hotspot at the texture's top-left corner.
        Cursor.SetCursor(cursorTexture, Vector2.zero, CursorMode.Auto);

        if (Application.targetFrameRate != targetFrameRate)
        {
            Application.targetFrameRate = targetFrameRate;
        }

        if (UseCheats)
        {
            cheat.Update();
        }

        // Time.deltaTime is scaled time, so TimePlayed stops growing while Time.timeScale is 0.
        TimePlayed += Time.deltaTime;
    }

}
