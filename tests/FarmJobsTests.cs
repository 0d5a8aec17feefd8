using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static Play;
using Object = UnityEngine.Object;

public class FarmJobsTests
{
    /// <summary>
    /// A new creative world (the jobs take minutes of game time, in which a normal game's shark eats the
    /// starting raft; creative keeps the shark passive and the raft anchored) with cheats on (the start's
    /// --cheats, for the speed keys), the player put on the raft by the game's own spawn point.
    /// </summary>
    static Network_Player CheatWorld()
    {
        Lobby();
        GameScene.Cheats = true;
        try
        {
            Network_Player player = NewWorld("CreativeButton");
            player.SetToValidSpawnPoint();
            Do("wait 1");
            return player;
        }
        finally { GameScene.Cheats = false; }
    }

    static Block Foundation(int i) => Object.FindObjectsOfType<Block>().Where(b => b.buildableItem != null && b.buildableItem.UniqueName == "Block_Foundation").ElementAt(i);

    /// <summary>Takes the item in hand with its hotbar key (the first empty slot for null).</summary>
    static void Hold(Network_Player player, string item)
    {
        int slot = Enumerable.Range(0, player.Inventory.hotslotCount).First(i => item == null ? player.Inventory.GetSlot(i).IsEmpty : !player.Inventory.GetSlot(i).IsEmpty && player.Inventory.GetSlot(i).itemInstance.UniqueName == item);
        Do("press Alpha" + (slot + 1) % 10);
    }

    /// <summary>Gives the placeable item as the cheat keys do, takes it in hand, aims at a foundation's top and clicks.</summary>
    static T Place<T>(Network_Player player, string item, int foundation) where T : Component
    {
        player.Inventory.AddItem(item, 1);
        Hold(player, item);
        Do("look " + PathOf(Foundation(foundation).transform));
        Do("press Mouse0");
        Do("frames 2");
        return Object.FindObjectsOfType<T>().Single(t => t.GetComponent<Block>().buildableItem?.UniqueName == item);
    }

    static string PathOf(Transform t)
    {
        string path = null;
        for (; t != null; t = t.parent)
        {
            string part = t.name;
            if (t.parent != null)
            {
                var same = t.parent.Cast<Transform>().Where(c => c.name == t.name).ToList();
                if (same.Count > 1) part += "[" + same.IndexOf(t) + "]";
            }
            path = path == null ? part : part + "/" + path;
        }
        return path;
    }

    /// <summary>Speeds the game up with the cheat key (F8: ten times more a press) for the action, then back (F6).</summary>
    static void Fast(int presses, Action action)
    {
        for (int i = 0; i < presses; i++) Do("press F8");
        try { action(); }
        finally
        {
            for (int i = 0; i < presses; i++) Do("press F6");
            Do("wait 2");
        }
    }

    /// <summary>Runs the game in steps until the condition holds (at most the given seconds).</summary>
    static bool WaitFor(Func<bool> condition, float seconds, float step = 1f)
    {
        for (float t = 0; t < seconds && !condition(); t += step)
        {
            Do("wait " + step.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }
        return condition();
    }

    [Fact]
    public void SeedPlantedInACropplotIsWateredGrowsAndIsHarvested()
    {
        Network_Player player = CheatWorld();
        Cropplot plot = Place<Cropplot>(player, "Placeable_Cropplot", 3);
        player.Inventory.AddItem("Seed_Flower_Red", 1);
        player.Inventory.AddItem("Seed_Palm", 1);
        player.Inventory.AddItem("PlasticCup_Water", 1);
        player.Inventory.AddItem("Axe", 1);
        Hold(player, "Seed_Flower_Red");
        Do("look " + PathOf(plot.transform));
        Do("press E");
        Hold(player, "Seed_Palm");
        Do("press E");
        Assert.Equal(0, player.Inventory.GetItemCount("Seed_Flower_Red") + player.Inventory.GetItemCount("Seed_Palm"));
        Plant flower = plot.plantationSlots[0].plant, palm = plot.plantationSlots[1].plant;
        Assert.IsType<Plant_Palm>(palm);

        Do("wait 5");
        Assert.Equal(0f, flower.GrowTimer);
        Hold(player, "PlasticCup_Water");
        Do("press E");
        Assert.True(plot.plantationSlots.All(s => s.hasWater));
        Assert.Equal(1, player.Inventory.GetSelectedHotbarSlot().itemInstance.Uses);
        Fast(2, () => Assert.True(WaitFor(() => palm.FullyGrown(), 40)));
        Assert.True(flower.FullyGrown());

        Hold(player, null);
        Do("look " + PathOf(flower.transform));
        Do("press E");
        Assert.Equal(2, player.Inventory.GetItemCount("Seed_Flower_Red"));
        Assert.Equal(5, player.Inventory.GetItemCount("Color_Red"));
        Assert.True(flower == null && !plot.plantationSlots[0].busy);

        Hold(player, "Axe");
        Do("look " + PathOf(palm.transform) + "/Trunk");
        for (int chop = 0; chop < 2; chop++)
        {
            Do("key down Mouse0");
            Do("wait 2");
            Do("key up Mouse0");
        }
        Assert.Equal(2, player.Inventory.GetItemCount("Plank"));
        Assert.Equal(1, player.Inventory.GetItemCount("Seed_Palm"));
        Assert.True(palm == null && !plot.plantationSlots[1].busy);
    }
}
