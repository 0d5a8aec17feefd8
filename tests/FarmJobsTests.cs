using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static Play;
using Object = UnityEngine.Object;

public class FarmJobsTests
{
    /// <summary>
    /// Speeds the game up with the cheat keys: F8 ten times faster a press (at most twice for seagulls: at thirty times
    /// a diving seagull's step can pass over the distance at which it stops diving, and it circles its target).
    /// </summary>
    static void Speed(int tens)
    {
        for (int i = 0; i < tens; i++)
        {
            Do("press F8");
            Do("frames 1");
        }
    }

    /// <summary>
    /// Back at normal speed at once with the cheat keys: F7 pauses and, pressed again, resumes at normal speed
    /// (F6 eases the speed down over seconds, in which a swimmer put on the raft sank into a foundation).
    /// </summary>
    static void NormalSpeed()
    {
        for (int i = 0; i < 2; i++)
        {
            Do("press F7");
            Do("frames 1");
        }
    }

    /// <summary>Runs the action with the game sped up, then back at normal speed.</summary>
    static void Fast(int tens, Action action)
    {
        Speed(tens);
        try { action(); }
        finally { NormalSpeed(); }
    }

    [Fact]
    public void SeedPlantedInACropplotIsWateredGrowsAndIsHarvested()
    {
        Network_Player player = CheatWorld("CreativeButton");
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

    static Vector3 RaftCenter => Object.FindObjectsOfType<Block>().Where(b => b.buildableItem?.UniqueName == "Block_Foundation").Aggregate(Vector3.zero, (sum, b) => sum + b.transform.position / 4f);

    /// <summary>The index (for Place) of the starting foundation furthest along the direction from the raft's centre.</summary>
    static int FoundationToward(Vector3 direction)
    {
        Vector3 center = RaftCenter;
        var all = Object.FindObjectsOfType<Block>().Where(b => b.buildableItem?.UniqueName == "Block_Foundation").ToList();
        return all.IndexOf(all.OrderByDescending(b => Vector3.Dot(b.transform.position - center, direction)).First());
    }

    [Fact]
    public void CropplotRefusesSaltWaterASeedWhenFullAndAHarvestBeforeGrown()
    {
        Network_Player player = CheatWorld("CreativeButton");
        Cropplot plot = Place<Cropplot>(player, "Placeable_Cropplot", 3);
        player.Inventory.AddItem("Seed_Flower_Red", 3);
        player.Inventory.AddItem("PlasticCup_SaltWater", 1);
        Hold(player, "Seed_Flower_Red");
        Do("look " + PathOf(plot.transform));
        for (int i = 0; i < 3; i++) { Do("press E"); Do("frames 1"); }
        Assert.Equal(1, player.Inventory.GetItemCount("Seed_Flower_Red"));
        Assert.All(plot.plantationSlots, s => Assert.True(s.busy));

        Hold(player, "PlasticCup_SaltWater");
        Do("press E");
        Assert.True(plot.SlotsNeedWater());
        Assert.Equal(1, player.Inventory.GetSelectedHotbarSlot().itemInstance.Uses);

        Plant plant = plot.plantationSlots[0].plant;
        Hold(player, null);
        Do("look " + PathOf(plant.transform));
        Assert.DoesNotContain("Harvest", Do("show"));
        Do("press E");
        Assert.True(plant != null && plot.plantationSlots[0].busy);
        Assert.Equal(0, player.Inventory.GetItemCount("Color_Red"));
    }

    /// <summary>Puts the player in the sea, 6 m off the raft's corner (away from what the seagulls go for).</summary>
    static void Swim(Network_Player player)
    {
        player.transform.position = RaftCenter + new Vector3(-6f, 0.5f, -6f);
        Do("wait 1");
    }

    /// <summary>Puts the player on the raft, the given horizontal distance from the point, toward the raft's centre.</summary>
    static void StandNear(Network_Player player, Vector3 point, float distance)
    {
        Vector3 flat = new Vector3(point.x, RaftCenter.y, point.z);
        player.transform.position = flat + (RaftCenter - flat).normalized * distance + Vector3.up * 0.9f;
        Do("frames 2");
    }

    [Fact]
    public void SeagullPecksTheCropThenTheScarecrowAndIsKilledForItsFeathers()
    {
        Network_Player player = CheatWorld("CreativeButton");
        Seagull gull = Object.FindObjectOfType<Seagull>();
        Cropplot plot = Place<Cropplot>(player, "Placeable_Cropplot", FoundationToward(new Vector3(1f, 0f, 1f)));
        player.Inventory.AddItem("Seed_Flower_Red", 6);
        // Plants a seed in the crop plot and swims off, out of the seagulls' way.
        void PlantAndSwim()
        {
            StandNear(player, plot.transform.position, 1f);
            Hold(player, "Seed_Flower_Red");
            Do("look " + PathOf(plot.transform));
            Do("press E");
            Swim(player);
        }
        PlantAndSwim();
        Plant plant = plot.plantationSlots[0].plant;
        Fast(2, () => Assert.True(WaitFor(() => plant == null, 40)));
        Assert.False(plot.ContainsCrops);
        Assert.Equal(0, player.Inventory.GetItemCount("Color_Red"));

        // A scarecrow near the crops takes the pecks of a seagull that comes for them (a part a hit). A seagull that
        // doesn't see it, or finds it taken by another, eats the crop instead, and the crop is planted again.
        StandNear(player, plot.transform.position, 1f);
        Scarecrow scarecrow = Place<Scarecrow>(player, "Placeable_Scarecrow", FoundationToward(new Vector3(1f, 0f, -1f)));
        for (int i = 0; i < 4 && scarecrow.Health == 3; i++)
        {
            PlantAndSwim();
            Fast(2, () => WaitFor(() => scarecrow.Health < 3 || !plot.ContainsCrops, 40));
        }
        Assert.True(scarecrow.Health < 3);

        // Killed with the spear where it sits (the scarecrow or the crop, planted once more); its carcass gives feathers.
        PlantAndSwim();
        player.Inventory.AddItem("Spear", 1);
        Hold(player, "Spear");
        Speed(2);
        for (int i = 0; i < 2000 && (gull = Object.FindObjectsOfType<Seagull>().FirstOrDefault(g => g.currentState == SeagullState.Dive)) == null; i++) Do("frames 1");
        NormalSpeed();
        Assert.True(gull != null && WaitFor(() => gull.Sitting, 10, 0.1f), string.Join("; ", Object.FindObjectsOfType<Seagull>().Select(g => g.currentState + " " + g.transform.position + " " + g.targetPoint?.name)) + " at " + Time.time + " scarecrow " + scarecrow.Occupied + " player " + player.transform.position);
        StandNear(player, gull.transform.position, 2.8f);
        for (int i = 0; i < 5 && gull.currentState != SeagullState.Dead; i++)
        {
            Do("look " + PathOf(gull.transform));
            Do("press Mouse0");
            Do("wait 0.8");
        }
        Assert.Equal(SeagullState.Dead, gull.currentState);
        Do("wait 2");
        Vector3 carcass = gull.transform.position;
        StandNear(player, carcass, 1.2f);
        Do("look " + PathOf(gull.transform));
        Do("press E");
        Assert.True(2 == player.Inventory.GetItemCount("Feather"), "carcass at " + carcass + ", player at " + player.transform.position);
        Assert.True(gull == null);
    }

    [Fact]
    public void SeagullBroodsANestAndLaysEggsAndFeathersThatArePickedUp()
    {
        Network_Player player = CheatWorld("CreativeButton");
        BirdsNest nest = Place<BirdsNest>(player, "Placeable_BirdsNest", FoundationToward(new Vector3(1f, 0f, 1f)));
        Swim(player);
        Fast(2, () => Assert.True(WaitFor(() => nest.HasEgg, 60)));
        Assert.True(nest.HasFeather);
        int eggs = nest.EggCount, feathers = nest.FeatherCount;

        StandNear(player, nest.transform.position, 1.5f);
        Hold(player, null);
        Do("look " + PathOf(nest.transform));
        Do("press E");
        Assert.Equal(1, player.Inventory.GetItemCount("Raw_Egg"));
        Assert.Equal(1, player.Inventory.GetItemCount("Feather"));
        Assert.Equal((eggs - 1, feathers - 1), (nest.EggCount, nest.FeatherCount));
    }
}
