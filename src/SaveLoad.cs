/*
 * Saves and restores games as binary .rgd files under a folder for each Steam user. RGD_World
 * captures the raft pose, sky time, weather, day counter and story flags, and writes and reads
 * them as named serialization entries. SaveAndLoad is a single persistent component. It builds an
 * RGD_Game from the live scene, and it rebuilds a scene from one by respawning floating items,
 * restoring landmarks, recreating blocks and entities, and feeding networked behaviours their
 * data. It also keeps a users file of players keyed by world GUID and Steam id. The static
 * WorldGuid and object counter are reset when the game scene loads, so a restore has to run after
 * that event.
 */
using UnityEngine;
using Steamworks;
using System.Runtime.Serialization;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Linq;
using UnityEngine.SceneManagement;
using Sirenix.OdinInspector;
using Sirenix.Serialization;


/// <summary>
/// World-level part of a save. The first constructor reads it from live components and statics.
/// GetObjectData writes it, and the second constructor reads it back, using entry names that must
/// match between the two.
/// </summary>
[System.Serializable]
public class RGD_World : SerializableBehaviour
{
	// Raft Data
	public float raftXPos;
	/// <summary>
	/// Only horizontal position and yaw are kept. RestoreWorld puts the raft back at height 0 with
	/// no pitch or roll.
	/// </summary>
	public float raftZPos;
	public float raftYRot;


    /// <summary>
    /// Held as text so RestoreWorld can detect a missing or invalid value with TryParse.
    /// </summary>
    public string worldGuid;

	// Weather
	public float timeOfDay;
	/// <summary>
	/// SetDefaults gives -1. The value is handed to SetWeather unchanged.
	/// </summary>
	public int weatherIndex;

    // World Stuff
    public int dayCounter;

    // Storyline/Quests
    public bool fjuttLandmarkRemoved;
    public bool radioTowerReached;

    /// <summary>
    /// Snapshots current state. The raft pose comes from the collision manager's transform, and the
    /// story flags come from static fields on the spawners.
    /// </summary>
    public RGD_World(AzureSkyController skyController, Raft raft, RaftCollisionManager raftCollisionManager, WeatherManager weatherManager)
    {
        // Player 
        raftXPos = raftCollisionManager.transform.position.x; ;
        raftZPos = raftCollisionManager.transform.position.z; ;
        raftYRot = raftCollisionManager.transform.eulerAngles.y;
        
        // Weather
        timeOfDay = skyController.Azure_Timeline;  
        // The static WorldGuid is saved here. The users file keys players by the same GUID, which
        // links a world save to its player saves.
        worldGuid = SaveAndLoad.WorldGuid.ToString();

        weatherIndex = weatherManager.GetCurrentWeatherIndex();

        // World Stuff
        dayCounter = WorldManager.DayCounter;

        // What players reached in game?
        fjuttLandmarkRemoved = FjuttSpawner.landmarkRemoved;
        radioTowerReached = RadarSpawner.RadioTowerReached;
    }

    /// <summary>
    /// Matches entries by name. A missing entry leaves its field as it was, and an unknown name is
    /// ignored. Each cast needs the exact boxed type GetObjectData wrote, for example a float for
    /// RaftPosX and an int for WeatherIndex.
    /// </summary>
    public RGD_World(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
        foreach (SerializationEntry entry in info)
        {
            switch (entry.Name)
            {
                case "RaftPosX": raftXPos = (float)entry.Value; break;
                case "RaftPosZ": raftZPos = (float)entry.Value; break;
                case "RaftRotY": raftYRot = (float)entry.Value; break;
                case "WorldGuid": worldGuid = (string)entry.Value; break;
                case "TimeOfDay": timeOfDay = (float)entry.Value; break;
                case "WeatherIndex": weatherIndex = (int)entry.Value; break;
                case "DayCounter": dayCounter = (int)entry.Value; break;
                case "FjuttLandmark": fjuttLandmarkRemoved = (bool)entry.Value; break;
                case "RadioTowerReached": radioTowerReached = (bool)entry.Value; break;
            }
        }
    }

