using System;
using System.IO;
using Steamworks;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The game launched once in this process, as the start launches it, and played through typed
/// commands. The game's persistent objects live for the whole process, so each test goes on from
/// where the last one left off, the way one player's session does.
/// </summary>
public static class Play
{
    public static readonly string Data = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);
    public const string Menu = "Canvas/StartMenu/";
    static bool booted;

    /// <summary>Launches the game on the first call; returns to the start menu with no box open.</summary>
    public static void Lobby()
    {
        if (!booted)
        {
            booted = true;
            SteamSettings.SharedFolder = Path.Combine(Data, "steam");
            Launcher.Boot(new[] { "--steam-id", (30000 + Environment.ProcessId % 9000).ToString(), "--name", "Tester", "--data", Data });
        }
        if (Scene == "Game")
        {
            // The pause menu's "exit to menu" (job 6 has its own test of the buttons): saves and leaves,
            // whatever menu a test left open.
            UnityEngine.Object.FindObjectOfType<PauseMenu>().ExitToMainMenu();
            Time.timeScale = 1f;
            Do("wait 1");
        }
        Assert.Equal("Lobby", Scene);
        foreach (KeyCode key in Enum.GetValues(typeof(KeyCode))) InputFeed.Release(key); // what a failed test left held
        foreach (MenuBox box in UnityEngine.Object.FindObjectsOfType<MenuBox>())
            if (box.gameObject.activeSelf && box.transform.parent != null && box.transform.parent.name == "StartMenu")
                box.Close();
        Do("frames 1");
    }

    static int worlds;

    /// <summary>Creates a new world from the start menu (leaving a game first) and plays until the local player is in it.</summary>
    public static Network_Player NewWorld(string modeButton = "NormalButton")
    {
        Lobby();
        Do("click " + Menu + "MainButtons/NewGameButton");
        Do("type " + Menu + "NewGameBox/NameInput World" + ++worlds);
        Do("click " + Menu + "NewGameBox/" + modeButton);
        Do("click " + Menu + "NewGameBox/CreateButton");
        Do("wait 1");
        Assert.Equal("Game", Scene);
        return Assert.IsType<Network_Player>(ComponentManager<Network_Player>.Value);
    }

    public static string Scene => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;

    /// <summary>Runs one typed command; a command the start can't carry out fails the test.</summary>
    public static string Do(string line)
    {
        string output = Launcher.Execute(line);
        Assert.DoesNotContain("error:", output);
        return output;
    }

    public static T Find<T>(string path) where T : Component => GameObject.Find(path).GetComponent<T>();
}
