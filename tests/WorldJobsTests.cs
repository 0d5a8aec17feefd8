/*
 * Drives a player through tools, creatures, weather, sky and landmarks, each test starting from
 * CheatWorld and steering play with Play's Do command strings and Cheat commands. Tests aim by
 * looking at a scene path from PathOf, hold keys across waits, and poll with WaitFor against a
 * timeout before asserting on inventory counts, transforms and manager state.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Play;
using Object = UnityEngine.Object;

public class WorldJobsTests
{
    [Fact]
    public void AxeRemovesABlockAndChopsATree()
    {
        Network_Player player = CheatWorld();
        Hold(player, "Axe", 1);
        // Takes a foundation more than 1 unit from the player, so the one chosen is not the block
        // at the player's own position.
        Block block = Object.FindObjectsOfType<Block>().First(b => b.name.StartsWith("Foundation") && Vector3.Distance(b.transform.position, player.transform.position) > 1f);
        int planks = player.Inventory.GetItemCount("Plank");
        Do("look " + PathOf(block.transform));
        Assert.True(Helper.HitAtCursor(out RaycastHit aimed, 5f, LayerMasks.MASK_Block));
        // The block actually under the cursor replaces the chosen one, since the look may land on
        // a neighbour; the removal check must follow the block that was hit.
        block = aimed.transform.GetComponentInParent<Block>();
        Do("key down Mouse0");
        Do("wait 3.5");
        Do("key up Mouse0");
        // Unity's equality makes a destroyed Block compare equal to null, so this passes once the
        // block is gone.
        Assert.True(block == null);
        Assert.True(player.Inventory.GetItemCount("Plank") > planks);

        Cheat("spawn landmark");
        Tree tree = Object.FindObjectsOfType<Tree>().Single(t => t.GetComponentInParent<Landmark>() != null);
        // Stands the player 1.5 units beside the trunk and 1 up, close enough to reach it with the
        // axe.
        player.transform.position = tree.transform.position + new Vector3(1.5f, 1f, 0f);
        Do("look " + PathOf(tree.transform) + "/Trunk");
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
        Hold(player, "Bow", 1);
        // Same foundation rule as the axe test: a target more than 1 unit away from the player.
        Block block = Object.FindObjectsOfType<Block>().First(b => b.name.StartsWith("Foundation") && Vector3.Distance(b.transform.position, player.transform.position) > 1f);
        // The second shot, once the first arrow is back in its pool, reuses that arrow: it is picked up too.
        for (int shot = 0; shot < 2; shot++)
        {
            Do("look " + PathOf(block.transform));
            Do("key down Mouse1");
            Do("wait 1");
            Do("press Mouse0");
            Do("key up Mouse1");
            // One of the two arrows has left the inventory with the shot.
            Assert.Equal(1, player.Inventory.GetItemCount("Arrow_Stone"));
            Do("wait 1");
            // Single also proves that only one arrow is out in the world.
            Arrow arrow = Object.FindObjectsOfType<Arrow>().Single();
            Do("look " + PathOf(arrow.transform));
            Do("press E");
            // Picking it up brings the count back to 2 before the next loop pass starts.
            Assert.Equal(2, player.Inventory.GetItemCount("Arrow_Stone"));
            Do("wait 10");
        }
        // A reused arrow shot out to sea hits nothing: it sinks and goes back to its pool half a minute after the shot.
        Do("mouse 0 40");
        Do("key down Mouse1");
        Do("wait 1");
        Do("press Mouse0");
        Do("key up Mouse1");
        // The 31 seconds cover the half minute plus a margin.
        Do("wait 31");
        Assert.Empty(Object.FindObjectsOfType<Arrow>());

        // The inventory opened while the bow is drawn lets the draw go; closed, the player can change items.
        Do("key down Mouse1");
        Do("wait 0.5");
        Do("press Tab");
        Do("key up Mouse1");
        Do("press Tab");
        Hold(player, null);
        // Hold with null empties the hand, which only works once the inventory has closed and the
        // draw is released.
        Assert.Null(player.PlayerItemManager.useItemController.GetCurrentItemInHand());
    }

    [Fact]
    public void SpearKillsTheSharkBitingTheRaftAndLootsIt()
    {
        Network_Player player = CheatWorld();
        Hold(player, "Spear", 1);
        Shark shark = Object.FindObjectOfType<Shark>();
        Assert.True(WaitFor(() => shark.bitingRaft, 60));
        // Health is lowered to 15 so a few spear hits finish the shark.
        shark.entityComponent.stat_health.Value = 15f;
        // Strikes at most 120 times, about 0.8 seconds apart, and stops as soon as raw shark meat
        // reaches the inventory.
        for (int i = 0; i < 120 && player.Inventory.GetItemCount("Raw_Shark") == 0; i++)
        {
            Do("look " + PathOf(shark.transform));
            Do("press Mouse0");
            Do("wait 0.8");
        }
        Assert.Equal(1, player.Inventory.GetItemCount("Raw_Shark"));
        Assert.Equal(SharkState.DeadSink, shark.state);
        Cheat("set gamemode 0"); // the player beside it turned creative: the dead shark sinks on
        Assert.True(WaitFor(() => shark == null, 60));
        // A replacement shark appears within 70 after the old one is destroyed.
        Assert.True(WaitFor(() => Object.FindObjectOfType<Shark>() != null, 70));
    }

    [Fact]
    public void RaftDriftsFloatsAndTheWorldShiftsBackToTheOrigin()
    {
        Network_Player player = CheatWorld();
        Raft raft = Object.FindObjectOfType<Raft>();
        Vector3 start = raft.transform.position;
        // The debris must float free under FloatingObjectParent and not belong to a landmark, so
        // it moves only with the sea.
        PickupItem_Networked debris = Object.FindObjectsOfType<PickupItem_Networked>().First(p => p.GetComponentInParent<Landmark>() == null && p.transform.parent?.name == "FloatingObjectParent");
        Do("wait 5");
        // After 5 seconds of drift the raft has moved over 2 units in +z and still floats within
        // half a unit of sea level.
        Assert.True(raft.transform.position.z - start.z > 2f);
        Assert.InRange(raft.transform.position.y, -0.5f, 0.5f);
        Vector3 before = raft.transform.position, debrisAt = debris.transform.position;
        Cheat("shift");
        Assert.True(raft.transform.position.magnitude < 1f);
        // The debris must shift by the raft's old offset: a raft at z 12 and debris at z 30 put
        // the debris near z 18 afterwards.
        Assert.InRange(debris.transform.position.z - (debrisAt.z - before.z), -0.5f, 0.5f); // it drifts on while the cheat is typed
    }

    [Fact]
    public void DebrisSpawnsWhileDriftingAndIsRemovedOutOfRange()
    {
        Network_Player player = CheatWorld();
        ObjectSpawnerManager spawners = Object.FindObjectOfType<ObjectSpawnerManager>();
        // Counts pooled items under the item spawner plus items already floating, which proves the
        // spawner pre-filled the sea.
        int prewarmed = spawners.itemSpawner.GetComponentsInChildren<PickupItem>().Length + Object.FindObjectsOfType<PickupItem>().Count(p => p.transform.parent?.name == "FloatingObjectParent");
        Assert.True(prewarmed > 0);
        PickupItem first = Object.FindObjectsOfType<PickupItem>().First(p => p.transform.parent?.name == "FloatingObjectParent");
        // The first floating item must be removed within 120 as the drift carries it out of range,
        // while others remain afloat.
        Assert.True(WaitFor(() => first == null, 120));
        Assert.True(Object.FindObjectsOfType<PickupItem>().Count(p => p.transform.parent?.name == "FloatingObjectParent") > 0);
    }

    [Fact]
    public void WeatherIsSetByTheManagerAndRainFalls()
    {
        Network_Player player = CheatWorld();
        WeatherManager weather = Object.FindObjectOfType<WeatherManager>();
        Assert.True(weather.GetCurrentWeatherIndex() >= 0);
        Cheat("set weather Rain");
        Do("wait 3");
        Assert.Equal(2, weather.GetCurrentWeatherIndex());
        Assert.True(GameObject.Find("RainParticles").GetComponent<ParticleController>().IsPlaying);

        // Faded back to calm over its fade time, the sea's roughness ends on the calm weather's own.
        WeatherAsset calm = GameObject.Find("WeatherManager/Weather_Calm").GetComponent<Weather>().weatherAsset;
        Cheat("set weather Calm lerp");
        // Waits one second past the calm weather's fade-in time so the blend has finished.
        Do("wait " + (calm.fadeInDuration + 1f));
        Assert.Equal(calm.oceanRoughness, WeatherManager.WeatherRoughness);
    }

    [Fact]
    public void SkyTimeRunsAndTheDayCounterTicksAtMidnightOnAPlacedCalendarAndClock()
    {
        Network_Player player = CheatWorld();
        TMPro.TextMeshPro calendar = Place<Calendar>(player, "Placeable_Calendar", 1).GetComponentInChildren<TMPro.TextMeshPro>();
        Transform pointer = Place<Clock>(player, "Placeable_Clock", 2).transform.Find("pointer");
        AzureSkyController sky = Object.FindObjectOfType<AzureSkyController>();
        // The pointer goes round a twelve-hour dial, 30 degrees an hour.
        void PointerShowsTheTime() => Assert.True(Mathf.Abs(Mathf.DeltaAngle(sky.Azure_Timeline % 12f * 30f, pointer.localEulerAngles.z)) < 0.5f);
        Assert.Equal("0", calendar.text);
        float time = sky.Azure_Timeline;
        Do("wait 2");
        Assert.True(sky.Azure_Timeline > time);
        PointerShowsTheTime();
        Do("key down LeftShift");
        Do("key down RightArrow");
        // The frame count assumes each frame with Shift+RightArrow held advances the timeline
        // about 0.2 hours and stops short of 24; from 8.0 it is (23.9 - 8.0) / 0.2 = 79.5,
        // truncated to 79 frames, leaving midnight to pass under the WaitFor below.
        Do("frames " + (int)((23.9f - sky.Azure_Timeline) / 0.2f));
        Do("key up RightArrow");
        Do("key up LeftShift");
        PointerShowsTheTime();
        // The day counter, and the calendar with it, goes from 0 to 1 only once midnight passes.
        Assert.True(WaitFor(() => WorldManager.DayCounter == 1, 60));
        Assert.Equal("1", calendar.text);
        PointerShowsTheTime();
    }

    [Fact]
    public void BinocularsZoomWhileHeld()
    {
        Network_Player player = CheatWorld();
        Hold(player, "Binoculars", 1);
        float fov = player.Camera.fieldOfView;
        Do("key down Mouse0");
        Do("wait 1");
        Do("scroll 1");
        Do("wait 1");
        Assert.True(player.Camera.fieldOfView < fov);
        Do("key up Mouse0");
        Do("wait 1");
        // After release the field of view returns to its starting value within one decimal place.
        Assert.Equal(fov, player.Camera.fieldOfView, 1);

        // Dropped from the inventory while held to the eye, picked up and taken again, they zoom on the next press.
        string slot = PathOf(player.Inventory.GetSelectedHotbarSlot().transform);
        Do("key down Mouse0");
        Do("press Tab");
        Do("enter " + slot);
        Do("press Q");
        Do("exit " + slot);
        Do("press Tab");
        Do("key up Mouse0");
        Do("wait 1");
        // Single requires the dropped binoculars to be the only pickup of that name in the world.
        Do("look " + PathOf(Object.FindObjectsOfType<PickupItem>().Single(i => i.itemInstance?.UniqueName == "Binoculars").transform));
        Do("press E");
        Hold(player, "Binoculars");
        Do("key down Mouse0");
        Do("wait 2");
        Assert.True(player.Camera.fieldOfView < fov);
        Do("key up Mouse0");
    }

    [Fact]
    public void PaddlePushesTheRaft()
    {
        Network_Player player = CheatWorld();
        Hold(player, "Paddle", 1);
        // The raft's speed is read from the Rigidbody beside RaftCollisionManager; one paddle
        // stroke must raise its z velocity by more than 1 within 0.4 seconds.
        Rigidbody body = Object.FindObjectOfType<RaftCollisionManager>().GetComponent<Rigidbody>();
        float speed = body.velocity.z;
        Do("press Mouse0");
        Do("wait 0.4");
        Assert.True(body.velocity.z > speed + 1f);
    }

    [Fact]
    public void SeagullsSpawnAndHoverOverTheRaft()
    {
        Network_Player player = CheatWorld();
        Assert.True(WaitFor(() => Object.FindObjectsOfType<Seagull>().Length > 0, 20));
        Seagull gull = Object.FindObjectOfType<Seagull>();
        Do("wait 5");
        // After 5 seconds the first gull found is more than 2 units up.
        Assert.True(gull.transform.position.y > 2f);
    }

    [Fact]
    public void LandmarksSpawnAndTheDriftingRaftSinksWhenBoarded()
    {
        Network_Player player = CheatWorld();
        Cheat("spawn landmark");
        Landmark island = Object.FindObjectsOfType<Landmark>().Single(l => l.name.StartsWith("Landmark_Island"));
        // Each island pickup must be active and have a nonzero network object index.
        Assert.All(island.items, i => Assert.True(i.gameObject.activeSelf && i.networkID.ObjectIndex != 0));

        RaftLandmark raft = Object.FindObjectOfType<RaftLandmark>();
        float y = raft.transform.position.y;
        player.transform.position = raft.transform.position + Vector3.up;
        Do("wait 3");
        // Three seconds after boarding, the drifting raft is destroyed or has sunk more than half
        // a unit.
        Assert.True(raft == null || raft.transform.position.y < y - 0.5f);
    }

    [Fact]
    public void SharkBaitThrownLandsInTheWaterAndTheSharkGoesToIt()
    {
        Network_Player player = CheatWorld();
        // In the raft's middle, over all four foundations: a shark that eats one before it sees the bait (it bites the raft
        // when the bait lands out of its sight) leaves him on the others, not in the sea, where it would go for him instead.
        player.transform.localPosition = new Vector3(0f, player.transform.localPosition.y, 0f);
        Do("wait 0.5");
        Hold(player, "SharkBait", 1);
        Do("key down Mouse0");
        Do("wait 1");
        Do("key up Mouse0");
        // The thrown bait must register in Shark.sharkBaitInWorld within 5 and be unparented, free
        // in the world, with none left in the inventory.
        Assert.True(WaitFor(() => Shark.sharkBaitInWorld.Count == 1, 5));
        SharkBait bait = Shark.sharkBaitInWorld[0];
        Assert.Equal(0, player.Inventory.GetItemCount("SharkBait"));
        Assert.Null(bait.transform.parent);
        Shark shark = Object.FindObjectOfType<Shark>();
        // The shark has reached the bait once it is biting and parented to the bait's transform.
        Assert.True(WaitFor(() => shark.bitingRaft && shark.transform.parent == bait.transform, 60));
    }

    [Fact]
    public void IslandPickupsResetWhenTheIslandComesBackAndTheRadioTowerTopIsReached()
    {
        Network_Player player = CheatWorld();
        Cheat("spawn landmark");
        Landmark island = Object.FindObjectsOfType<Landmark>().Single(l => l.name.StartsWith("Landmark_Island"));
        PickupItem stone = island.items.Single(i => i.name == "Stone");
        player.transform.position = stone.transform.position + new Vector3(1.5f, 1f, 0f);
        Do("look " + PathOf(stone.transform));
        Do("press E");
        Assert.False(stone.gameObject.activeSelf);
        Assert.Equal(1, player.Inventory.GetItemCount("Stone"));
        Cheat("spawn landmark");
        // Spawning again brings back the same island instance, not a new one, and that is what
        // reactivates the taken stone.
        Assert.Same(island, Object.FindObjectsOfType<Landmark>().Single(l => l.name.StartsWith("Landmark_Island")));
        Assert.True(stone.gameObject.activeSelf);

        // Spawns the radio tower landmark 80 units ahead in z, the first registered kind of
        // RadarSpawner's spawner.
        Object.FindObjectOfType<RadarSpawner>().spawner.SpawnItemNetwork(player.transform.position + new Vector3(0f, 0f, 80f), 0);
        RadarLandmark tower = Object.FindObjectOfType<RadarLandmark>();
        Assert.False(RadarSpawner.RadioTowerReached);
        player.transform.position = tower.transform.position + new Vector3(0f, 26f, 0f);
        // Two frames give the tower time to notice the player set 26 units above its base.
        Do("frames 2");
        Assert.True(RadarSpawner.RadioTowerReached);
    }
}
