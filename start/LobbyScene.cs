using static Prefabs;
using System;
using System.Collections.Generic;
using FMODUnity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.PostProcessing;
using UnityEngine.UI;

/// <summary>
/// The lobby scene as the engine would load it: the persistent network, save, sound and settings
/// objects, an event system and the start menu with its boxes. Art is left blank.
/// </summary>
public static class LobbyScene
{
    public const string Name = "Lobby";

    /// <summary>The row prefabs the load and join lists are filled with.</summary>
    public static void RegisterPrefabs() => EngineHost.Build(() =>
    {
        GameObject load = Node("LoadGame_Selection", null);
        LoadGame_Selection loadRow = load.AddComponent<LoadGame_Selection>();
        Set(loadRow, "text_GameName", Label(load.transform, "GameName", ""));
        Set(loadRow, "text_LastPlayed", Label(load.transform, "LastPlayed", ""));
        Set(loadRow, "text_GameMode", Label(load.transform, "GameMode", ""));
        loadRow.image_selection = Graphic<Image>(load.transform, "Selection", false).gameObject;
        load.AddComponent<Image>();
        load.AddComponent<Button>().onClick.AddListener(loadRow.OnSelected);
        EngineHost.RegisterPrefab("LoadGame_Selection", load);

        GameObject join = Node("JoinGame_Selection", null);
        JoinGame_Selection joinRow = join.AddComponent<JoinGame_Selection>();
        Set(joinRow, "text_GameName", Label(join.transform, "GameName", ""));
        Set(joinRow, "image_Avatar", Graphic<Image>(join.transform, "Avatar"));
        joinRow.image_selection = Graphic<Image>(join.transform, "Selection", false).gameObject;
        join.AddComponent<Image>();
        join.AddComponent<Button>().onClick.AddListener(joinRow.OnSelected);
        EngineHost.RegisterPrefab("JoinGame_Selection", join);
    });

    public static void Build()
    {
        new GameObject("SteamManager").AddComponent<SteamManager>();

        new GameObject("SaveAndLoad").AddComponent<SaveAndLoad>();
        BuildSoundManager();
        BuildSettings();
        // Started after Settings: a Con:<id> launch argument is sent with Settings.AppBuildID.
        GameObject net = new GameObject("Dravelin_Network");
        net.AddComponent<LoadSceneManager>();
        Dravelin_Network network = net.AddComponent<Dravelin_Network>();
        network.gameSceneName = Launcher.GameSceneName;
        network.lobbySceneName = Name;
        network.connectTimeoutTime = 15f;
        network.playerPrefab = (EngineHost.FindAsset("Player") as GameObject)?.GetComponent<Network_Player>();
        GameObject netUI = Node("NetworkUI", net.transform);
        NetworkUI networkUI = netUI.AddComponent<NetworkUI>();
        networkUI.network = network;
        Transform netCanvas = Node("Canvas", netUI.transform).transform;
        networkUI.console = Label(netCanvas, "Console", "");
        networkUI.infoText = Label(netCanvas, "Info", "");
        networkUI.updateManagerText = Label(netCanvas, "UpdateManager", "");

        GameObject events = new GameObject("EventSystem");
        events.AddComponent<EventSystem>();
        BuildStartMenu();
    }

    static void BuildSoundManager()
    {
        GameObject go = new GameObject("SoundManager");
        SoundManager sound = go.AddComponent<SoundManager>();
        Set(sound, "eventEmitter_Ocean", Emitter(go.transform, "Ocean", "event:/Ambience/Ocean"));
        Set(sound, "eventEmitter_Music", Emitter(go.transform, "Music", "event:/Music/Music"));
        sound.eventEmitter_Rain = Emitter(go.transform, "Rain", "event:/Ambience/Rain");
        string[] refs = { "Underwater", "snapshot:/Underwater", "Pause", "snapshot:/Pause", "BlockBreak", "event:/Block/Break",
            "ToolBreak", "event:/Tool/Break", "UI_Click", "event:/UI/Click", "UI_Click_Fail", "event:/UI/ClickFail",
            "UI_Hightlight", "event:/UI/Highlight", "UI_MoveItem", "event:/UI/MoveItem", "UI_Drop", "event:/UI/Drop", "UI_OpenMenu", "event:/UI/OpenMenu" };
        for (int i = 0; i < refs.Length; i += 2)
            Set(sound, "eventRef_" + refs[i], refs[i + 1]);
    }

    static StudioEventEmitter Emitter(Transform parent, string name, string eventRef)
    {
        StudioEventEmitter emitter = Node(name, parent).AddComponent<StudioEventEmitter>();
        emitter.Event = eventRef;
        return emitter;
    }

