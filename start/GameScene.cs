/*
 * Builds the game scene in code: each manager, the raft, water, sky and canvas, with their
 * inspector values and the references between them. Build first makes the GameManager, event
 * system, pools, particle manager, sky, water and raft body. It then makes the network and world
 * managers, weather, spawners and seagulls, hands the main objects to GameManager and
 * Network_Host, and builds the canvas last. Private fields are filled by name through Set and
 * Field. Prefabs come from EngineHost's registry by name, and Template makes and registers a
 * prefab only when that name has none, so later calls share it.
 */
using static Prefabs;
using System;
using System.Collections.Generic;
using System.Reflection;
using FMODUnity;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// Prefabs this scene refers to by name (EngineHost.FindAsset), made by the prefab builder:
//   Seagull, Shark, Arrow_Stone, DropBarrel, Floating_Plank, Floating_Plastic, Floating_Thatch, Floating_Barrel,
//   Landmark_Island, Landmark_RadioTower, Landmark_Raft, and the prefab named by each block's colliderPrefabPoolname.
// Made here when no prefab of that name is registered: the particle pools (Blood_Spear, Particle_*, WaterPlant,
//   WaterSplash_*), SeagullPoint and the canvas row prefabs (RecipeMenuItem, RecipeMenuSubItem, BuildingUI_CostBox,
//   BuildingUI_CostBox_Crafting, BuildingUI_CostBox_Sub, BuildingUI_CostBox_Sub_Crafting, ResearchMenuItem,
//   BingoMenuItem, AvaialableResearchItem, InventoryPickupMenuItem, ColorButton, BlockButton).
// Assets in src/Resources: Spawners/*, Weather/*, Colors/*.

/// <summary>
/// The game scene as the engine would load it: the managers, the raft, water, sky and the canvas with its
/// menus and HUD, with the values and references a scene holds. Art is left blank.
/// </summary>
public static class GameScene
{
    /// <summary>GameManager.useCheats of the scene.</summary>
    public static bool Cheats;

    /// <summary>
    /// These particle effect pools are made in every scene. BuildPools adds to them the tree
    /// effects named on landmark prefabs, and a name already listed here is pooled only once.
    /// </summary>
    static readonly string[] ParticlePools =
    {
        "Blood_Spear", "Particle_BlockBreak", "Particle_BlockBuild", "Particle_BlockBuildPlaceable", "Particle_ProjectileHit",
        "WaterPlant", "WaterSplash_Hook", "WaterSplash_Paddle", "WaterSplash_Player"
    };