    /// <summary>
    /// Pushes the snapshot back into the scene and statics: raft pose, world GUID, sky time,
    /// weather, day counter and story flags.
    /// </summary>
    public void RestoreWorld(AzureSkyController skyController, Raft raft, RaftCollisionManager raftCollisionManager, WeatherManager weatherManager)
    {
        // Restore raft 
        raftCollisionManager.transform.position = new Vector3(raftXPos, 0f, raftZPos);
        raftCollisionManager.transform.eulerAngles = new Vector3(0f, raftYRot, 0f);

        raft.transform.position = new Vector3(raftXPos, 0f, raftZPos);

        raft.transform.position = new Vector3(raftXPos, 0f, raftZPos);
        raftCollisionManager.transform.position = new Vector3(raftXPos, 0f, raftZPos);
        
        // Restore GUID (a save without one gets a fresh one, as a new world does)
        if (!System.Guid.TryParse(worldGuid, out SaveAndLoad.WorldGuid))
        {
            SaveAndLoad.WorldGuid = System.Guid.NewGuid();
        }

        // Restore Timeline
        skyController.AzureSetTime(timeOfDay, 0.0f);

        // Restore weather
        weatherManager.SetWeather(weatherIndex, true);

        WorldManager.DayCounter = dayCounter;


        // Restore Quests/Storyline
        if (fjuttLandmarkRemoved)
        {
            // The spawner is looked up in the loaded scene and destroyed, so a removed landmark
            // does not come back after loading.
            FjuttSpawner spawner = UnityEngine.Object.FindObjectOfType<FjuttSpawner>();
            if (spawner != null)
            {
                UnityEngine.Object.Destroy(spawner.gameObject);
            }
            else
            {
                Debug.LogError("NULL: Can't destroy fjuttSpawner because object was not found in scene");
            }
        }
        // The static flag is assigned either way. Loading a save without the removal therefore
        // clears a flag left set by a previous game.
        FjuttSpawner.landmarkRemoved = fjuttLandmarkRemoved;

        RadarSpawner.RadioTowerReached = radioTowerReached;
    }

    /// <summary>
    /// These names are the contract with the deserializing constructor. Renaming one makes saves
    /// written earlier lose that value when read.
    /// </summary>
    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);

        // Raft
        info.AddValue("RaftPosX", raftXPos);
        info.AddValue("RaftPosZ", raftZPos);
        info.AddValue("RaftRotY", raftYRot);


        info.AddValue("WorldGuid", worldGuid);

        // Time/Weather
        info.AddValue("TimeOfDay", timeOfDay);
        info.AddValue("WeatherIndex", weatherIndex);

        // World
        info.AddValue("DayCounter", dayCounter);

        // Storyline/Quests
        info.AddValue("FjuttLandmark", fjuttLandmarkRemoved);
        info.AddValue("RadioTowerReached", radioTowerReached);
    }

    /// <summary>
    /// Runs as the formatter's OnDeserializing callback, so a field whose entry is absent from the
    /// file still ends up with a known value. The GUID text here does not parse, so RestoreWorld
    /// gives such a world a fresh GUID.
    /// </summary>
    [OnDeserializing]
    protected override void SetDefaults(StreamingContext sc)
    {
        base.SetDefaults(sc);

        raftXPos = 0f;
        raftZPos = 0f;
        raftYRot = 0f;

        worldGuid = "Default WorldGuid";

        timeOfDay = 0f;
        weatherIndex = -1;

        dayCounter = 0;

        fjuttLandmarkRemoved = false;
        radioTowerReached = false;
    }
}


/// <summary>
/// Only the first instance stays alive. Most state is static, so it is shared across scenes and
/// reachable without the instance.
/// </summary>
public class SaveAndLoad : MonoBehaviour, SceneEventInterface
{
    // The game file that is currently selected, used to know which file to overwrite when saving    
    public static string CurrentGameFileName;
    
    // Used when loading a world to restore all networked instantiated objects hit the right id
	public static System.Guid WorldGuid;

    public static RGD_Game WorldToLoad;