    // The Settings root, its options canvas (closed) and the four option boxes inside it.
    static void BuildSettings()
    {
        GameObject go = Node("Settings", null);
        Settings settings = go.AddComponent<Settings>();
        GameObject canvas = Node("OptionsCanvas", go.transform, false);
        RectTransform panel = (RectTransform)Node("Panel", canvas.transform).transform;
        Set(settings, "optionsCanvas", canvas);
        Set(settings, "panel", panel);
        Set(settings, "mainMenuPos", new Vector3(0f, 0f, 0f));
        Set(settings, "inGamePos", new Vector3(0f, 40f, 0f));
        Set(settings, "languageDropdown", Choice(Node("Language", panel).AddComponent<OptionsMenuBox>().transform, "Dropdown", "Language/English"));
        Button(panel, "CloseButton", settings.Close);

        ControlsSettingsBox controls = Node("Controls", panel).AddComponent<ControlsSettingsBox>();
        settings.controls = controls;
        Slider sensitivity = Bar(controls.transform, "Sensitivity", 0.1f, 5f, 1f);
        Set(controls, "sensitivitySlider", sensitivity);
        Set(controls, "sensitivityText", Label(sensitivity.transform, "Value", "1.0"));
        Set(controls, "mouseInvertYToggle", Check(controls.transform, "InvertY"));
        Set(controls, "colorblock", ColorBlock.defaultColorBlock);
        Transform rows = Node("Keybinds", controls.transform).transform;
        (string id, KeyCode main, KeyCode alt)[] binds =
        {
            ("Interact", KeyCode.E, KeyCode.None), ("LMB", KeyCode.Mouse0, KeyCode.None), ("RMB", KeyCode.Mouse1, KeyCode.None),
            ("MMB", KeyCode.Mouse2, KeyCode.None), ("Rotate", KeyCode.R, KeyCode.None), ("Inventory", KeyCode.Tab, KeyCode.None),
            ("Cancel", KeyCode.Escape, KeyCode.None), ("Drop", KeyCode.Q, KeyCode.None), ("Remove", KeyCode.X, KeyCode.None),
            ("Jump", KeyCode.Space, KeyCode.None), ("Sprint", KeyCode.LeftShift, KeyCode.None), ("Strafe", KeyCode.D, KeyCode.A),
            ("Walk", KeyCode.W, KeyCode.S), ("LeftControl", KeyCode.LeftControl, KeyCode.None)
        };
        foreach (var bind in binds)
        {
            KeybindInterface row = Node(bind.id, rows).AddComponent<KeybindInterface>();
            Set(row, "identifier", bind.id);
            Set(row, "mainKeyDefault", bind.main);
            Set(row, "altKeyDefault", bind.alt);
            Set(row, "mainKey", KeyButton(row.transform, "MainKey", row.StartAssignMainKey));
            Set(row, "altKey", KeyButton(row.transform, "AltKey", row.StartAssignAltKey));
        }

        GraphicsSettingsBox graphics = Node("Graphics", panel).AddComponent<GraphicsSettingsBox>();
        settings.graphicsBox = graphics;
        Transform g = graphics.transform;
        Set(graphics, "resolutionDropdown", Dropdown(g, "Resolution", graphics.OnResolutionChange));
        Set(graphics, "qualitySettingsDropdown", Dropdown(g, "Quality", graphics.OnQualityChange,
            "Menu/QualityVeryLow", "Menu/QualityLow", "Menu/QualityMedium", "Menu/QualityHigh", "Menu/QualityVeryHigh", "Menu/QualityUltra"));
        Set(graphics, "waterQualityDropdown", Dropdown(g, "WaterQuality", graphics.OnWaterQualityChange,
            "Menu/QualityLow", "Menu/QualityMedium", "Menu/QualityHigh"));
        Set(graphics, "textureQualityDropdown", Dropdown(g, "TextureQuality", graphics.OnTextureQualityChange,
            "Menu/TextureEighth", "Menu/TextureQuarter", "Menu/TextureHalf", "Menu/TextureFull"));
        Set(graphics, "shadowTypeDropdown", Dropdown(g, "ShadowType", graphics.OnShadowTypeChange,
            "Menu/ShadowsOff", "Menu/ShadowsHard", "Menu/ShadowsSoft"));
        Set(graphics, "shadowCascadeDropdown", Dropdown(g, "ShadowCascades", graphics.OnShadowCascadeChange,
            "Menu/CascadesNone", "Menu/CascadesTwo", "Menu/CascadesFour"));
        Set(graphics, "shadowResolutionDropdown", Dropdown(g, "ShadowResolution", graphics.OnShadowResolutionChange,
            "Menu/QualityLow", "Menu/QualityMedium", "Menu/QualityHigh", "Menu/QualityVeryHigh"));
        Set(graphics, "fpsCapDropdown", Dropdown(g, "FPSCap", graphics.OnFPSCapChange, "Menu/FPS30", "Menu/FPS60", "Menu/FPS90", "Menu/FPS120", "Menu/FPSUnlimited"));
        Toggle vsync = Check(g, "VSync"); vsync.onValueChanged.AddListener(on => graphics.OnVsyncChange());
        Toggle ao = Check(g, "AmbientOcclusion"); ao.onValueChanged.AddListener(on => graphics.OnAOChange());
        Toggle aa = Check(g, "Antialiasing"); aa.onValueChanged.AddListener(on => graphics.OnAAChange());
        Set(graphics, "vsyncToggle", vsync);
        Set(graphics, "aoToggle", ao);
        Set(graphics, "aaToggle", aa);
        Slider shadowDistance = Bar(g, "ShadowDistance", 0f, 300f, 70f);
        shadowDistance.onValueChanged.AddListener(v => graphics.OnShadowDistanceChange());
        Set(graphics, "shadowDistanceSlider", shadowDistance);
        graphics.FOVSlider = Bar(g, "FOV", 60f, 110f, 70f);
        graphics.FOVSlider.wholeNumbers = true;
        graphics.FOVSlider.onValueChanged.AddListener(v => graphics.OnFOVSliderChange());
        graphics.postEffects = ScriptableObject.CreateInstance<PostProcessingProfile>();

        AudioSettingsBox audio = Node("Audio", panel).AddComponent<AudioSettingsBox>();
        foreach (string volume in new[] { "master", "music", "ambience", "sfx", "ui" })
        {
            GameObject sliderGo = Node(char.ToUpper(volume[0]) + volume.Substring(1) + "Volume", audio.transform);
            UISlider slider = sliderGo.AddComponent<UISlider>();
            Slider bar = Bar(sliderGo.transform, "Slider", 0f, 1f, 1f);
            Set(slider, "updateText", true);
            Set(slider, "showPercent", true);
            Set(slider, "sliderComponent", bar);
            Set(slider, "sliderTextComponent", Label(sliderGo.transform, "Value", "100%"));
            Set(audio, volume + "VolumeSlider", slider);
        }
    }