    public static void Build()
    {
        GameObject gm = Obj("GameManager");
        GameManager gameManager = gm.AddComponent<GameManager>();
        // Cheats is read only here, so it has to be set before Build runs.
        gameManager.useCheats = Cheats;
        gameManager.cursorTexture = new Texture2D(32, 32, TextureFormat.RGBA32, false, false);

        // The EventSystem lets the canvas's buttons, sliders and event triggers receive pointer
        // events.
        new GameObject("EventSystem").AddComponent<EventSystem>();
        // Pools are made before the spawners, which fetch the island landmark from the pool named
        // "Landmark_Island".
        BuildPools();
        new GameObject("ParticleManager").AddComponent<ParticleManager>();
        AzureSkyController sky = new GameObject("Sky").AddComponent<AzureSkyController>();
        sky.Azure_Timeline = 8f;
        sky.Azure_DayCycle = 30f;

        // The sea: its height is the sea level (0); the profiles the weathers blend between.
        GameObject waterGo = Obj("Water");
        UltimateWater.Water water = waterGo.AddComponent<UltimateWater.Water>();
        UltimateWater.WaterProfileBlend blend = waterGo.AddComponent<UltimateWater.WaterProfileBlend>();
        // The Network_Water on this same object is the one Network_Host is given later.
        waterGo.AddComponent<Network_Water>();

        GameObject floating = Obj("FloatingObjectParent");
        floating.tag = "FloatingObjectParent";
        Transform raftFollow = Obj("RaftFollowParent").transform;

        // The raft: the physics body drifts with its own foundation colliders (which the project's layer matrix
        // keeps from colliding with blocks); the raft's transform trails it and carries the buoyancy pivots, the
        // blocks (under the locked pivot, aimed at as themselves), the spawners and the seagull points.
        GameObject bodyGo = Obj("RaftBody");
        bodyGo.layer = LayerMask.NameToLayer("Raft");
        // The body's foundation colliders are kept from hitting blocks at runtime as well, by
        // ignoring collisions between the Raft and Block layers.
        Physics.IgnoreLayerCollision(bodyGo.layer, LayerMask.NameToLayer("Block"));
        // Build quads are only aimed at by the builder's rays: in the layer matrix they touch nothing.
        for (int layer = 0; layer < 32; layer++) Physics.IgnoreLayerCollision(LayerMask.NameToLayer("BuildQuad"), layer);
        Rigidbody body = bodyGo.AddComponent<Rigidbody>();
        // With gravity off, the body stays at its height, and drag 1 damps any velocity it gets.
        body.useGravity = false;
        body.drag = 1f;
        // The manager sits on the body, so the colliders it makes become the body's children, on
        // its layer, and move with it.
        RaftCollisionManager collisionManager = bodyGo.AddComponent<RaftCollisionManager>();

        GameObject raftGo = Obj("Raft");
        Raft raft = raftGo.AddComponent<Raft>();
        StudioEventEmitter idle = Obj("IdleSound", raftGo.transform).AddComponent<StudioEventEmitter>();
        idle.Event = "event:/Raft/Idle";
        Set(raft, "body", body);
        Set(raft, "eventEmitter_idle", idle);
        // The anchored sound is given as an event path string, not as an emitter.
        Set(raft, "eventRef_anchored", "event:/Raft/Anchored");

        GameObject buoyancyGo = Obj("Buoyancy", raftGo.transform);
        Buoyancy buoyancy = buoyancyGo.AddComponent<Buoyancy>();
        RaftBounds bounds = buoyancyGo.AddComponent<RaftBounds>();
        Transform rotatePivot = Obj("BuoyancyPivot", buoyancyGo.transform).transform;
        // The locked pivot sits under the rotate pivot, so whatever hangs under it follows the
        // buoyancy's tilt. It is also GameManager.lockedPivot, where RGD_Player re-parents a
        // player saved on the raft.
        Transform lockedPivot = Obj("LockedPivot", rotatePivot).transform;
        Set(raft, "buoyancy", buoyancy);
        Set(buoyancy, "rotateYTransform", raftGo.transform);
        Set(buoyancy, "lockedPivot", lockedPivot);
        Set(buoyancy, "rotatePivot", rotatePivot);
        Set(buoyancy, "raftBounds", bounds);
        // Five float points: the centre, plus one block size out to the left, right, front and
        // back, such as PointL at (-BlockSize, 0, 0). Each goes into Buoyancy's field named
        // "point" plus its letter, such as pointL.
        foreach ((string point, Vector3 at) in new[] { ("L", Vector3.left), ("R", Vector3.right), ("T", Vector3.forward), ("B", Vector3.back), ("C", Vector3.zero) })
        {
            GameObject p = Obj("Point" + point, buoyancyGo.transform);
            p.transform.localPosition = at * BlockCreator.BlockSize;
            p.AddComponent<WaterFloatDravelin>().updatePerSecond = 10f;
            Set(buoyancy, "point" + point, p.transform);
        }

        // The raft's own bed: players first appear at it (high enough to land on the first foundations, which
        // are laid a moment later) and respawn at its points, standing on the raft, when no other bed is near.
        GameObject bedGo = Obj("RespawnPointBed", lockedPivot);
        bedGo.tag = "RespawnPointBed";
        // The bed sits 3 above the locked pivot, and its respawn and sleep points sit 2 below the
        // bed, so both end up 1 above the pivot.
        bedGo.transform.localPosition = new Vector3(0f, 3f, 0f);
        Bed bed = bedGo.AddComponent<Bed>();
        bed.canBeRemoved = false;
        Transform respawn = Obj("RespawnPoint", bedGo.transform).transform, sleep = Obj("SleepPoint", bedGo.transform).transform;
        respawn.localPosition = sleep.localPosition = new Vector3(0f, -2f, 0f);
        Set(bed, "respawnPoint", respawn);
        Set(bed, "sleepPoint", sleep);

        gameManager.skyController = sky;
        // raftColliderParent is the body, whose children are the foundation colliders that
        // RaftCollisionManager makes.
        gameManager.raftColliderParent = bodyGo.transform;
        gameManager.water = water;
        gameManager.buoyancy = buoyancy;
        gameManager.lockedPivot = lockedPivot;
        gameManager.buoyancyPivot = rotatePivot;
        gameManager.raftFollowParent = raftFollow;

        // Network and world managers.
        GameObject hostGo = Obj("Network_Host");
        Network_Host host = hostGo.AddComponent<Network_Host>();
        Network_Host_Entities entities = Obj("Network_Host_Entities").AddComponent<Network_Host_Entities>();
        // Asset gives null when no prefab of that name is registered, and the field then stays
        // null.
        Set(entities, "seagullPrefab", Asset<Seagull>("Seagull"));
        Set(entities, "sharkPrefab", Asset<Shark>("Shark"));
        Set(host, "entities", entities);
        Obj("NetworkUpdateManager").AddComponent<NetworkUpdateManager>();
        Obj("PickupObjectManager").AddComponent<PickupObjectManager>();
        BedManager bedManager = Obj("BedManager").AddComponent<BedManager>();
        bedManager.canSleepAfterTime = 21f;
        bedManager.wakeUpTime = 6f;
        WorldManager world = Obj("WorldManager").AddComponent<WorldManager>();
        // WorldManager is given the raft's transform, not the physics body.
        Set(world, "raft", raftGo.transform);
        TextWriterManager textWriter = Obj("TextWriterManager").AddComponent<TextWriterManager>();
        // BuildWeather also adds each weather's water profile to the sea's profile blend, so it
        // needs the blend made above.
        WeatherManager weather = BuildWeather(blend);
        // The spawners are made under the raft's transform, so they move with the raft.
        ObjectSpawnerManager spawners = BuildSpawners(raftGo.transform);

        // The seagull parent also hangs under the raft, and its intervals are Interval_Float
        // ranges made by Range.
        SeagullParent seagulls = Obj("SeagullParent", raftGo.transform).AddComponent<SeagullParent>();
        Set(seagulls, "hoverHeightCenter", 6f);
        Set(seagulls, "hoverHeightAboveTop", Range(0f, 4f));
        Set(seagulls, "hoverCircleRadius", Range(6f, 12f));
        Set(seagulls, "spawnSeagullInterval", Range(3f, 6f));
        Set(seagulls, "networkEntities", entities);
        // Template makes the SeagullPoint prefab only when none is registered under that name; the
        // component is then taken from whichever prefab is used.
        Set(seagulls, "seagullPointPrefab", Template("SeagullPoint", () =>
        {
            GameObject point = Obj("SeagullPoint");
            Set(point.AddComponent<SeagullPoint>(), "rotationSpeedInterval", Range(5f, 15f));
            return point;
        }).GetComponent<SeagullPoint>());

        // Network_Host gets its references only after every object they point to exists.
        host.water = waterGo.GetComponent<Network_Water>();
        host.raft = raft;
        host.raftCollisionManager = collisionManager;
        host.skyController = sky;
        host.spawnerManager = spawners;
        host.worldManager = world;
        host.textWriterManager = textWriter;
        host.weatherManager = weather;

        // The canvas comes last because its death and text writer menus are wired to gameManager
        // and textWriter.
        BuildCanvas(gameManager, textWriter);
    }

