/*
 * Validates the typed world name every frame and, on Create, stores the name, mode and
 * friendly-fire choice in static game state before asking the network to host. The difficulty
 * buttons only set GameManager.GameMode, so whichever was pressed last is used.
 */
using SickDev.CommandSystem;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class NewGameBox : MenuBox
{
    [SerializeField] [Header("Components")] InputField inputfield_GameName;
    [SerializeField] Toggle toggle_AllowFriends;
    [SerializeField] Toggle toggle_FriendlyFire;
    [SerializeField] Button createGameButton;
    [SerializeField] Text text_nameFeedback;

    Dravelin_Network network;

    void Start()
    {
        network = ComponentManager<Dravelin_Network>.Value;
    }

    public override void Update()
    {
        base.Update();

		string gameName = inputfield_GameName.text;

        if (string.IsNullOrEmpty(gameName))
        {
            text_nameFeedback.text = I2.Loc.LocalizationManager.GetTranslation("Menu/EmptyName");
            createGameButton.interactable = false;
            return;
        }

        // A name matching an existing save blocks creation, e.g. world1 when world1.rgd is in
        // WorldPath.
        string filePath = SaveAndLoad.WorldPath + gameName + ".rgd";
        bool nameExists = File.Exists(filePath);

        if (nameExists)
        {
            text_nameFeedback.text = I2.Loc.LocalizationManager.GetTranslation("Menu/NameExists");
            createGameButton.interactable = false;
        }
        else
        {
            text_nameFeedback.text = string.Empty;
            createGameButton.interactable = true;
        }

        // Runs after the checks above, so an invalid character disables Create even when no
        // feedback text is shown.
        if (gameName.ContainsInvalidWindowsCharacter())
        {
            createGameButton.interactable = false;
        }
    }

    public void Button_Creative()
    {
        GameManager.GameMode = GameMode.Creative;
    }

    public void Button_Easy()
    {
        GameManager.GameMode = GameMode.Easy;
    }

    public void Button_Normal()
    {
        GameManager.GameMode = GameMode.Normal;
    }

    public void Button_HardCore()
    {
        GameManager.GameMode = GameMode.Hardcore;
    }

    public void Button_Close()
    {
        Close();
    }

    public void Button_CreateNewGame()
	{
        GameManager.IsInNewGame = true;
        GameManager.FriendlyFire = toggle_FriendlyFire.isOn;		
        // The typed name becomes the save file name, which is why Update checks it against
        // existing .rgd files.
        SaveAndLoad.CurrentGameFileName = inputfield_GameName.text;
        network.HostGame(toggle_AllowFriends.isOn);
    }
}