    static KeyConnection KeyButton(Transform row, string name, UnityEngine.Events.UnityAction assign)
    {
        Button button = Button(row, name, assign);
        button.gameObject.AddComponent<EventTrigger>();
        return new KeyConnection { button = button, text = button.GetComponentInChildren<Text>(true) };
    }

    // The start menu: main buttons, version text and the boxes (all closed until chosen).
    static void BuildStartMenu()
    {
        GameObject canvas = Node("Canvas", null);
        GameObject menu = Node("StartMenu", canvas.transform);
        StartMenuScreen screen = menu.AddComponent<StartMenuScreen>();
        Set(screen, "versionText", Label(menu.transform, "VersionText", ""));
        Set(screen, "rotationTransform", Node("Background", menu.transform).transform);

        NewGameBox newGame = Box<NewGameBox>(menu.transform, "NewGameBox");
        Transform n = newGame.transform;
        Set(newGame, "inputfield_GameName", Node("NameInput", n).AddComponent<InputField>());
        Set(newGame, "toggle_AllowFriends", Check(n, "AllowFriends", true));
        Set(newGame, "toggle_FriendlyFire", Check(n, "FriendlyFire", true));
        Set(newGame, "text_nameFeedback", Label(n, "NameFeedback", ""));
        Button(n, "CreativeButton", newGame.Button_Creative);
        Button(n, "EasyButton", newGame.Button_Easy);
        Button(n, "NormalButton", newGame.Button_Normal);
        Button(n, "HardcoreButton", newGame.Button_HardCore);
        Set(newGame, "createGameButton", Button(n, "CreateButton", newGame.Button_CreateNewGame));
        Button(n, "CloseButton", newGame.Button_Close);

        LoadGameBox loadGame = Box<LoadGameBox>(menu.transform, "LoadGameBox");
        Transform l = loadGame.transform;
        Set(loadGame, "allowFriendsToggle", Check(l, "AllowFriends", true));
        Set(loadGame, "allowFriendlyFireToggle", Check(l, "FriendlyFire", true));
        Set(loadGame, "loadGameSelectionPrefab", (EngineHost.FindAsset("LoadGame_Selection") as GameObject)?.GetComponent<LoadGame_Selection>());
        Set(loadGame, "scrollRect", List(l, "Scroll"));
        Set(loadGame, "loadButton", Button(l, "LoadButton", loadGame.Button_LoadGame));
        Set(loadGame, "deleteButton", Button(l, "DeleteButton", loadGame.Button_DeleteGame));
        Button(l, "CloseButton", loadGame.Button_Close);

        DeleteGameBox deleteGame = Box<DeleteGameBox>(menu.transform, "DeleteGameBox");
        Set(deleteGame, "loadGameBox", loadGame);
        Set(loadGame, "deleteGameBox", deleteGame);
        Label(deleteGame.transform, "Question", "Menu/DeleteWorld");
        Button(deleteGame.transform, "DeleteButton", deleteGame.Button_Delete);
        Button(deleteGame.transform, "CancelButton", deleteGame.Button_Cancel);

        ConnectingBox connecting = Box<ConnectingBox>(menu.transform, "ConnectingBox");
        Set(connecting, "text_status", Label(connecting.transform, "Status", ""));
        Button(connecting.transform, "CancelButton", connecting.Button_Cancel);
        screen.connectingBox = connecting;

        JoinGameBox joinGame = Box<JoinGameBox>(menu.transform, "JoinGameBox");
        Transform j = joinGame.transform;
        Set(joinGame, "scrollRect", List(j, "Scroll"));
        Set(joinGame, "gameSelectionPrefab", (EngineHost.FindAsset("JoinGame_Selection") as GameObject)?.GetComponent<JoinGame_Selection>());
        Set(joinGame, "noGamesFoundsText", Label(j, "NoGamesFound", "Menu/NoGamesFound").gameObject);
        Button join = Button(j, "JoinButton", joinGame.Button_Join);
        join.onClick.AddListener(() => screen.ShowBox(connecting));
        Set(joinGame, "joinGameButton", join);
        Button(j, "RefreshButton", joinGame.Button_Refresh);
        Button(j, "CloseButton", joinGame.Button_Close);

        CharacterBox character = Box<CharacterBox>(menu.transform, "CharacterBox");
        Button(character.transform, "CloseButton", character.Close);
        Set(screen, "characterBox", character);

        Transform buttons = Node("MainButtons", menu.transform).transform;
        Button(buttons, "NewGameButton", () => screen.ShowBox(newGame));
        Button(buttons, "LoadGameButton", () => screen.ShowBox(loadGame));
        Button(buttons, "JoinGameButton", () => screen.ShowBox(joinGame));
        Button(buttons, "CharacterButton", () => screen.ShowBox(character));
        Button(buttons, "OptionsButton", screen.ToggleOptionsMenu);
        Button(buttons, "ExitButton", screen.ExitApplication);
    }