    // ---- pools ----
    static void BuildPools()
    {
        PoolManager pools = Obj("PoolManager").AddComponent<PoolManager>();
        // Each pool is named after the prefab it holds, with initialPoolSize set to size, and the
        // PoolManager keeps it in its objectPools list.
        void Pool(string name, GameObject prefab, int size)
        {
            ObjectPool pool = new ObjectPool { name = name };
            Set(pool, "objectPrefab", prefab);
            Set(pool, "initialPoolSize", size);
            pools.objectPools.Add(pool);
        }
        // The particle pools, and those the data names: block collider prefabs and tree chop effects.
        HashSet<string> effects = new HashSet<string>(ParticlePools), colliders = new HashSet<string>();
        // Hash sets keep each name once, however many blocks or trees share it. Every item's block
        // prefab is checked for each DPS value. The null-conditional skips items without buildable
        // settings, and only blocks that name a collider pool add that name.
        foreach (Item_Base item in ItemManager.GetAllItems())
            foreach (DPS dps in Enum.GetValues(typeof(DPS)))
                if (item.settings_buildable?.GetBlockPrefab(dps) is Block block && !string.IsNullOrEmpty(block.colliderPrefabPoolname))
                    colliders.Add(block.colliderPrefabPoolname);
        // A landmark that is not registered is skipped; the trees inside it, inactive ones
        // included, add their particleSystemName when it is set.
        foreach (string landmark in new[] { "Landmark_Island", "Landmark_RadioTower", "Landmark_Raft" })
            if (EngineHost.FindAsset(landmark) is GameObject prefab)
                foreach (Tree tree in prefab.GetComponentsInChildren<Tree>(true))
                    if (Field(tree, "particleSystemName").GetValue(tree) is string effect && effect != "")
                        effects.Add(effect);
        // An effect with no registered prefab gets one made here: a ParticleSystem that does not
        // loop and lasts one second, pooled three deep.
        foreach (string name in effects)
            Pool(name, Template(name, () =>
            {
                GameObject effect = Obj(name);
                ParticleSystem.MainModule main = effect.AddComponent<ParticleSystem>().main;
                main.loop = false;
                main.duration = 1f;
                main.startLifetime = 1f;
                return effect;
            }), 3);
        foreach (string name in colliders)
            Pool(name, EngineHost.FindAsset(name) as GameObject, 10);
        Pool("Arrow_Stone", EngineHost.FindAsset("Arrow_Stone") as GameObject, 5);
        Pool("DropBarrel", EngineHost.FindAsset("DropBarrel") as GameObject, 3);
        Pool("Landmark_Island", EngineHost.FindAsset("Landmark_Island") as GameObject, 1);
    }

    // ---- weather: a calm, a cloudy and a rainy weather; weather 0 is set at start ----
    static WeatherManager BuildWeather(UltimateWater.WaterProfileBlend blend)
    {
        GameObject go = Obj("WeatherManager");
        WeatherManager manager = go.AddComponent<WeatherManager>();
        // The manager's own connection list is read by reflection and filled in place.
        List<WeatherConnection> connections = (List<WeatherConnection>)Field(manager, "weatherConnections").GetValue(manager);
        void Connect(Weather weather, string asset, float weight)
        {
            weather.weatherAsset = Resources.Load<WeatherAsset>("Weather/" + asset);
            // A profile is added only once, even when several weathers share it. Its weight starts
            // at 0 in the same position in _Weights, so the two lists stay matched index for
            // index.
            if (!blend._Profiles.Contains(weather.weatherAsset.waterProfile))
            {
                blend._Profiles.Add(weather.weatherAsset.waterProfile);
                blend._Weights.Add(0f);
            }
            // spawnChance is the weight written as text, such as "50%"; the three weights 50, 30
            // and 20 add up to 100.
            connections.Add(new WeatherConnection { weatherObject = weather, weight = weight, spawnChance = weight + "%" });
        }
        Connect(Obj("Weather_Calm", go.transform).AddComponent<Weather>(), "Weather_Calm", 50f);
        Connect(Obj("Weather_Cloudy", go.transform).AddComponent<Weather>(), "Weather_Cloudy", 30f);

        GameObject rainGo = Obj("Weather_Rain", go.transform);
        GameObject drops = Obj("RainParticles", rainGo.transform, false);
        ParticleController particles = drops.AddComponent<ParticleController>();
        // The particle controller's parent is its own object, which holds the Drops particle
        // system as a child.
        particles.particleParent = drops.transform;
        Obj("Drops", drops.transform).AddComponent<ParticleSystem>();
        ActivateUnderWater underWater = drops.AddComponent<ActivateUnderWater>();
        underWater.reverse = true;
        underWater.activeScript = false;
        Weather_Rain rain = rainGo.AddComponent<Weather_Rain>();
        // The rain is given the particle controller and the under-water component made just above.
        Set(rain, "localOffsetFromPlayer", new Vector3(0f, 10f, 0f));
        Set(rain, "particleController", particles);
        Set(rain, "activeUnderWaterScript", underWater);
        Connect(rain, "Weather_Rain", 20f);
        return manager;
    }