    // User Paths
    public static string Path;
    /// <summary>
    /// These are built from Path in Start and are null before Start runs.
    /// </summary>
    public static string WorldPath;
    public static string PlayerPath;
    public static string RGDUserPath;
       
    // Avoids finding scene again and again, saved in Awake
    [HideInInspector] public Scene startScene;

    // Object-Index for networked instantiated objects
    static uint globalObjectIndex;

    // Helpers
    static bool initialized;
    /// <summary>
    /// Cached on the first SaveUser that finds a registered player.
    /// </summary>
    static Network_Player localPlayer;
    /// <summary>
    /// LoadRGDUsers loads this lazily on first use, and it is then kept in memory for later saves
    /// and lookups. It stays null if the file exists but cannot be read, so each later use tries
    /// the load again.
    /// </summary>
    static RGD_Users rgd_users;

    // Startup
    void Awake()
    {
        // initialized is static and survives scene loads. A second instance destroys its own
        // object before registering, so ComponentManager keeps pointing at the first.
        if (initialized)
        {
            Destroy(base.gameObject);
            return;
        }
        initialized = true;

        ComponentManager<SaveAndLoad>.Value = this;

        // Save Scene at Awake before beeing loaded into games scene 
        startScene = SceneManager.GetActiveScene();

        // Find Out if scene is entered from Main_Menu or from pressing the play button in editor
        GameManager.QuickStartGame = startScene.name == FindObjectOfType<Dravelin_Network>().gameSceneName;


        // Kept across scene loads so the registered instance and its scene reference carry into
        // the game scene.
        DontDestroyOnLoadManager.AddGameObject(base.gameObject);
    }

    void Start()
    {       
        // Paths
        Path = Application.persistentDataPath + "/User/User_" + SteamUser.GetSteamID().m_SteamID + "/";
        // Worlds and player data get separate subfolders of the per-user folder, and the users
        // file sits in the player folder.
        WorldPath = Path + "World/";
        PlayerPath = Path + "Player/";
        RGDUserPath = PlayerPath + "RGD_Users.rgd";
        
        // Create Saves Directories
        CreateDirectory(Application.persistentDataPath + "/User");
        // CreateDirectory logs and swallows its own errors, so a failure on one folder does not
        // stop the others from being tried.
        CreateDirectory(Path);        
        CreateDirectory(WorldPath);
        CreateDirectory(PlayerPath);        
    }
        
    // Resets the object index and the Worlds GUID
    void SceneEventInterface.OnSceneEvent(SceneEvent sceneEvent)
    {
        // Only the game-scene event resets these. Values a save restores must be applied after it,
        // or they are wiped back to 0 and Empty.
        if (sceneEvent == SceneEvent.GameSceneLoaded)
        {
            // Reset the Global Object Index (Only used for networked instantitaed objects to make te right referecnes
            // for every client)
            globalObjectIndex = 0;

            // Reset the World Guid (This is the World-ID created for Every New World)
            WorldGuid = System.Guid.Empty;         
        }
    }    
       
    #region Save&Load Functions
    // Global <-- Only for networked objects
    public static uint GetUniqueObjectIndex()
    {
        // Pre-increment, so the first index after a reset is 1 and each call returns one more than
        // the last.
        return ++globalObjectIndex;
    }

    // Global <-- Only for networked objects
    void SetObjectIndex(int newIndex)
    {
        // Restores the counter to the largest index saved, so the next GetUniqueObjectIndex
        // continues above every restored object.
        globalObjectIndex = (uint)newIndex;
    }


    /// <summary>
    /// Stores the local player under the current WorldGuid in the users list, then rewrites the
    /// whole users file. It does nothing when no local player is registered or the file could not
    /// be read.
    /// </summary>
    public void SaveUser()
    {
        if(localPlayer == null)
        {
            localPlayer = ComponentManager<Network_Player>.Value;
        }
        if (localPlayer != null)
        {
            if(rgd_users == null)
            {
                LoadRGDUsers();
            }
            if(rgd_users != null)
            {
                rgd_users.AddUser(WorldGuid, localPlayer);

                Save(RGDUserPath, rgd_users);
            }
        }        
    }

