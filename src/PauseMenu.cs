using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

/// <summary>
/// Responsible for the pausemenu. It checks for Escape being pressed, shows/hides the panel, and checks for the buttonclicks
/// Uses other functions to save/load
/// </summary>
public class PauseMenu : MonoBehaviour, LocalizeEventInterface
{
    public delegate void ExitMethod();
    /// <summary>
    /// Holds the exit the player picked until the yes/no panel is answered. NoExit clears it.
    /// </summary>
    private ExitMethod exitMethod;

    /// <summary>
    /// The gameobject of the panel with all buttons
    /// </summary>
    public GameObject pausePanel;
    /// <summary>
    /// The gameobject of the panel that will appear after exit, are u sure button
    /// </summary>
    public GameObject yesNoPanel;
    /// <summary>
    /// The panel that contains the normal buttons, is hidden/shown while the youNo panel is shown
    /// </summary>
    public GameObject buttonHolderPanel;
    [SerializeField] private Button button_save;
    [SerializeField] private Text text_save;
    [SerializeField] private Text text_gamemode;
    [SerializeField] private Text text_host;

    private Dravelin_Network network;
    private CanvasHelper canvas;
    private Settings settings;
    private SaveAndLoad saveandload;
    /// <summary>
    /// Options as they were at the end of the last frame: Settings closes itself on the same Escape,
    /// and may do so before this Update runs.
    /// </summary>
    private bool optionsWereOpen;

    private void Start()
    {
        pausePanel.SetActive(false);
        yesNoPanel.SetActive(false);
        saveandload = ComponentManager<SaveAndLoad>.Value;
        network = ComponentManager<Dravelin_Network>.Value;
        canvas = ComponentManager<CanvasHelper>.Value;
        settings = ComponentManager<Settings>.Value;

        // Only the host can save the world, so clients never see the save button.
        if (!Dravelin_Network.IsHost)
        {
            button_save.gameObject.SetActive(false);
        }
    }

    private void Update()
    {
        // Escape is ignored entirely while the player item manager is busy.
        if (PlayerItemManager.IsBusy)
        {
            return;
        }

        // CanvasHelper may not be registered yet when Start runs. It is fetched again here, and
        // Escape handling waits until it exists.
        if (canvas == null)
        {
            canvas = ComponentManager<CanvasHelper>.Value;
            return;
        }

        // Escape opens the pause menu only when no menu is open. It closes it only while neither
        // the confirmation panel nor options are showing, so Escape can't skip past those.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (CanvasHelper.ActiveMenu == MenuType.None)
            {
                canvas.OpenMenu(MenuType.PauseMenu);
                // Reset on every opening, because SaveGame disables the button and swaps its text.
                button_save.interactable = true;
                text_save.text = Helper.GetTerm("Menu/SaveWorld");
                text_gamemode.text = Helper.GetTerm("Difficulty") + ": " + Helper.GetTerm("Difficulty/" + GameManager.GameMode.ToString());
                text_host.text = Helper.GetTerm("Menu/Host") + ": " + Steamworks.SteamFriends.GetFriendPersonaName(network.HostID);

                // Time is frozen only in single player. Online, the world keeps running.
                if(Dravelin_Network.InSinglePlayerMode) Time.timeScale = 0f;
            }
            else if (CanvasHelper.ActiveMenu == MenuType.PauseMenu && !yesNoPanel.activeInHierarchy && !optionsWereOpen)
            {
                //If the pausemenu is open and yesno is hidden, close it

                Time.timeScale = 1f;
                canvas.CloseMenu(MenuType.PauseMenu);
            }
        }
    }

    private void LateUpdate()
    {
        optionsWereOpen = settings.IsOpen;
    }

    /// <summary>
    /// The host name is only refreshed once Start has fetched the network.
    /// </summary>
    public void OnLocalizeEvent()
    {
        text_save.text = Helper.GetTerm("Menu/SaveWorld");
        text_gamemode.text = Helper.GetTerm("Difficulty") + ": " + Helper.GetTerm("Difficulty/" + GameManager.GameMode.ToString());
        if(network != null)
        {
            text_host.text = Helper.GetTerm("Menu/Host") + ": " + Steamworks.SteamFriends.GetFriendPersonaName(network.HostID);
        }
    }

    /// <summary>
    /// Function called by the buttons in the panel. Closes the panel, thereby resuming the game
    /// </summary>
    public void ContinuePlaying()
    {
        canvas.CloseMenu(MenuType.PauseMenu);
        Time.timeScale = 1f;
    }

    /// <summary>
    /// Function called by the buttons in the panel. Saves the world and the user, and stores the stats.
    /// </summary>
    public void SaveGame()
    {
        // Stays disabled with the saved text until the pause menu is opened again.
        button_save.interactable = false;
        text_save.text = Helper.GetTerm("Menu/WorldSaved");
        saveandload.SaveWorld();
        saveandload.SaveUser();
        Steamworks.SteamUserStats.StoreStats();
    }

    /// <summary>
    /// Function called by the buttons in the panel. Toggles the options menu.
    /// </summary>
    public void OpenOptionMenu()
    {
        settings.Toggle();
    }

    /// <summary>
    /// Only the host writes the world. Clients just leave.
    /// </summary>
    public void ExitToMainMenu()
    {
        //Saves the world when hosting, then leaves the game
        if (Dravelin_Network.IsHost)
        {
            saveandload.SaveWorld();
        }

        network.LeaveGame(DisconnectReason.SelfDisconnected, SceneName.Lobby);
    }

    public void ExitToMainMenuButton()
    {
        // Nothing exits yet: the chosen method runs only when YesExit confirms it.
        exitMethod = ExitToMainMenu;
        yesNoPanel.gameObject.SetActive(true);
        buttonHolderPanel.gameObject.SetActive(false);
    }

    public void ExitApplication()
    {
        //Saves the world when hosting, then leaves the game
        if (Dravelin_Network.IsHost)
        {
            saveandload.SaveWorld();
        }

        network.LeaveGame(DisconnectReason.SelfDisconnected, SceneName.Exit);
    }

    public void ExitApplicationButton()
    {
        exitMethod = ExitApplication;
        yesNoPanel.gameObject.SetActive(true);
        buttonHolderPanel.gameObject.SetActive(false);
    }

    public void YesExit()
    {
        // The time scale is restored before leaving, so a paused single player game doesn't carry
        // a frozen clock into the next scene.
        Time.timeScale = 1f;
        if (exitMethod != null)
        {
            exitMethod.Invoke();
        }
    }

    public void NoExit()
    {
        yesNoPanel.SetActive(false);
        buttonHolderPanel.SetActive(true);
        exitMethod = null;
    }
}