    // ---- spawners: debris (planks, items), landmarks, the receiver's radar target and the story raft ----
    static ObjectSpawnerManager BuildSpawners(Transform raft)
    {
        GameObject go = Obj("ObjectSpawnerManager", raft);
        ObjectSpawnerManager manager = go.AddComponent<ObjectSpawnerManager>();
        // Each spawnable takes its position in prefabs as its uniqueIndex, with rotation limits
        // from zero to 360 degrees about Y. A name that is not registered gives a null prefab.
        ObjectSpawner Spawner(string name, uint index, string asset, float distance, float removeDistance, params string[] prefabs)
        {
            GameObject spawnerGo = Obj(name, go.transform);
            ObjectSpawner spawner = spawnerGo.AddComponent<ObjectSpawner>();
            spawner.UniqueIndex = index;
            // The spawn settings are loaded from Resources/Spawners by asset name; Resources.Load
            // gives null when no such asset exists.
            spawner.spawnSettingsAsset = Resources.Load<ObjectSpawnerAsset>("Spawners/" + asset);
            spawner.spawnDistanceFromRaft = distance;
            spawner.removeDistanceFromRaft = removeDistance;
            for (int i = 0; i < prefabs.Length; i++)
                spawner.spawnableObjects.Add(new SpawnableFloatingObject
                {
                    uniqueIndex = (uint)i,
                    prefab = EngineHost.FindAsset(prefabs[i]) as GameObject,
                    recieveOnSpawnMessage = true,
                    minRotation = Vector3.zero,
                    maxRotation = new Vector3(0f, 360f, 0f)
                });
            return spawner;
        }
        // Wide makes a spawn area of the given horizontal and vertical size, with no offset set.
        SpawnPosition Wide(float width, float depth) => new SpawnPosition { horizontalSize = width, verticalSize = depth };

        manager.plankSpawner = Spawner("PlankSpawner", 0, "Spawner_Planks", 40f, 60f, "Floating_Plank");
        manager.plankSpawner.spawnPositions = new[] { Wide(25f, 5f) };
        manager.itemSpawner = Spawner("ItemSpawner", 1, "Spawner_Items", 40f, 60f, "Floating_Plastic", "Floating_Thatch", "Floating_Barrel");
        manager.itemSpawner.spawnPositions = new[] { Wide(25f, 5f) };
        // Index 2 is Floating_Barrel, the third name passed; plastic and thatch keep their default
        // chance.
        manager.itemSpawner.spawnableObjects[2].spawnChance = 20f;

        manager.landmarkSpawner = Spawner("LandmarkSpawner", 2, "Spawner_Landmarks", 250f, 400f, "Landmark_Island");
        manager.landmarkSpawner.maxSpawnedObjects = 1;
        // The landmark area has a horizontal offset of 40 and measures 15 by 20, with at most one
        // landmark spawned at a time.
        manager.landmarkSpawner.spawnPositions = new[] { new SpawnPosition { horizontalOffset = 40f, horizontalSize = 15f, verticalSize = 20f } };
        manager.landmarkSpawner.gameObject.AddComponent<LandmarkSpawner>();
        // The island is reused from its pool, its pickups reset by the landmark spawner on each spawn.
        manager.landmarkSpawner.spawnableObjects[0].typeToSpawn = ObjectSpawnType.Pool;
        manager.landmarkSpawner.spawnableObjects[0].poolName = "Landmark_Island";

        // Two prefabs are offered here, index 0 the radio tower and index 1 the island, with at
        // most one spawned.
        ObjectSpawner radar = Spawner("RadarSpawner", 3, "Spawner_Once", 250f, 400f, "Landmark_RadioTower", "Landmark_Island");
        radar.maxSpawnedObjects = 1;
        radar.removeItemsAutomatically = false;
        radar.gameObject.AddComponent<RadarSpawner>().spawnPointDistance = Range(1500f, 2500f);

        ObjectSpawner story = Spawner("FjuttSpawner", 4, "Spawner_Once", 100f, 400f, "Landmark_Raft");
        story.maxSpawnedObjects = 1;
        // The story raft's area has a horizontal offset of 20 and measures 5 by 10, closer in than
        // the landmarks.
        story.spawnPositions = new[] { new SpawnPosition { horizontalOffset = 20f, horizontalSize = 5f, verticalSize = 10f } };
        story.spawnStart = GameManager.IsInNewGame; // once a save: a loaded world brings back its own from the save
        story.spawnableObjects[0].hasNetworkBehaviour = true;
        story.gameObject.AddComponent<FjuttSpawner>();

        go.AddComponent<FloatingObjectRotator>();
        return manager;
    }

