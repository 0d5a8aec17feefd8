/*
 * Lists saved worlds from SaveAndLoad.WorldPath, newest first, and lets the player load or delete
 * the selected one. Each Open rebuilds the rows. A row click records the row as selectedGame and
 * its game as the static SaveAndLoad.WorldToLoad, which Button_LoadGame then hosts with the two
 * toggle choices. DeleteSave removes the file and the row of the selected game.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class LoadGameBox : MenuBox
{
    [SerializeField] Toggle allowFriendsToggle;
    [SerializeField] Toggle allowFriendlyFireToggle;
    [SerializeField] LoadGame_Selection loadGameSelectionPrefab;
    [SerializeField] ScrollRect scrollRect;
    [SerializeField] Button deleteButton;
    [SerializeField] Button loadButton;
    [SerializeField] DeleteGameBox deleteGameBox;
    [HideInInspector] public LoadGame_Selection selectedGame;

    List<LoadGame_Selection> loadGameSelections = new List<LoadGame_Selection>();

    Dravelin_Network network;

    void Start()
    {
        network = ComponentManager<Dravelin_Network>.Value;
    }

    public override void Update()
    {
        base.Update();

        bool hasSelectedGame = selectedGame != null;
        // Both buttons stay disabled until a row has been selected, and again after DeleteSave
        // clears the selection.
        loadButton.interactable = hasSelectedGame;
        deleteButton.interactable = hasSelectedGame;
    }

    public override void Open()
    {
        base.Open();
        LoadInSavedGames();
    }

    void ClearLoadGameSelections()
    {
        for (int i = 0; i < loadGameSelections.Count; i++)
        {
            Destroy(loadGameSelections[i].gameObject);
        }
        loadGameSelections.Clear();
    }

    void LoadInSavedGames()
	{
        ClearLoadGameSelections();

        SaveAndLoad sal = ComponentManager<SaveAndLoad>.Value;
        DirectoryInfo d = new DirectoryInfo(SaveAndLoad.WorldPath);
        FileInfo[] info = d.GetFiles();
        List<RGD_Game> allGames = new List<RGD_Game>();
        for (int i = 0; i < info.Length; i++)
        {
            string fileName = info[i].Name;
            // Both checks are case-sensitive, so a file ending in .RGD is skipped.
            if (fileName.EndsWith(".rgd"))
            {
                fileName = fileName.Substring(0, fileName.Length - 4);

                if (info[i].Extension == ".rgd")
                {
                    // The name is passed without its extension, e.g. world1.rgd is loaded as
                    // WorldPath + world1; saves that come back null are left out.
                    RGD_Game rgdGame = sal.Load<RGD_Game>(SaveAndLoad.WorldPath + fileName);
                    if (rgdGame != null)
                    {
                        allGames.Add(rgdGame);
                    }
                }
            }
        }

        // Sort the list to see the most recently played. 
        allGames = allGames.OrderBy(g => g.lastPlayedDateTicks).ToList();
        // Sorted ascending by ticks and then reversed: ticks 100, 300, 200 become 100, 200, 300
        // and then 300, 200, 100, newest first.
        allGames.Reverse();

        for (int i = 0; i < allGames.Count; i++)
        {
            LoadGame_Selection selection = Instantiate(loadGameSelectionPrefab, scrollRect.content);
            selection.SetInfo(allGames[i]);
            loadGameSelections.Add(selection);
        }
    }

    public void Button_SelectLoad(LoadGame_Selection selection)
    {
        selectedGame = selection;
        // Static, so the choice stays visible outside this box until another row is picked.
        SaveAndLoad.WorldToLoad = selection.rgdGame;
    }

    public void Button_Close()
    {
        Close();
    }

    public void Button_LoadGame()
    {
        if (SaveAndLoad.WorldToLoad == null)
            return;

        GameManager.IsInNewGame = false;
        GameManager.FriendlyFire = allowFriendlyFireToggle.isOn;
        network.HostGame(allowFriendsToggle.isOn);
    }

    public void Button_DeleteGame()
    {
        deleteGameBox.Open();
    }

    public void DeleteSave ()
    {
        if (selectedGame != null)
        {
            // The path is rebuilt from the game's stored name, so nothing is deleted and the row
            // stays when no file by that name exists.
            string filePath = SaveAndLoad.WorldPath + selectedGame.rgdGame.name + ".rgd";
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
                loadGameSelections.Remove(selectedGame);
                Destroy(selectedGame.gameObject);
                selectedGame = null;
            }
        }
    }
}
