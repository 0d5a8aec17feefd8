/*
 * Keeps one options menu that loads settings from a binary file into its option boxes and writes
 * them back when the menu closes. Awake registers the first instance and destroys any later copy.
 * Start sets the file path, starts each box and fills the boxes from disk. Opening reloads the
 * file into every box; closing gathers each box's values into the shared RGD_Settings and
 * overwrites the file. Item names are also relabeled when the language changes.
 */
using I2.Loc;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Is responsible for opening the options menu and subsequently saving all option values
/// This class expects all OptionsMenuBoxes to be within its gameobject
/// </summary>
public class Settings : MenuBox
{
    public static int AppBuildID;

    public ControlsSettingsBox   controls;
    public GraphicsSettingsBox   graphicsBox;
    [SerializeField] private Dropdown languageDropdown;

    [SerializeField] private GameObject optionsCanvas;
    [SerializeField] private RectTransform panel;
    [SerializeField] private Vector3      mainMenuPos;
    [SerializeField] private Vector3      inGamePos;

    private OptionsMenuBox[] optionMenuboxes;

    /// <summary>
    /// Static, so it outlives this object and marks that a first instance already exists.
    /// </summary>
    private static bool initialized;
    private string path;
    private RGD_Settings  settings;

    /// <summary>
    /// For example, version 1.2 with build 345 gives "Version 1.2 (345)"; the build number is 0
    /// until Start has read it.
    /// </summary>
    public static string VersionNumberText => "Version " + Application.version + " (" + AppBuildID + ")";

    public override bool IsOpen => optionsCanvas.activeInHierarchy;
    public RGD_Settings Current
    {
        get
        {
            // Loads from disk on first use; later reads return the cached object.
            if (settings == null)
            {
                settings = Load();
            }

            return settings;
        }
    }

    private void Awake()
    {
        if (initialized)
        {
            Destroy(gameObject);
            return;
        }
        initialized = true;
        DontDestroyOnLoadManager.AddGameObject(gameObject);
        ComponentManager<Settings>.Value = this;
        optionMenuboxes = GetComponentsInChildren<OptionsMenuBox>(true);
        I2.Loc.LocalizationManager.OnLocalizeEvent += OnLocalize;
    }

    private void Start()
    {
        path = SaveAndLoad.PlayerPath + "Settings.rgd";
        StartBoxes();
        LoadAllBoxes();
        AppBuildID = Steamworks.SteamApps.GetAppBuildId();
    }

    private void CheckCommandLine()
    {
        string[] args = System.Environment.GetCommandLineArgs();
        for(int i = 0; i < args.Length; i++)
        {
            if (args[i] == "-screen-fullscreen")
            {

            }
        }
    }

    public override void Update()
    {
        base.Update();
        // Every box gets a per-frame call whether or not the options canvas is showing.
        foreach (OptionsMenuBox menubox in optionMenuboxes)
        {
            menubox.SettingsUpdate();
        }
    }

    private void OnLocalize()
    {
        List<Item_Base> items = ItemManager.GetAllItems();
        foreach(Item_Base item in items)
        {
            ItemInstance_Inventory inventorySetting = item.settings_Inventory;
            string value = Helper.GetTerm(inventorySetting.LocalizationTerm, false);
            if (!string.IsNullOrEmpty(value)) {
                // A term is split at @ into name and description. For example, "Plank@A wooden
                // board" gives the name "Plank" and the description "A wooden board", and text
                // after a second @ is dropped. Terms without @ leave the item's texts unchanged.
                if (value.Contains("@"))
                {
                    string[] split = value.Split('@');
                    inventorySetting.DisplayName = split[0];
                    inventorySetting.Description = split[1];
                }
            }
        }
    }

    public override void Open()
    {
        if (!optionsCanvas.activeInHierarchy)
        {
            optionsCanvas.SetActive(true);
            // Reloading on open makes the boxes show what is on disk.
            LoadAllBoxes();
            SetCorrectPosition();
        }
    }

    public override void Close()
    {
        if (optionsCanvas.activeInHierarchy)
        {
            optionsCanvas.SetActive(false);
            // Closing is what triggers SaveAll.
            SaveAll();
        }
    }

    public override void Toggle()
    {
        if (optionsCanvas.activeInHierarchy)
        {
            Close();
        }
        else
        {
            Open();
        }
    }

    public void ToggleMenuBox(MenuBox menubox)
    {
        menubox.Toggle();
    }

    private void StartBoxes()
    {
        foreach (OptionsMenuBox menubox in optionMenuboxes)
        {
            menubox.SettingStart();
        }
    }

    private void SetCorrectPosition()
    {
        if (Dravelin_Network.InLobbyScene)
        {
            panel.anchoredPosition = mainMenuPos;
        }
        else
        {
            panel.anchoredPosition = inGamePos;
        }
    }

    private void SaveAll()
    {
        if (settings == null)
        {
            settings = new RGD_Settings();
        }

        foreach (OptionsMenuBox menubox in optionMenuboxes)
        {
            // Each box writes its own part into the one shared settings object before the whole
            // object is saved.
            menubox.Save(settings);
        }

        Save(settings);
    }

    public void Save(RGD_Settings settings)
    {
        BinaryFormatter bf = new BinaryFormatter();
        // File.Create replaces any existing file at the path.
        FileStream file = File.Create(path);

        bf.Serialize(file, settings);
        file.Close();
    }

    private void LoadAllBoxes()
    {
        // Load stores its result in the settings field, which the boxes then read.
        Load();

        foreach (OptionsMenuBox menubox in optionMenuboxes)
        {
            menubox.Load(settings);
        }
    }

    public RGD_Settings Load()
    {
        if (File.Exists(path))
        {
            BinaryFormatter bf = new BinaryFormatter();
            FileStream file = File.Open(path, FileMode.Open);
            // When the file exists, the cached value is cleared first, so a failed read ends with
            // defaults. When it does not exist, any settings already in memory are kept.
            settings = null;

            try
            {
                settings = (RGD_Settings)bf.Deserialize(file);
            }
            catch(System.Exception e)
            {
                Debug.Log(e);
                file.Close();
            }

            file.Close();
        }

        if (settings == null)
        {
            settings = new RGD_Settings();
        }

        return settings;
    }
}