    // ---- the canvas: HUD, menus and the parents the player's inventory and hotbar go under ----
    static void BuildCanvas(GameManager gameManager, TextWriterManager textWriter)
    {
        GameObject canvasGo = Ui("Canvas", null);
        Transform c = canvasGo.transform;
        CanvasHelper canvas = canvasGo.AddComponent<CanvasHelper>();
        canvasGo.AddComponent<CanvasDisabler>();
        // Menus go straight into CanvasHelper's private menu list; each call to Menu adds one
        // GameMenu with the objects that make it up.
        List<GameMenu> menus = (List<GameMenu>)Field(canvas, "menus").GetValue(canvas);
        GameMenu Menu(MenuType type, params GameObject[] objects)
        {
            GameMenu menu = new GameMenu { menuType = type };
            menu.menuObjects.AddRange(objects);
            menus.Add(menu);
            return menu;
        }

        // HUD
        canvas.displayTextManager = Ui("DisplayTexts", c).AddComponent<DisplayTextManager>();
        canvas.healthSlider = StatSlider(c, "HealthSlider");
        canvas.hungerSlider = StatSlider(c, "HungerSlider");
        canvas.thirstSlider = StatSlider(c, "ThirstSlider");
        // The fatigue slider starts inactive, and its bar is set into the UISlider's
        // sliderComponent field.
        GameObject fatigue = Ui("FatigueSlider", c, false);
        UISlider fatigueSlider = fatigue.AddComponent<UISlider>();
        Set(fatigueSlider, "sliderComponent", Bar(fatigue.transform, "Slider"));
        Set(canvas, "fatigueSlider", fatigueSlider);
        // The Filled image type lets the circle show progress through fillAmount.
        Image loadCircle = Img(c, "LoadCircle", false);
        loadCircle.type = Image.Type.Filled;
        Set(canvas, "loadCircle", loadCircle);
        Set(canvas, "bloodSplatter", Fade(c, "BloodSplatter"));
        canvas.binocularImage = Img(c, "BinocularImage", false).gameObject;
        canvas.genericBlackFade = Fade(c, "BlackFade");
        gameManager.sleepFadePanel = Fade(c, "SleepFade");

        InventoryPickup pickups = Ui("InventoryPickup", c).AddComponent<InventoryPickup>();
        // Pickup rows come from one prefab, 200 by 30, holding an item image and a text.
        pickups.menuItemPrefab = Template("InventoryPickupMenuItem", () =>
        {
            GameObject row = Ui("InventoryPickupMenuItem", null);
            ((RectTransform)row.transform).sizeDelta = new Vector2(200f, 30f);
            InventoryPickupMenuItem item = row.AddComponent<InventoryPickupMenuItem>();
            Set(item, "itemImage", Img(row.transform, "Image"));
            Set(item, "itemText", Label(row.transform, "Text"));
            return row;
        }).GetComponent<InventoryPickupMenuItem>();
        Set(pickups, "numberOfItems", 6);

        // The research notification below is added to this manager's private notifications list,
        // which is reached by reflection.
        NotificationManager notifications = Ui("Notifications", c).AddComponent<NotificationManager>();
        GameObject researchNote = Ui("Notification_Research", notifications.transform);
        Notification_Research research = researchNote.AddComponent<Notification_Research>();
        research.identifier = "Research";
        Set(research, "animator", researchNote.AddComponent<Animator>());
        Set(research, "timeOnScreen", 3f);
        Set(research, "text_learnedItem", Label(researchNote.transform, "LearnedItem"));
        Set(research, "text_researchedBy", Label(researchNote.transform, "ResearchedBy"));
        Set(research, "image_item", Img(researchNote.transform, "Item"));
        ((List<Notification>)Field(notifications, "notifications").GetValue(notifications)).Add(research);

        GameObject inventoryParent = Ui("InventoryParent", c);
        inventoryParent.tag = "InventoryParent";
        GameObject hotbarParent = Ui("HotbarParent", c);
        hotbarParent.tag = "HotbarParent";
        // The research table is built under the inventory parent, beside the place where the
        // player's inventory goes.
        BuildResearchTable(inventoryParent.transform);

        // Inventory menu: the crafting menu (the player's inventory joins it when the player is made).
        Menu(MenuType.Inventory, BuildCraftingMenu(c));

        // Pause menu
        GameObject pauseGo = Ui("PauseMenu", c);
        PauseMenu pause = pauseGo.AddComponent<PauseMenu>();
        GameObject pausePanel = Ui("PausePanel", pauseGo.transform);
        GameObject buttons = Ui("Buttons", pausePanel.transform);
        GameObject yesNo = Ui("YesNoPanel", pausePanel.transform);
        pause.pausePanel = pausePanel;
        pause.yesNoPanel = yesNo;
        pause.buttonHolderPanel = buttons;
        // The save button's text is the child label that Btn adds, found with
        // GetComponentInChildren.
        Button save = Btn(buttons.transform, "SaveButton", pause.SaveGame);
        Set(pause, "button_save", save);
        Set(pause, "text_save", save.GetComponentInChildren<Text>());
        Set(pause, "text_gamemode", Label(pausePanel.transform, "GameMode"));
        Set(pause, "text_host", Label(pausePanel.transform, "Host"));
        Btn(buttons.transform, "ContinueButton", pause.ContinuePlaying);
        Btn(buttons.transform, "OptionsButton", pause.OpenOptionMenu);
        Btn(buttons.transform, "ExitToMenuButton", pause.ExitToMainMenuButton);
        Btn(buttons.transform, "ExitGameButton", pause.ExitApplicationButton);
        Btn(yesNo.transform, "YesButton", pause.YesExit);
        Btn(yesNo.transform, "NoButton", pause.NoExit);
        // Only the pause panel is the menu object; the PauseMenu component stays on its parent.
        Menu(MenuType.PauseMenu, pausePanel);

        // Build menu: a button for each block, made by BuildMenu.Initialize when the local player starts (it
        // looks up each new button's text, so the panel is open until the menu is first closed).
        GameObject buildGo = Ui("BuildMenu", c);
        BuildMenu build = buildGo.AddComponent<BuildMenu>();
        GameObject buildPanel = Ui("Panel", buildGo.transform);
        Set(build, "blockButtonParent", Ui("Blocks", buildPanel.transform).transform);
        Set(build, "blockButtonPrefab", Template("BlockButton", () =>
        {
            GameObject button = Ui("BlockButton", null);
            button.AddComponent<Button>().targetGraphic = button.AddComponent<Image>();
            Label(button.transform, "Text");
            return button;
        }).GetComponent<Button>());
        Menu(MenuType.BuildMenu, buildPanel);

        // The paint menu is the colour picker's panel, which starts inactive.
        Menu(MenuType.PaintMenu, BuildColorPicker(c));

        // Text writer menu: the sign text being written and the button that finishes it.
        GameObject writerPanel = Ui("TextWriterMenu", c, false);
        Set(textWriter, "inputField", Ui("InputField", writerPanel.transform).AddComponent<InputField>());
        // The done button calls Button_Finished on this textWriter, the same one Network_Host
        // holds.
        Btn(writerPanel.transform, "DoneButton", textWriter.Button_Finished);
        Menu(MenuType.TextWriter, writerPanel);

        GameObject deathGo = Ui("DeathMenu", c, false);
        DeathMenu death = deathGo.AddComponent<DeathMenu>();
        Label(deathGo.transform, "FindBed", Helper.GetTerm("DeathMenu/FindBed"));
        Btn(deathGo.transform, "Button_Respawn", death.Button_Respawn);
        // DeathMenu is set into GameManager's deathMenu field as well as being listed as a menu.
        Set(gameManager, "deathMenu", death);
        Menu(MenuType.DeathMenu, deathGo);

        // The cheat input field starts inactive and makes up the whole Cheat menu.
        canvas.cheatInput = Ui("CheatInput", c, false).AddComponent<InputField>();
        Menu(MenuType.Cheat, canvas.cheatInput.gameObject);
    }