    static T Box<T>(Transform parent, string name) where T : MenuBox => Node(name, parent, false).AddComponent<T>();

    static ScrollRect List(Transform parent, string name)
    {
        ScrollRect scroll = Node(name, parent).AddComponent<ScrollRect>();
        scroll.content = (RectTransform)Node("Content", scroll.transform).transform;
        scroll.content.gameObject.AddComponent<VerticalLayoutGroup>();
        return scroll;
    }

    // ---- plain UI pieces ----
    internal static GameObject Node(string name, Transform parent, bool active = true)
    {
        GameObject go = new GameObject(name);
        go.AddComponent<RectTransform>();
        if (parent != null) go.transform.SetParent(parent, false);
        if (!active) go.SetActive(false);
        return go;
    }

    static T Graphic<T>(Transform parent, string name, bool active = true) where T : Component => Node(name, parent, active).AddComponent<T>();

    static Text Label(Transform parent, string name, string text)
    {
        Text label = Graphic<Text>(parent, name);
        label.text = text.Contains("/") ? Helper.GetTerm(text) : text;
        return label;
    }

    static Button Button(Transform parent, string name, UnityEngine.Events.UnityAction onClick)
    {
        GameObject go = Node(name, parent);
        go.AddComponent<Image>();
        Button button = go.AddComponent<Button>();
        button.onClick.AddListener(onClick);
        Label(go.transform, "Text", name);
        return button;
    }

    static Toggle Check(Transform parent, string name, bool on = false)
    {
        Toggle toggle = Graphic<Toggle>(parent, name);
        toggle.isOn = on;
        return toggle;
    }

    static Slider Bar(Transform parent, string name, float min, float max, float value)
    {
        Slider slider = Graphic<Slider>(parent, name);
        slider.maxValue = max;
        slider.minValue = min;
        slider.value = value;
        return slider;
    }

    static Dropdown Choice(Transform parent, string name, params string[] terms)
    {
        Dropdown dropdown = Graphic<Dropdown>(parent, name);
        dropdown.captionText = Label(dropdown.transform, "Label", "");
        LocalizeDropdownDravelin localize = dropdown.gameObject.AddComponent<LocalizeDropdownDravelin>();
        ((List<string>)Field(localize, "terms").GetValue(localize)).AddRange(terms);
        return dropdown;
    }

    static Dropdown Dropdown(Transform parent, string name, Action onChange, params string[] terms)
    {
        Dropdown dropdown = Choice(parent, name, terms);
        dropdown.onValueChanged.AddListener(i => onChange());
        return dropdown;
    }
}