    public void SaveWorld()    {

        // Quickstarted games are always saved into the quickstart file
        if (GameManager.QuickStartGame)
            CurrentGameFileName = "QuickStartGame";
        
        // Save appends .rgd. A loaded game sets CurrentGameFileName through RestoreRGDGame, so
        // saving again overwrites the file it came from.
        Save(WorldPath + CurrentGameFileName, CreateRGDGame());
    }
    
    /// <summary>
    /// Looks the player up by Steam id under the current WorldGuid. It returns false for a null
    /// player or an unreadable users file.
    /// </summary>
    public bool PlayerSaveExistsInWorld(Network_Player player)
    {
        if(player == null)
        {
            return false;
        }

        if (rgd_users == null)
        {
            LoadRGDUsers();
        }

        if (rgd_users != null)
        {
            RGD_User user = rgd_users.GetUser(WorldGuid, player.steamID.m_SteamID);

            return user != null;
        }

        return false;
    }

    #region SaveLoadBase
    /// <summary>
    /// File.Create replaces any existing file. Exceptions from creating or writing are not caught
    /// here and reach the caller.
    /// </summary>
    void Save(string filename, RGD raftgamedata)
    {
        if (!filename.EndsWith(".rgd"))
            filename = filename + ".rgd";

        BinaryFormatter bf = new BinaryFormatter();
        using (FileStream file = File.Create(filename))
        {
            bf.Serialize(file, raftgamedata);
        }
    }

    /// <summary>
    /// Returns default(T), which is null for class types, when the file is missing or cannot be
    /// deserialized. A read error is only logged.
    /// </summary>
    public T Load<T>(string filename)
    {
        if (!filename.EndsWith(".rgd"))
            filename = filename + ".rgd";

        if (File.Exists(filename))
        {
            BinaryFormatter bf = new BinaryFormatter();
            // The binder maps the type names stored in the file to types during deserialization.
            bf.Binder = new GameTypesBinder();
            FileStream file = File.Open(filename, FileMode.Open);
            long size = file.Length;
            T data = default(T);
            bool error = false;
            try
            {
                // The cast throws if the file holds another type, and that is caught below like
                // any other read error.
                data = (T)bf.Deserialize(file);
            }
            catch (System.Exception e)
            {
                error = true;
                Debug.Log(e);
                file.Close();
            }
            file.Close();

            if (!error)
            {
                return data;
            }

        }
        return default(T);
    }