    static GameObject BuildCraftingMenu(Transform c)
    {
        GameObject go = Ui("CraftingMenu", c);
        CraftingMenu crafting = go.AddComponent<CraftingMenu>();
        GameObject panel = Ui("Panel", go.transform);
        Transform categories = Ui("Categories", panel.transform).transform;
        // There is one button per CraftingCategory other than Nothing, named after the category.
        // Call fixes each button's category number when the button is made.
        foreach (CraftingCategory category in Enum.GetValues(typeof(CraftingCategory)))
            if (category != CraftingCategory.Nothing)
                Btn(categories, category.ToString(), Call<int>(crafting.SelectCategory, (int)category));
        Set(crafting, "recipeMenuItemParent", Ui("Recipes", panel.transform).transform);
        Set(crafting, "recipeMenuItemPrefab", Template("RecipeMenuItem", () =>
        {
            GameObject row = Ui("RecipeMenuItem", null);
            RecipeMenuItem item = row.AddComponent<RecipeMenuItem>();
            // The SubCategory button is both the row's clickable text and its textTransform.
            Button text = Btn(row.transform, "SubCategory", item.OnClickItemText);
            Set(item, "textTransform", text);
            Set(item, "text_subCategory", text.GetComponentInChildren<Text>());
            Set(item, "subItemParent", (RectTransform)Ui("SubItems", row.transform).transform);
            // The sub-item prefab is a nested Template, made only while the row prefab itself is
            // being made.
            Set(item, "subItemPrefab", Template("RecipeMenuSubItem", () =>
            {
                GameObject sub = Ui("RecipeMenuSubItem", null);
                ((RectTransform)sub.transform).sizeDelta = new Vector2(50f, 50f);
                RecipeMenuSubItem subItem = sub.AddComponent<RecipeMenuSubItem>();
                Image image = sub.AddComponent<Image>();
                Button button = sub.AddComponent<Button>();
                button.targetGraphic = image;
                button.onClick.AddListener(subItem.OnButtonClick);
                Set(subItem, "image_item", Img(sub.transform, "Item"));
                return sub;
            }).GetComponent<RecipeMenuSubItem>());
            return row;
        }).GetComponent<RecipeMenuItem>());

        // The selected recipe: name, description, cost and the craft button.
        GameObject box = Ui("SelectedRecipeBox", panel.transform);
        SelectedRecipeBox selected = box.AddComponent<SelectedRecipeBox>();
        ((RectTransform)box.transform).sizeDelta = new Vector2(300f, 200f);
        selected.recipeLabel = Label(box.transform, "Label");
        selected.recipeDescription = Label(box.transform, "Description");
        selected.craftAmountText = Label(box.transform, "CraftAmount");
        selected.recipeImage = Img(box.transform, "Image");
        // The craft button is made with no listener.
        selected.craftButton = Btn(box.transform, "CraftButton", null);
        Set(selected, "itemDescriptionRect", (RectTransform)selected.recipeDescription.transform);
        GameObject costs = Ui("Costs", box.transform);
        costs.AddComponent<VerticalLayoutGroup>().spacing = 5f;
        Set(selected, "costBoxParent", (RectTransform)costs.transform);
        // The cost collection is added to the Costs object itself, whose vertical layout spaces
        // the cost boxes 5 apart.
        Set(selected, "costCollection", Costs(costs.transform, true));
        Set(selected, "contentSizeFitter", box.AddComponent<ContentSizeFitter>());
        Set(crafting, "selectedRecipeBox", selected);
        // The panel, not the CraftingMenu's own object, is returned as the Inventory menu object.
        return panel;
    }

    static void BuildResearchTable(Transform inventoryParent)
    {
        GameObject go = Ui("Inventory_ResearchTable", inventoryParent);
        Inventory_ResearchTable table = go.AddComponent<Inventory_ResearchTable>();
        InventoryVisuals(table, go.transform);
        // Slot is looked up as a registered GameObject; Asset gives null when none is registered.
        table.slotPrefab = Asset<GameObject>("Slot");
        table.slotSize = 60f;
        Set(table, "content", (RectTransform)Ui("Content", go.transform).transform);
        Set(table, "researchItemContent", (RectTransform)Ui("ResearchItems", go.transform).transform);
        Set(table, "researchButton", Btn(go.transform, "ResearchButton", table.ResearchButton));
        Set(table, "researchedText", Label(go.transform, "Researched", Helper.GetTerm("Game/Researched")));
        Set(table, "eventRef_Research", "event:/UI/Research");
        Set(table, "eventRef_Learn", "event:/UI/Learn");
        Set(table, "availableItemPrefab", Template("AvaialableResearchItem", () =>
        {
            GameObject row = Ui("AvaialableResearchItem", null);
            AvaialableResearchItem item = row.AddComponent<AvaialableResearchItem>();
            Set(item, "image", Img(row.transform, "Image"));
            Set(item, "canvasGroup", row.AddComponent<CanvasGroup>());
            return row;
        }).GetComponent<AvaialableResearchItem>());
        Set(table, "menuItemPrefab", Template("ResearchMenuItem", () =>
        {
            GameObject row = Ui("ResearchMenuItem", null);
            ((RectTransform)row.transform).sizeDelta = new Vector2(400f, 60f);
            ResearchMenuItem item = row.AddComponent<ResearchMenuItem>();
            // The question mark sprite covers a whole blank 8x8 texture, with its pivot in the
            // centre.
            Set(item, "questionmarkSprite", Sprite.Create(new Texture2D(8, 8, TextureFormat.RGBA32, false, false), new Rect(0f, 0f, 8f, 8f), new Vector2(0.5f, 0.5f)));
            Set(item, "lockImage", Img(row.transform, "Lock"));
            Set(item, "itemImage", Img(row.transform, "Item"));
            Set(item, "backgroundImage", row.AddComponent<Image>());
            Set(item, "bingoParent", (RectTransform)Ui("Bingo", row.transform).transform);
            Set(item, "learnButton", Btn(row.transform, "LearnButton", item.LearnButton));
            Set(item, "learnedText", Label(row.transform, "Learned", Helper.GetTerm("Game/Learned")));
            Set(item, "canvasgroup", row.AddComponent<CanvasGroup>());
            // Pointer enter and exit on each row call ResearchEnter and ResearchExit with that
            // row's own item.
            Pointer(row.AddComponent<EventTrigger>(), item, nameof(ResearchEnter), nameof(ResearchExit));
            // The bingo row prefab is made inside the research row's Template, so only when that
            // row prefab is first made.
            Set(item, "bingoItemPrefab", Template("BingoMenuItem", () =>
            {
                GameObject bingo = Ui("BingoMenuItem", null);
                BingoMenuItem bingoItem = bingo.AddComponent<BingoMenuItem>();
                Set(bingoItem, "itemImage", Img(bingo.transform, "Item"));
                Set(bingoItem, "researchCheckbox", Img(bingo.transform, "Checkbox", false).gameObject);
                return bingo;
            }).GetComponent<BingoMenuItem>());
            return row;
        }).GetComponent<ResearchMenuItem>());
    }

