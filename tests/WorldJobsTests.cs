using System.Linq;
using UnityEngine;
using Xunit;
using static Play;
using Object = UnityEngine.Object;

public class WorldJobsTests
{
    /// <summary>A new world with cheats on (the start's --cheats), the player put on the raft by the game's own spawn point.</summary>
    static Network_Player CheatWorld()
    {
        Lobby();
        GameScene.Cheats = true;
        try
        {
            Network_Player player = NewWorld();
            player.SetToValidSpawnPoint();
            Do("wait 1");
            return player;
        }
        finally { GameScene.Cheats = false; }
    }

    /// <summary>Adds the item as the cheat keys do and takes it in hand with its hotbar key.</summary>
    static void Hold(Network_Player player, string item, int amount = 1)
    {
        player.Inventory.AddItem(item, amount);
        int index = player.Inventory.allSlots.FindIndex(s => s.GetItemBase()?.UniqueName == item);
        Do("press Alpha" + (index + 1) % 10);
    }

    /// <summary>Types a line into the cheat console (Shift+Enter, text, Enter).</summary>
    static void Cheat(string line)
    {
        Do("key down LeftShift");
        Do("press Return");
        Do("key up LeftShift");
        Do("type Canvas/CheatInput " + line);
        Do("press Return");
    }

    static string Path(Transform t) => t.parent == null ? t.name : Path(t.parent) + "/" + t.name;

    [Fact]
    public void AxeRemovesABlockAndChopsATree()
    {
        Network_Player player = CheatWorld();
        Hold(player, "Axe");
        Block block = Object.FindObjectsOfType<Block>().First(b => b.name.StartsWith("Foundation") && Vector3.Distance(b.transform.position, player.transform.position) > 1f);
        int planks = player.Inventory.GetItemCount("Plank");
        Do("look " + Path(block.transform));
        Do("key down Mouse0");
        Do("wait 2.5");
        Do("key up Mouse0");
        Assert.True(block == null);
        Assert.True(player.Inventory.GetItemCount("Plank") > planks);

        Cheat("spawn landmark");
        Tree tree = Object.FindObjectsOfType<Tree>().Single(t => t.GetComponentInParent<Landmark>() != null);
        player.transform.position = tree.transform.position + new Vector3(1.5f, 1f, 0f);
        Do("look " + Path(tree.transform) + "/Trunk");
        Do("key down Mouse0");
        Do("wait 2");
        Do("key up Mouse0");
        Assert.Equal(1, player.Inventory.GetItemCount("Seed_Palm"));
        Assert.Equal(2, tree.PickupItem.yield.Count);
    }

    [Fact]
    public void BowShootsAnArrowThatIsPickedBackUp()
    {
        Network_Player player = CheatWorld();
        player.Inventory.AddItem("Arrow_Stone", 2);
        Hold(player, "Bow");
        Block block = Object.FindObjectsOfType<Block>().First(b => b.name.StartsWith("Foundation") && Vector3.Distance(b.transform.position, player.transform.position) > 1f);
        Do("look " + Path(block.transform));
        Do("key down Mouse1");
        Do("wait 1");
        Do("press Mouse0");
        Do("key up Mouse1");
        Assert.Equal(1, player.Inventory.GetItemCount("Arrow_Stone"));
        Do("wait 1");
        Arrow arrow = Object.FindObjectsOfType<Arrow>().Single();
        Do("look " + Path(arrow.transform));
        Do("press E");
        Assert.Equal(2, player.Inventory.GetItemCount("Arrow_Stone"));
    }

    [Fact]
    public void Explore_()
    {
        Network_Player player = CheatWorld();
        for (int i = 0; i < 30; i++)
        {
            Shark shark = Object.FindObjectOfType<Shark>();
            System.Console.WriteLine("SHARK " + Object.FindObjectsOfType<Shark>().Length + shark?.name + shark?.gameObject.activeInHierarchy + shark?.enabled + " " + shark?.state + " " + shark?.transform.position + " hp " + shark?.entityComponent.stat_health.Value + " raft " + Object.FindObjectOfType<Raft>().transform.position + " gulls " + Object.FindObjectsOfType<Seagull>().Length + " player " + player.transform.position + " float " + Object.FindObjectsOfType<PickupItem_Networked>().Length);
            Do("wait 1");
        }
    }

    /// <summary>Runs the game in steps of a second until the condition holds (at most the given seconds).</summary>
    static bool WaitFor(System.Func<bool> condition, int seconds)
    {
        for (int i = 0; i < seconds && !condition(); i++) Do("wait 1");
        return condition();
    }

    [Fact]
    public void SpearKillsTheSharkBitingTheRaftAndLootsIt()
    {
        Network_Player player = CheatWorld();
        Hold(player, "Spear");
        Shark shark = Object.FindObjectOfType<Shark>();
        Assert.True(WaitFor(() => shark.bitingRaft, 60));
        shark.entityComponent.stat_health.Value = 15f;
        for (int i = 0; i < 120 && player.Inventory.GetItemCount("Raw_Shark") == 0; i++)
        {
            Do("look " + Path(shark.transform));
            Do("press Mouse0");
            Do("wait 0.8");
        }
        Assert.Equal(1, player.Inventory.GetItemCount("Raw_Shark"));
        Assert.Equal(SharkState.DeadSink, shark.state);
        Assert.True(WaitFor(() => shark == null, 60));
        Assert.True(WaitFor(() => Object.FindObjectOfType<Shark>() != null, 70));
    }
}