    void CreateDirectory(string path)
    {
        try
        {
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }            
        }
        catch (System.Exception e)
        {
            Debug.LogWarning(e + " _|_ " + e.Message);
        }
    }
    #endregion

    /// <summary>
    /// Builds a full snapshot of the running game: metadata and counters, floating items of every
    /// spawner, active landmarks, every networked behaviour that returns data, and the world and
    /// research-table state.
    /// </summary>
    RGD_Game CreateRGDGame()
    {
        RGD_Game rgdGame = new RGD_Game();

        // World Info
        System.DateTime time = System.DateTime.Now;
        rgdGame.name = CurrentGameFileName;
        // Stored as local-time ticks, which DateTime's long constructor turns back into a date.
        rgdGame.lastPlayedDateTicks = time.Ticks;
        rgdGame.mode = GameManager.GameMode;                 
        // The highest indices handed out so far are saved so a restored game keeps numbering above
        // them.
        rgdGame.biggestNetworkIndex = (int)NetworkUpdateManager.GetCurrentBehaviourIndex();
        rgdGame.biggestObjectIndex = (int)globalObjectIndex;
        rgdGame.timePlayedSeconds = GameManager.TimePlayed;

        // Spawners
        ObjectSpawnerManager oManager = ComponentManager<ObjectSpawnerManager>.Value;
        // Without a spawner manager no floating items are saved.
        if (oManager != null)
        {
            foreach (ObjectSpawner sp in oManager.spawners)
            {
                foreach (PickupItem_Networked item in sp.spawnedObjects)
                {
                    rgdGame.floatingItems.Add(new RGD_FloatingItem(item));
                }
            }
        }
        
        // Landmarks 
        for (int i = 0; i < WorldManager.AllLandmarks.Count; i++)
        {            
            Landmark landmark = WorldManager.AllLandmarks[i];
            // Inactive landmarks are left out. A landmark with a RaftLandmark component is saved
            // through the raft variant with that component's data.
            if (landmark.gameObject.activeInHierarchy == true)
            {
                RaftLandmark raftLandmark = landmark.GetComponent<RaftLandmark>();
                if (raftLandmark == null)
                {
                    rgdGame.landmarks.Add(new RGD_Landmark(landmark));
                }
                else
                {
                    rgdGame.landmarks.Add(new RGD_Landmark_Raft(raftLandmark, landmark));
                }
            }
        }

        // Networked Behaviours
        foreach (MonoBehaviour_ID comp in FindObjectsOfType<MonoBehaviour_ID>())
        {
            if(comp == null)
            {
                continue;
            }

            // A component returning null has nothing to store and is skipped.
            RGD rgdObject = comp.Serialize_Save();
            if(rgdObject == null)
            {
                continue;
            }

            rgdGame.behaviours.Add(rgdObject);
        }
       

        // World/Enviroment Data
        Network_Host host = ComponentManager<Network_Host>.Value;
        // World state is read through the host's references to the sky, raft, collision manager
        // and weather.
        rgdGame.world = new RGD_World(host.skyController, host.raft, host.raftCollisionManager, host.weatherManager);

        rgdGame.researchTableWorld = new RGD_ResearchTableWorld(ComponentManager<Inventory_ResearchTable>.Value);


        return rgdGame;
    }
    
    /// <summary>
    /// Rebuilds the game in a fixed order. Counters come first, then floating items, then
    /// landmarks, then behaviour, block and entity records sorted by sortingOrder. Next, raft
    /// bounds and collision initialization, and last the world state and research table.
    /// </summary>
    public void RestoreRGDGame(RGD_Game game)
    {
        // World Info
        CurrentGameFileName = game.name;
        GameManager.GameMode = game.mode;
        GameManager.TimePlayed = game.timePlayedSeconds;

        // Set before anything is spawned so objects created from now on get indices above the
        // saved maximum.
        NetworkUpdateManager.SetBehaviourIndex(game.biggestNetworkIndex);        
        SetObjectIndex(game.biggestObjectIndex);

        // Spawners
        ObjectSpawnerManager oManager = ComponentManager<ObjectSpawnerManager>.Value;
        if (oManager != null)
        {
            if (game.floatingItems != null)
            {
                foreach (RGD_FloatingItem rgdItem in game.floatingItems)
                {
                    // Items are matched to spawners by UniqueIndex and to spawnables by their
                    // saved index. An item whose spawner or spawnable no longer exists is dropped
                    // without notice.
                    ObjectSpawner spawner = oManager.spawners.Find(s => s.UniqueIndex == rgdItem.spawnerIndex);
                    if (spawner != null)
                    {
                        SpawnableFloatingObject spawnable = spawner.GetSpawnableFromIndex(rgdItem.uniqueSpawnableIndex);

                        if(spawnable != null)
                        {
                            spawner.SpawnItem(rgdItem.Position.Value, rgdItem.Rotation.Value, spawnable, rgdItem.floatingObjectIndex, rgdItem.behaviourIndex, rgdItem.poolDuplicateIndex);
                        }
                    }
                }
            }
        }

        // Landmarks
        if (game.landmarks != null)
        {
            for (int i = 0; i < game.landmarks.Count; i++)
            {
                RGD_Landmark rgdLandmark = game.landmarks[i];
                if (rgdLandmark != null)
                {
                    // Landmarks are found by uniqueLandmarkIndex, and saved entries with no match
                    // in the scene are skipped.
                    Landmark landmark = WorldManager.AllLandmarks.Find(
                       l => l.uniqueLandmarkIndex == rgdLandmark.uniqueLandmarkIndex);

                    if (landmark != null)
                    {
                        rgdLandmark.RestoreLandmark(landmark, true);
                    }                  
                }
            }
        }

        // Networked Behaviours  
        BedManager bedManager = FindObjectOfType<BedManager>();
        // The restore targets are looked up once here and shared by every case in the loop below.
        Network_Host netHost = ComponentManager<Network_Host>.Value;
        Network_Host_Entities hostEntities = ComponentManager<Network_Host_Entities>.Value;
        Network_Player player = ComponentManager<Dravelin_Network>.Value.GetLocalPlayer();
        PickupObjectManager pickupObjectManager = ComponentManager<PickupObjectManager>.Value;
        Buoyancy buoyancy = FindObjectOfType<Buoyancy>();

        if (game.behaviours != null)
        {
            // sortingOrder decides which records restore first. OrderBy is stable, so records with
            // equal order keep their saved sequence. The sorted list replaces the one on the game
            // object.
            game.behaviours = game.behaviours.OrderBy(b => b.sortingOrder).ToList();
            for (int i = 0; i < game.behaviours.Count; i++)
            {                
                RGD rgd = game.behaviours[i];                
                // Dispatches on the stored type tag, and each case casts to the matching record
                // class. Tags with no case are ignored.
                switch (rgd.type)
                {
                    // Behaviours
                    case RGDType.NetworkBehaviour_NetworkHost:                        
                        RGD_NetworkBehaviour rgdHostBehaviour = rgd as RGD_NetworkBehaviour;
                        rgdHostBehaviour.RestoreBehaviour(netHost);
                        break;
                    case RGDType.NetworkBehaviour_BedManager:
                        RGD_NetworkBehaviour rgdBedManager = rgd as RGD_NetworkBehaviour;
                        rgdBedManager.RestoreBehaviour(bedManager);
                        break;
                    case RGDType.NetworkBehaviour_NetworkEntities:
                        RGD_NetworkBehaviour rgdHostEntities = rgd as RGD_NetworkBehaviour;
                        rgdHostEntities.RestoreBehaviour(hostEntities);
                        break;
                    case RGDType.NetworkBehaviour_ObjectSpawnerManager:
                        RGD_NetworkBehaviour rgdSpawners = rgd as RGD_NetworkBehaviour;
                        rgdSpawners.RestoreBehaviour(oManager);
                        break;
                    case RGDType.NetworkBehaviour_PickupObjectManager:
                        RGD_NetworkBehaviour rgdPickupManager = rgd as RGD_NetworkBehaviour;
                        rgdPickupManager.RestoreBehaviour(pickupObjectManager);
                        break;

                    // Blocks
                    case RGDType.Block: 
                        RGD_Block rgdBlock = rgd as RGD_Block;
                        // Blocks are created through the local player's BlockCreator. RestoreBlock
                        // returns the new block so the typed cases below can restore their
                        // component state on it.
                        RestoreBlock(player.BlockCreator, rgdBlock);
                        break;
                    case RGDType.Block_Door:
                        RGD_Door rgdDoor = rgd as RGD_Door;
                        Block doorBlock = RestoreBlock(player.BlockCreator, rgdDoor);
                        rgdDoor.Restore(doorBlock.GetComponent<Door>());
                        break;
                    case RGDType.Block_Cropplot:
                        RGD_Cropplot rgdCropplot = rgd as RGD_Cropplot;
                        Block cropPlotBlock = RestoreBlock(player.BlockCreator, rgdCropplot);
                        rgdCropplot.RestoreCropplot(cropPlotBlock.GetComponent<Cropplot>(), player.PlantManager);
                        break;
                    case RGDType.Block_CookingStand:
                        RGD_CookingStand rgdCookingStand = rgd as RGD_CookingStand;
                        Block cookingStandBlock = RestoreBlock(player.BlockCreator, rgdCookingStand);                        
                        rgdCookingStand.RestoreStand(cookingStandBlock.GetComponent<CookingStand>());                        
                        break;                    
                    case RGDType.Block_Storage:
                        RGD_Storage rgdStorage = rgd as RGD_Storage;
                        Block storageBlock = RestoreBlock(player.BlockCreator, rgdStorage);
                        rgdStorage.RestoreInventory(storageBlock.GetComponent<Storage_Small>().GetInventoryReference());
                        break;
                    case RGDType.Block_AnchorStationary:
                        RGD_AnchorStationary rgdAnchorStationary = rgd as RGD_AnchorStationary;
                        Block anchorStationaryBlock = RestoreBlock(player.BlockCreator, rgdAnchorStationary);                        
                        rgdAnchorStationary.RestoreAnchor(anchorStationaryBlock.GetComponent<Anchor_Stationary>());                        
                        break;
                    case RGDType.Block_AnchorThrowable:
                        RGD_AnchorThrowable rgdAnchorThrowable = rgd as RGD_AnchorThrowable;
                        Block anchorThrowableBlock = RestoreBlock(player.BlockCreator, rgdAnchorThrowable);
                        rgdAnchorThrowable.RestoreAnchorThrowable(anchorThrowableBlock.GetComponent<Anchor_Throwable_Stand>());
                        break;
                    case RGDType.Block_ItemCollector:
                        RGD_ItemCollector rgdItemCollector = rgd as RGD_ItemCollector;
                        Block itemCollectorBlock = RestoreBlock(player.BlockCreator, rgdItemCollector);
                        rgdItemCollector.RestoreItemCollector(itemCollectorBlock.GetComponentInChildren<ItemCollector>());
                        break;
                    case RGDType.Block_Scarecrow:
                        RGD_Scarecrow rgdScarecrow = rgd as RGD_Scarecrow;
                        Block scarecrowBlock = RestoreBlock(player.BlockCreator, rgdScarecrow);
                        rgdScarecrow.RestoreScarecrow(scarecrowBlock.GetComponent<Scarecrow>());
                        break;
                    case RGDType.Block_Brick:
                        RGD_Brick rgdBrick = rgd as RGD_Brick;
                        Block brickBlock = RestoreBlock(player.BlockCreator, rgdBrick);
                        // Brick data is applied to the block itself cast to Brick_Wet, not to a
                        // component on it.
                        rgdBrick.RestoreBrick(brickBlock as Brick_Wet);
                        break;
                    case RGDType.Block_BirdsNest:
                        RGD_Birdsnest rgdBirdsnest = rgd as RGD_Birdsnest;
                        Block birdsNestBlock = RestoreBlock(player.BlockCreator, rgdBirdsnest);
                        rgdBirdsnest.RestoreBirdsNest(birdsNestBlock.GetComponent<BirdsNest>());
                        break;
                    case RGDType.Block_ResearchTable:
                        RGD_ResearchTable rgdResearchTable = rgd as RGD_ResearchTable;
                        Block researchTableBlock = RestoreBlock(player.BlockCreator, rgdResearchTable);
                        rgdResearchTable.RestoreResearchTable(researchTableBlock.GetComponent<ResearchTable>());
                        break;
                    case RGDType.Block_Sail:
                        RGD_Sail rgdSail = rgd as RGD_Sail;
                        Block sailBlock = RestoreBlock(player.BlockCreator, rgdSail);
                        rgdSail.RestoreSail(sailBlock.GetComponent<Sail>());
                        break;
                    case RGDType.Block_Sharkbait:
                        RGD_Sharkbait rgdSharkbait = rgd as RGD_Sharkbait;
                        Block sharkbaitBlock = RestoreBlock(player.BlockCreator, rgdSharkbait);
                        rgdSharkbait.RestoreSharbait(sharkbaitBlock.GetComponent<SharkBait>());
                        break;
                    case RGDType.Block_Reciever:
                        RGD_Reciever rgdReciever = rgd as RGD_Reciever;
                        Block recieverBlock = RestoreBlock(player.BlockCreator, rgdReciever);
                        // The receiver also gets the receiver info held by the host's world
                        // manager.
                        rgdReciever.Restore(recieverBlock.GetComponent<Reciever>(), netHost.worldManager.recieverInfo);
                        break;


                        // Entities
                        case RGDType.Entity_Shark:
                            RGD_Shark rgdShark = rgd as RGD_Shark;
                            // Entities are created by the host entity manager at the saved
                            // position with the saved indices, then get their remaining state.
                            Shark shark = hostEntities.CreateShark(rgdShark.Position.Value, rgdShark.entityObjectIndex, rgdShark.objectIndex, rgdShark.behaviourIndex);
                            rgdShark.RestoreShark(shark);
                            break;
                        case RGDType.Entity_Seagull:
                            RGD_Seagull rgdSeagull = rgd as RGD_Seagull;
                            Seagull seagull = hostEntities.CreateSeagull(rgdSeagull.Position.Value, rgdSeagull.entityObjectIndex, rgdSeagull.objectIndex, rgdSeagull.behaviourIndex);
                            rgdSeagull.RestoreSeagull(seagull);
                            break;

                            // Mentioned RGDTypes (normally used in child classes) are all SERIALIZABLE BEHAVIOURS (Saved over interface ID_Savable)
                        case RGDType.ID_TextWriterObject:
                            RGD_TextWriterObject rgdTextWriterObject = rgd as RGD_TextWriterObject;
                            // A text writer restores onto an existing block found by object index,
                            // so that block's record has to come earlier in the sorted order. If
                            // the block is not found, the record is skipped.
                            Block textWriterObjectBlock = BlockCreator.GetBlockByObjectIndex(rgdTextWriterObject.blockObjectIndex);
                            if (textWriterObjectBlock != null)
                            {
                                rgdTextWriterObject.RestoreTextWriterObject(textWriterObjectBlock.GetComponent<TextWriterObject>());                                
                            }
                            break;
                }
            }
        }


        RaftBounds raftBounds = FindObjectOfType<RaftBounds>();
        if (raftBounds != null)
        {
            // Raft bounds and collision are initialized only after every block has been recreated.
            raftBounds.Initialize();
        }

        RaftCollisionManager raftCollisionManager = ComponentManager<RaftCollisionManager>.Value;
        if (raftCollisionManager != null)
        {
            raftCollisionManager.Initialize();
        }

        // World Save
        Network_Host host = ComponentManager<Network_Host>.Value;
        // World state comes last, so the raft and collision manager end at the saved pose after
        // initialization.
        if (game.world != null)
        {
            game.world.RestoreWorld(host.skyController, host.raft, host.raftCollisionManager, host.weatherManager);
        }

        if (game.researchTableWorld != null)
        {
            game.researchTableWorld.RestoreResearchTableWorld(ComponentManager<Inventory_ResearchTable>.Value);
        }
    }    
    #endregion

    // Restoring from Clients and Host
    public void RestoreUser()
    {
        if(rgd_users == null)
        {
            LoadRGDUsers();
        }

        // A users file that could not be read has no user to restore
        if (rgd_users == null)
        {
            return;
        }

        // Uses the current WorldGuid, which RestoreWorld sets from the save, so this has to run
        // after the world is restored to find the right entry.
        Network_Player player = ComponentManager<Network_Player>.Value;
        RGD_User user = rgd_users.GetUser(WorldGuid, player.steamID.m_SteamID);
        if (user != null)
        {           
            user.rgdPlayer.RestorePlayer(player);
        }
    }
    
    #region Help Methods
    /// <summary>
    /// Creates the block from the item index and local pose in the record, passing its saved object
    /// and network indices. The record then applies its own block state.
    /// </summary>
    Block RestoreBlock(BlockCreator blockCreator, RGD_Block rgdBlock)
    {
        Block block = blockCreator.CreateBlock(
            ItemManager.GetItemByIndex(rgdBlock.blockIndex)
            , rgdBlock.LocalBlockPosition.Value
            , rgdBlock.LocalBlockRotation.Value
            , rgdBlock.dpsType
            , true
            , rgdBlock.blockObjectIndex
            , rgdBlock.networkedObjectIndex
            , rgdBlock.networkedBehaviourIndex);

        rgdBlock.RestoreBlock(block);
        return block;
    }

    /// <summary>
    /// A missing file starts an empty users list. An existing but unreadable file leaves rgd_users
    /// null, because Load returns default.
    /// </summary>
    void LoadRGDUsers()
    {
        if (File.Exists(RGDUserPath))
        {
            rgd_users = Load<RGD_Users>(RGDUserPath);
        }
        else
        {
            rgd_users = new RGD_Users();
        }
        
    }
    #endregion
}