    static GameObject BuildColorPicker(Transform c)
    {
        GameObject go = Ui("ColorPicker", c);
        GameObject panel = Ui("Panel", go.transform, false);
        // Every ColorValue under Resources/Colors becomes a collection of one colour, ordered by
        // load order, and the pie gets one slice per colour.
        ColorValue[] colors = Resources.LoadAll<ColorValue>("Colors");
        RectTransform layer = (RectTransform)Ui("Layer0", panel.transform).transform;
        List<ColorCollection> collections = new List<ColorCollection>();
        for (int i = 0; i < colors.Length; i++)
            collections.Add(new ColorCollection { name = colors[i].name, order = i, colorValues = new List<ColorValue> { colors[i] } });
        ColorPicker picker = go.AddComponent<ColorPicker>();
        picker.cursorCostCollection = Costs(Ui("CursorCost", panel.transform).transform, false);
        picker.normalTextColor = Color.white;
        picker.disabledTextColor = new Color(0.5f, 0.5f, 0.5f);
        picker.disabledAlpha = 0.3f;
        // All colours share a single layer parent, Layer0.
        Set(picker, "colorLayerParents", new[] { layer });
        Set(picker, "pieSliceCount", colors.Length);
        Set(picker, "colorCollections", collections);
        // Each counter goes into the field named after it, such as "red" into redCounter, with a
        // text, a canvas group, an animator and the picker.
        foreach (string counter in new[] { "red", "yellow", "blue", "white", "black" })
        {
            GameObject counterGo = Ui(counter + "Counter", panel.transform);
            Set(picker, counter + "Counter", new ColorCounter
            {
                text = Label(counterGo.transform, "Text"),
                canvasgroup = counterGo.AddComponent<CanvasGroup>(),
                colorPicker = picker,
                animator = counterGo.AddComponent<Animator>()
            });
        }
        Set(picker, "colorButtonObject", Template("ColorButton", () =>
        {
            GameObject button = Ui("ColorButton", null);
            Image image = button.AddComponent<Image>();
            image.type = Image.Type.Filled;
            button.AddComponent<Button>().targetGraphic = image;
            ColorButton colorButton = button.AddComponent<ColorButton>();
            Set(colorButton, "invertImage", Img(button.transform, "Invert", false));
            // Hovering over a colour button reaches its own ColorButton through Pointer.
            Pointer(button.AddComponent<EventTrigger>(), colorButton, nameof(ColorEnter), nameof(ColorExit));
            return button;
        }).GetComponent<ColorButton>());
        return panel;
    }

    // ---- pieces ----
    static UISlider_Stat StatSlider(Transform parent, string name)
    {
        GameObject go = Ui(name, parent);
        UISlider_Stat slider = go.AddComponent<UISlider_Stat>();
        // Each stat slider has two bars, the value and the target, and each bar gets its own child
        // Fill image.
        Slider bar = Bar(go.transform, "Slider");
        Slider target = Bar(go.transform, "TargetSlider");
        Set(slider, "sliderComponent", bar);
        Set(slider, "targetSliderComponent", target);
        Set(slider, "blinkImage", Img(go.transform, "Blink"));
        Set(slider, "sliderFill", Img(bar.transform, "Fill"));
        Set(slider, "targetSliderFill", Img(target.transform, "Fill"));
        return slider;
    }

    /// <summary>Hover, darkened and dragging pieces every inventory has.</summary>
    static void InventoryVisuals(Inventory inventory, Transform parent)
    {
        inventory.slotParent = Ui("Slots", parent).transform;
        inventory.hoverTransform = (RectTransform)Img(parent, "Hover", false).transform;
        inventory.darkenedTransform = (RectTransform)Img(parent, "Darkened", false).transform;
        inventory.draggingImage = Img(parent, "Dragging", false);
    }

