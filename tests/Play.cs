using System;
using System.IO;
using System.Linq;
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
            if (Directory.Exists(Data)) Directory.Delete(Data, true); // left by an earlier test process with this process's ID
            SteamSettings.SharedFolder = Path.Combine(Data, "steam");
            Launcher.Boot(new[] { "--steam-id", (30000 + Environment.ProcessId % 9000).ToString(), "--name", "Tester", "--data", Data });
        }
        if (Scene == "Game")
        {
            // The pause menu's "exit to menu" (its buttons have tests of their own): saves and leaves,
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

    /// <summary>The path the typed commands take to an object ("Name[i]" where siblings share a name).</summary>
    public static string PathOf(Transform t)
    {
        string part = t.name;
        if (t.parent == null) return part;
        var same = t.parent.Cast<Transform>().Where(c => c.name == t.name).ToList();
        return PathOf(t.parent) + "/" + part + (same.Count > 1 ? "[" + same.IndexOf(t) + "]" : "");
    }

    public static Block Foundation(int i) => UnityEngine.Object.FindObjectsOfType<Block>().Where(b => b.buildableItem != null && b.buildableItem.UniqueName == "Block_Foundation").ElementAt(i);

    /// <summary>A new world with the player standing on the first foundation.</summary>
    public static Network_Player OnRaft() => StandOnRaft(NewWorld());

    /// <summary>Puts the player standing on the first foundation.</summary>
    public static Network_Player StandOnRaft(Network_Player player)
    {
        player.transform.position = Foundation(0).transform.position + Vector3.up * 1.2f;
        Do("frames 5");
        return player;
    }

    /// <summary>
    /// A new world with cheats on (the start's --cheats), the player put on the raft by the game's own spawn point.
    /// A creative world keeps the shark passive and the raft anchored through minutes of game time.
    /// </summary>
    public static Network_Player CheatWorld(string modeButton = "NormalButton")
    {
        Lobby();
        GameScene.Cheats = true;
        try
        {
            Network_Player player = NewWorld(modeButton);
            player.SetToValidSpawnPoint();
            Do("wait 1");
            return player;
        }
        finally { GameScene.Cheats = false; }
    }

    /// <summary>
    /// A world whose raft drifts with no shark after it, for the tests that take a minute: a creative world (its shark
    /// stays passive, where a normal one's may eat the foundation under the player or a machine) let go of its own
    /// anchor with the cheat.
    /// </summary>
    public static Network_Player DriftingWorld()
    {
        Network_Player player = CheatWorld("CreativeButton");
        Cheat("set anchor false");
        return player;
    }

    /// <summary>Takes the item in hand with its hotbar key (the first empty slot for null), first adding the given amount as the cheat keys do.</summary>
    public static void Hold(Network_Player player, string item, int give = 0)
    {
        if (give > 0) player.Inventory.AddItem(item, give);
        int slot = Enumerable.Range(0, player.Inventory.hotslotCount).First(i => item == null ? player.Inventory.GetSlot(i).IsEmpty : !player.Inventory.GetSlot(i).IsEmpty && player.Inventory.GetSlot(i).itemInstance.UniqueName == item);
        Do("press Alpha" + (slot + 1) % 10);
    }

    /// <summary>Gives the placeable item, takes it in hand, aims at a foundation's top and clicks, as a player places it.</summary>
    public static T Place<T>(Network_Player player, string item, int foundation) where T : Component => Place<T>(player, item, Foundation(foundation).transform);

    /// <summary>Gives the placeable item, takes it in hand, aims at the block's top and clicks, as a player places it.</summary>
    public static T Place<T>(Network_Player player, string item, Transform block) where T : Component
    {
        T[] before = UnityEngine.Object.FindObjectsOfType<T>();
        Hold(player, item, 1);
        Do("look " + PathOf(block));
        Do("frames 2");
        Do("press Mouse0");
        Do("frames 2");
        return UnityEngine.Object.FindObjectsOfType<T>().Except(before).Single(t => t.GetComponentInParent<Block>().buildableItem?.UniqueName == item);
    }

    /// <summary>Picks a block in the hammer's build menu (held right mouse button).</summary>
    public static void BuildMenu(string block)
    {
        Do("key down Mouse1");
        Do("click Canvas/BuildMenu/Panel/Blocks/" + block);
        Do("key up Mouse1");
    }

    /// <summary>Aims at a block's quad and clicks; returns the block placed, or null.</summary>
    public static Block PlaceOn(Transform quad)
    {
        int placed = BlockCreator.GetPlacedBlocks().Count;
        Do("look " + PathOf(quad));
        Do("frames 1");
        Do("press Mouse0");
        return BlockCreator.GetPlacedBlocks().Count > placed ? BlockCreator.GetPlacedBlocks().Last() : null;
    }

    /// <summary>Runs the game in steps until the condition holds (at most the given seconds).</summary>
    public static bool WaitFor(Func<bool> condition, float seconds, float step = 1f)
    {
        for (float t = 0; t < seconds && !condition(); t += step)
            Do("wait " + step.ToString(System.Globalization.CultureInfo.InvariantCulture));
        return condition();
    }

    /// <summary>Types a line into the cheat console (Shift+Enter, text, Enter).</summary>
    public static void Cheat(string line)
    {
        Do("key down LeftShift");
        Do("press Return");
        Do("key up LeftShift");
        Do("type Canvas/CheatInput " + line);
        Do("press Return");
    }
}