    static CostCollection Costs(Transform parent, bool crafting)
    {
        CostCollection costs = parent.gameObject.AddComponent<CostCollection>();
        costs.prefabSizeDelta = new Vector2(200f, 40f);
        // The crafting flag picks the prefab names and component types, so crafting and building
        // cost boxes register as separate prefabs.
        string name = crafting ? "BuildingUI_CostBox_Crafting" : "BuildingUI_CostBox";
        costs.costBoxPrefab = Template(name, () =>
        {
            GameObject box = Ui(name, null);
            BuildingUI_CostBox costBox = crafting ? box.AddComponent<BuildingUI_CostBox_CraftingCost>() : box.AddComponent<BuildingUI_CostBox>();
            Image background = box.AddComponent<Image>();
            Set(costBox, "radialImage", Img(box.transform, "Radial", false));
            Set(costBox, "label", Label(box.transform, "Amount"));
            Set(costBox, "displayName", Label(box.transform, "DisplayName"));
            Set(costBox, "subParent", Ui("Subs", box.transform).transform);
            // Only the crafting box takes the background image and a canvas group.
            if (crafting)
            {
                Set(costBox, "backgroundImage", background);
                Set(costBox, "canvasGroup", box.AddComponent<CanvasGroup>());
            }
            string subName = crafting ? "BuildingUI_CostBox_Sub_Crafting" : "BuildingUI_CostBox_Sub";
            Set(costBox, "subPrefab", Template(subName, () =>
            {
                GameObject sub = Ui(subName, null);
                BuildingUI_CostBox_Sub costSub = crafting ? sub.AddComponent<BuildingUI_Costbox_Sub_Crafting>() : sub.AddComponent<BuildingUI_CostBox_Sub>();
                costSub.backgroundImage = sub.AddComponent<Image>();
                costSub.itemImage = Img(sub.transform, "Item");
                // Crafting subs get a quick craft button that calls that sub's OnQuickCraft and
                // starts hidden; building subs get an empty EventTrigger instead.
                if (crafting)
                {
                    Button quick = Btn(sub.transform, "QuickCraft", ((BuildingUI_Costbox_Sub_Crafting)costSub).OnQuickCraft);
                    quick.gameObject.SetActive(false);
                    Set(costSub, "quickCraftButton", quick);
                }
                else sub.AddComponent<EventTrigger>();
                return sub;
            }).GetComponent<BuildingUI_CostBox_Sub>());
            return box;
        }).GetComponent<BuildingUI_CostBox>();
        return costs;
    }

    static FadePanel Fade(Transform parent, string name)
    {
        GameObject go = Img(parent, name).gameObject;
        FadePanel fade = go.AddComponent<FadePanel>();
        fade.canvasGroup = go.AddComponent<CanvasGroup>();
        // Fade panels start fully transparent, through their own canvas group.
        fade.canvasGroup.alpha = 0f;
        return fade;
    }

    static Interval_Float Range(float min, float max) => new Interval_Float { minValue = min, maxValue = max };

    // Pointer enter/exit on an event trigger, bound to the component so a clone calls its own copy.
    static void Pointer(EventTrigger trigger, Component target, string enter, string exit)
    {
        foreach ((EventTriggerType type, string method) in new[] { (EventTriggerType.PointerEnter, enter), (EventTriggerType.PointerExit, exit) })
        {
            EventTrigger.Entry entry = new EventTrigger.Entry { eventID = type };
            // The method is found by name among GameScene's private static methods, so the names
            // passed in must match one of the four handlers below.
            MethodInfo m = typeof(GameScene).GetMethod(method, BindingFlags.Static | BindingFlags.NonPublic);
            // CreateDelegate with a target closes the static method over its first parameter. This
            // turns the two-parameter handler into a UnityAction<BaseEventData> bound to that
            // component, such as ColorEnter bound to one ColorButton.
            entry.callback.AddListener((UnityAction<BaseEventData>)Delegate.CreateDelegate(typeof(UnityAction<BaseEventData>), target, m));
            trigger.triggers.Add(entry);
        }
    }

    static void ColorEnter(ColorButton button, BaseEventData data) => button.OnPointerEnter();
    static void ColorExit(ColorButton button, BaseEventData data) => button.OnPointerExit();
    static void ResearchEnter(ResearchMenuItem item, BaseEventData data) => item.PointerEnter();
    static void ResearchExit(ResearchMenuItem item, BaseEventData data) => item.PointerExit();

    /// <summary>
    /// Captures the value when the action is made, so a one-parameter method can serve as a
    /// button's no-argument click.
    /// </summary>
    static UnityAction Call<T>(Action<T> method, T value) => () => method(value);

    // ---- plain objects ----
    static Text Label(Transform parent, string name, string text = "")
    {
        Text label = Ui(name, parent).AddComponent<Text>();
        label.text = text;
        return label;
    }

    /// <summary>
    /// Img hands its active flag on to Ui, so Img(..., false) makes an image that starts inactive.
    /// </summary>
    static Image Img(Transform parent, string name, bool active = true) => Ui(name, parent, active).AddComponent<Image>();

    static Button Btn(Transform parent, string name, UnityAction onClick)
    {
        GameObject go = Ui(name, parent);
        Button button = go.AddComponent<Button>();
        button.targetGraphic = go.AddComponent<Image>();
        if (onClick != null) button.onClick.AddListener(onClick);
        // Each button gets a child label reading its own name, which Value and Show then print.
        Label(go.transform, "Text", name);
        return button;
    }

    static Slider Bar(Transform parent, string name) => Ui(name, parent).AddComponent<Slider>();

    // ---- prefabs and inspector values ----
    /// <summary>A registered prefab's component (or the prefab itself); null when none has that name.</summary>
    static T Asset<T>(string name) where T : UnityEngine.Object
    {
        UnityEngine.Object asset = EngineHost.FindAsset(name);
        // For a component type, the component is looked up on the registered GameObject, and null
        // comes back when it has none. Anything else is a plain cast, giving null on a type
        // mismatch.
        if (asset is GameObject g && typeof(Component).IsAssignableFrom(typeof(T))) return g.GetComponent(typeof(T)) as T;
        return asset as T;
    }

    /// <summary>The prefab of that name; made by make and registered when none is there yet.</summary>
    static GameObject Template(string name, Func<GameObject> make)
    {
        // A registered prefab of that name is returned as it is, without calling make.
        if (EngineHost.FindAsset(name) is GameObject found) return found;
        GameObject prefab = make();
        EngineHost.RegisterPrefab(name, prefab);
        return prefab;
    }
}
