/*
 * Tests the player's own actions: inventory moves, splits, shift-moves and drops, picking up
 * items, and barrel loot with research and played time. It also covers hunger, thirst and health,
 * worn equipment, walking, jumping and swimming, reaching a radio tower, and death and respawn.
 * Each test starts a world with a Play helper and acts through Do commands. The Drag helper
 * replays pointer enter, press, exit and release events between slots. Slot turns a slot into a
 * short string such as "Plankx10", or "-" when empty, so assertions compare whole slot contents in
 * one step.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Play;

public class PlayerJobsTests
{
    // Drags a slot's stack (or half of it with the right button) onto another slot, as the pointer does.
    static void Drag(Slot from, Slot to, bool right = false)
    {
        // The press and release both go to the source slot's path while the pointer moves between
        // the two slots. The right-button form splits the stack, 10 becoming 5 and 5.
        string a = PathOf(from.transform), b = PathOf(to.transform);
        Do("enter " + a);
        Do((right ? "rdown " : "down ") + a);
        Do("exit " + a);
        Do("enter " + b);
        Do((right ? "rup " : "up ") + a);
        Do("exit " + b);
    }

    static string Slot(Slot s) => s.IsEmpty ? "-" : s.GetItemBase().UniqueName + "x" + s.itemInstance.Amount;

    [Fact]
    public void InventoryMovesSplitsStacksShiftMovesSelectsAndDrops()
    {
        Network_Player p = NewWorld();
        PlayerInventory inv = p.Inventory;
        inv.AddItem("Plank", 10);
        // hot1 is hotbar slot 1; a and b are the first two slots after the hotbar. The 10 planks
        // land in hot1, and whatever NewWorld left in slot 0 is used later.
        Slot hot1 = inv.GetSlot(1), a = inv.GetSlot(inv.hotslotCount), b = inv.GetSlot(inv.hotslotCount + 1);
        Assert.Equal("Plankx10", Slot(hot1));

        Do("press Tab");
        Assert.Equal(MenuType.Inventory, CanvasHelper.ActiveMenu);
        Drag(hot1, a);
        Assert.Equal("-", Slot(hot1));
        Assert.Equal("Plankx10", Slot(a));
        // A right-button drag moves half the stack: 10 becomes 5 left in a and 5 in b.
        Drag(a, b, right: true);
        Assert.Equal("Plankx5", Slot(a));
        Assert.Equal("Plankx5", Slot(b));
        Drag(b, a);
        Assert.Equal("Plankx10", Slot(a));
        Assert.Equal("-", Slot(b));
        // Clicking a with LeftShift down sends its whole stack back to the hotbar, into hot1.
        Do("key down LeftShift");
        Do("down " + PathOf(a.transform));
        Do("up " + PathOf(a.transform));
        Do("key up LeftShift");
        Assert.Equal("-", Slot(a));
        Assert.Equal("Plankx10", Slot(hot1));
        // Slot 0's contents are dragged to b, then Q over the hovered b drops them, leaving it
        // empty.
        Drag(inv.GetSlot(0), b);
        Do("enter " + PathOf(b.transform));
        Do("press Q");
        Assert.Equal("-", Slot(b));
        Do("press Tab");
        Assert.Equal(MenuType.None, CanvasHelper.ActiveMenu);

        // Alpha2 selects hotbar index 1 (zero-based), the slot holding the planks, so they are in
        // hand.
        Do("press Alpha2");
        Assert.Equal(1, p.Inventory.hotbar.GetSelectedSlotIndex());
        Assert.Equal("Plank", p.PlayerItemManager.useItemController.GetCurrentItemInHand()?.UniqueName);
        // Q drops the whole held stack of 10, and half a second later an active Plank pickup
        // exists in the world.
        Do("press Q");
        Assert.Equal(0, inv.GetItemCount("Plank"));
        Do("wait 0.5");
        Assert.Contains(Object.FindObjectsOfType<PickupItem>(), i => i.gameObject.activeInHierarchy && i.itemInstance?.UniqueName == "Plank");
    }

    [Fact]
    public void PickingUpADroppedItemPutsItInTheInventoryWithAPopUp()
    {
        Network_Player p = NewWorld();
        p.Inventory.AddItem("Plank", 3);
        Do("press Alpha2");
        // The view is pitched before dropping so the item can be looked at and picked up.
        Do("mouse 0 -40");
        Do("press Q");
        Do("wait 0.5");
        Assert.Equal(0, p.Inventory.GetItemCount("Plank"));
        // Assert.Single with a predicate requires exactly one active Plank pickup and returns it.
        PickupItem dropped = Assert.Single(Object.FindObjectsOfType<PickupItem>(), i => i.gameObject.activeInHierarchy && i.itemInstance?.UniqueName == "Plank");
        Do("look " + PathOf(dropped.transform));
        Assert.Contains("[E] Pick up Plank", Do("show"));
        Do("press E");
        Assert.Equal(3, p.Inventory.GetItemCount("Plank"));
        Assert.False(dropped.gameObject.activeInHierarchy);
        // The pickup shows a pop-up entry at index 0.
        Assert.Contains(Object.FindObjectsOfType<InventoryPickupMenuItem>(), m => m.gameObject.activeInHierarchy && m.index == 0);
    }

    [Fact]
    public void BarrelsPickedUpAfterThePlayedTimeGiveOnceAResearchItemNeitherHeldNorResearched()
    {
        Network_Player player = OnRaft();
        ObjectSpawner spawner = Object.FindObjectOfType<ObjectSpawnerManager>().itemSpawner;
        uint barrel = spawner.spawnableObjects.First(o => o.prefab.name == "Floating_Barrel").uniqueIndex;
        // Held counts metal ingots and rope together, the two barrel results this test follows.
        int Held() => player.Inventory.GetItemCount("MetalIngot") + player.Inventory.GetItemCount("Rope");
        void PickUpBarrel()
        {
            // Each barrel spawns a metre in front of the player. PickUpBarrel asserts it leaves
            // spawnedObjects once picked up.
            spawner.SpawnItemNetwork(player.transform.position + player.transform.forward, (int)barrel);
            Do("frames 2");
            PickupItem_Networked spawned = spawner.spawnedObjects.Last();
            Do("look " + PathOf(spawned.transform));
            Do("press E");
            Assert.DoesNotContain(spawned, spawner.spawnedObjects);
        }
        PickUpBarrel();
        // Before the played time is reached, a barrel gives neither item.
        Assert.Equal(0, Held());

        // The table researches a metal ingot, which the barrels then never give.
        ResearchTable table = Place<ResearchTable>(player, "Placeable_ResearchTable", 1);
        player.Inventory.AddItem("MetalIngot", 1);
        Do("look " + PathOf(table.transform));
        Do("press E");
        Do("key down LeftShift");
        // The ingot is shift-clicked into the table and researched; researching uses it up, so
        // Held is 0 again.
        Do("click " + PathOf(player.Inventory.allSlots.First(s => s.GetItemBase()?.UniqueName == "MetalIngot").transform));
        Do("key up LeftShift");
        Do("click Canvas/InventoryParent/Inventory_ResearchTable/ResearchButton");
        Do("press Tab");
        Assert.True(ComponentManager<Inventory_ResearchTable>.Value.HasBeenResearched(ItemManager.GetItemByName("MetalIngot")));
        Assert.Equal(0, Held());

        // Ten minutes played (the barrels' required time), as a saved world's played time is restored when loaded.
        GameManager.TimePlayed = 600f;
        // Up to 20 barrels are opened until one gives either item, and that must be rope because
        // the ingot is researched.
        for (int i = 0; i < 20 && Held() == 0; i++) PickUpBarrel();
        Assert.Equal(1, player.Inventory.GetItemCount("Rope"));
        // Five more barrels add nothing, so the research item is given only once.
        for (int i = 0; i < 5; i++) PickUpBarrel();
        Assert.Equal(1, Held());
    }

    [Fact]
    public void HungerAndThirstDrainHealthFallsAndRegeneratesEatingAndDrinkingFillThem()
    {
        Network_Player p = NewWorld();
        PlayerStats stats = p.Stats;
        CanvasHelper canvas = ComponentManager<CanvasHelper>.Value;
        Do("wait 1");
        Assert.True(stats.stat_hunger.Value < 100f && stats.stat_thirst.Value < 100f);
        // The hunger bar shows the stat's NormalValue to three decimals; the health bar is checked
        // the same way below.
        Assert.Equal(stats.stat_hunger.NormalValue, canvas.hungerSlider.Value, 3);

        // Hunger set to 0 must make health fall within a second.
        stats.stat_hunger.Value = 0f;
        float health = stats.stat_health.Value;
        Do("wait 1");
        Assert.True(stats.stat_health.Value < health);
        Assert.Equal(stats.stat_health.NormalValue, canvas.healthSlider.Value, 3);

        p.Inventory.AddItem("Cooked_Potato", 1);
        p.Inventory.AddItem("PlasticCup_Water", 1);
        // Alpha2 selects the potato (hotbar index 1) and a right click eats it. Hunger then rises
        // above 10 from 0 and health starts to regenerate.
        Do("press Alpha2");
        Do("press Mouse1");
        Do("wait 2");
        Assert.Equal(0, p.Inventory.GetItemCount("Cooked_Potato"));
        Assert.True(stats.stat_hunger.Value > 10f);
        health = stats.stat_health.Value;
        Do("wait 1");
        Assert.True(stats.stat_health.Value > health);

        stats.stat_thirst.Value = 50f;
        float thirst = stats.stat_thirst.Value;
        Do("press Alpha3");
        // One right click and a second's wait leave the water cup full; only the second click
        // drinks, which adds over 10 thirst and returns an empty cup.
        Do("press Mouse1");
        Do("wait 1");
        Assert.Equal(1, p.Inventory.GetItemCount("PlasticCup_Water"));
        Do("press Mouse1");
        Do("wait 2");
        Assert.True(stats.stat_thirst.Value > thirst + 10f);
        Assert.Equal(1, p.Inventory.GetItemCount("PlasticCup_Empty"));
    }

    [Fact]
    public void HatFlippersAndAirBottleTakeEffectWhenEquippedAndWearInTheWater()
    {
        Network_Player p = NewWorld();
        PersonController pc = p.Controller;
        float swim = pc.swimSpeed, oxygenLoss = p.Stats.stat_oxygen.GetOxygenLostPerSecond();
        Do("press Tab");
        Slot_Equip[] equipSlots = Object.FindObjectsOfType<Slot_Equip>();
        // Each piece of gear enters hotbar slot 1 and is tried on every empty equip slot until one
        // takes it. Once hot is empty the remaining drags are skipped.
        foreach (string gear in new[] { "Equipment_Hat", "Equipment_Flipper", "Equipment_AirBottle" })
        {
            p.Inventory.AddItem(gear, 1);
            Slot hot = p.Inventory.GetSlot(1);
            foreach (Slot_Equip equip in equipSlots)
                if (!hot.IsEmpty && equip.IsEmpty) Drag(hot, equip);
            Assert.True(hot.IsEmpty, gear);
        }
        Do("press Tab");
        Assert.True(p.GetComponentInChildren<Equipment_Hat>().Equipped);
        // Equipped flippers multiply swim speed by 1.4, so 2 becomes 2.8. This is checked to three
        // decimals.
        Assert.Equal(swim * 1.4f, pc.swimSpeed, 3);
        Assert.True(p.Stats.stat_oxygen.GetOxygenLostPerSecond() < oxygenLoss);

        Slot_Equip flippers = Assert.Single(equipSlots, e => !e.IsEmpty && e.GetItemBase().UniqueName == "Equipment_Flipper");
        Slot_Equip bottle = Assert.Single(equipSlots, e => !e.IsEmpty && e.GetItemBase().UniqueName == "Equipment_AirBottle");
        int flipperUses = flippers.itemInstance.Uses, bottleUses = bottle.itemInstance.Uses;
        // Walking forward for four seconds leaves the raft for the water, where both flippers and
        // air bottle lose uses.
        Do("key down W");
        Do("wait 4");
        Do("key up W");
        Assert.Equal(ControllerType.Water, pc.controllerType);
        Assert.True(flippers.itemInstance.Uses < flipperUses);
        Assert.True(bottle.itemInstance.Uses < bottleUses);
    }

    [Fact]
    public void PlayerStandsOnTheRaftWalksLooksJumpsAndSwims()
    {
        Network_Player p = NewWorld();
        PersonController pc = p.GetComponent<PersonController>();
        Assert.True(pc.HasRaftAsParent);
        // Standing on the raft puts the player 0.85 to 0.95 above it in local y; the respawn tests
        // reuse this range.
        Assert.InRange(p.transform.localPosition.y, 0.85f, 0.95f);

        float yaw = p.transform.localEulerAngles.y;
        Do("mouse 30 0");
        Assert.NotEqual(yaw, p.transform.localEulerAngles.y);
        // Once the body has turned, moving the mouse up or down pitches the camera, with no roll.
        Transform cam = p.Camera.transform;
        Do("mouse 0 20");
        // The camera's up must tilt more than 10° from the body's up while its right stays
        // perpendicular to the body's up, which means no roll.
        Assert.True(Vector3.Angle(cam.up, p.transform.up) > 10f && Mathf.Abs(Vector3.Dot(cam.right, p.transform.up)) < 0.01f);
        // The pitch and the turn are undone so the walk below goes the original way.
        Do("mouse 0 -20");
        Do("mouse -30 0");

        Vector3 start = p.transform.localPosition;
        Do("key down W");
        Do("wait 0.3");
        Do("key up W");
        Assert.True(Vector3.Distance(start, p.transform.localPosition) > 0.5f);

        Do("key down Space");
        Do("frames 5");
        Do("key up Space");
        Assert.True(p.transform.localPosition.y > 1.2f);
        Do("wait 1");

        // Sprinting with LeftShift and W carries the player off the raft and into the water.
        Do("key down LeftShift");
        Do("key down W");
        Do("wait 1");
        Do("key up W");
        Do("key up LeftShift");
        Do("wait 2");
        Assert.Equal(ControllerType.Water, pc.controllerType);
        float oxygen = p.Stats.stat_oxygen.Value;
        Assert.True(oxygen < 100f);
        Do("key down Space");
        Do("wait 3");
        Do("key up Space");
        // Holding Space brings the player up out of the water, and oxygen then rises above its
        // submerged value.
        Assert.Equal(UltimateWater.SubmersionState.None, pc.SubmersionState);
        Assert.True(p.Stats.stat_oxygen.Value > oxygen);
    }

    [Fact]
    public void APlayerWalksOffADriftingRaftSwimsToTheRadioTowersLadderAndClimbsIt()
    {
        // The radar spawner puts the tower ahead and to the side, turned with its ladder toward the raft (a tower's
        // turn is otherwise random).
        Network_Player p = DriftingWorld();
        Raft raft = Object.FindObjectOfType<Raft>();
        Assert.True(WaitFor(() => raft.Moving, 10));
        PersonController pc = p.Controller;
        ObjectSpawner spawner = Object.FindObjectOfType<RadarSpawner>().spawner;
        Vector3 toRaft = new Vector3(22f, 0f, -15f);
        // Setting the tower's min and max rotation to the same value fixes its turn. Spawning it
        // at the player minus toRaft puts the raft along toRaft from the tower, so the ladder
        // faces it.
        spawner.spawnableObjects[0].minRotation = spawner.spawnableObjects[0].maxRotation = Quaternion.LookRotation(toRaft).eulerAngles;
        spawner.SpawnItemNetwork(p.transform.position - toRaft, 0);
        Transform ladder = Object.FindObjectOfType<RadarLandmark>().transform.Find("Ladder");
        string look = "look " + PathOf(ladder);

        Do(look);
        Do("key down W");
        Assert.True(WaitFor(() => pc.controllerType == ControllerType.Water, 5, 0.1f));
        // Once in the water the player is no longer parented to the raft.
        Assert.Null(p.transform.parent);
        // The world's origin shifts back to the raft, as it does 2000 m out: the swimmer goes with the world.
        Do("key up W");
        // Flat drops the height so that only the horizontal offset to the ladder is compared.
        Vector3 Flat(Vector3 v) => new Vector3(v.x, 0f, v.z);
        Vector3 toLadder = Flat(ladder.position - p.transform.position);
        Cheat("shift");
        // After the origin shift, the ladder's horizontal offset from the player must stay within
        // 0.5 m of what it was.
        Assert.True(Vector3.Distance(toLadder, Flat(ladder.position - p.transform.position)) < 0.5f);

        // On to the ladder, out of the water onto it and up.
        Do("key down W");
        // The view is aimed again at every 0.2 s poll because the player moves. The climb must
        // start within 20 seconds.
        Assert.True(WaitFor(() => { Do(look); return pc.climbing; }, 20, 0.2f));
        Do("press Space");
        Do("wait 2");
        Do("key up W");
        Assert.True(pc.climbing);
        Assert.True(p.transform.position.y > ladder.parent.position.y + 4f); // higher than a jump out of the water
    }

    [Fact]
    public void APlayerWithNoHealthDiesAndRespawnsOnTheRaft()
    {
        Network_Player p = NewWorld();
        // With hunger at 0 and health at 0.2, one second of starvation is enough to kill.
        p.Stats.stat_hunger.Value = 0f;
        p.Stats.stat_health.Value = 0.2f;
        Do("wait 1");
        Assert.True(p.PlayerScript.IsDead);
        Assert.Equal(MenuType.DeathMenu, CanvasHelper.ActiveMenu);

        // The respawn button puts the player back on the raft at standing height with some health.
        Do("click Canvas/DeathMenu/Button_Respawn");
        Do("wait 1");
        Assert.False(p.PlayerScript.IsDead);
        Assert.Equal(MenuType.None, CanvasHelper.ActiveMenu);
        Assert.True(p.Stats.stat_health.Value > 0f);
        Assert.True(p.Controller.HasRaftAsParent);
        Assert.InRange(p.transform.localPosition.y, 0.85f, 0.95f);
    }

    [Fact]
    public void APlayerRespawnsInABedAtTheRaftsEdgeAndWakesOnItsFoundation()
    {
        Network_Player p = NewWorld();
        // The bed is on foundation 2 at the raft's edge, so respawning there is checked apart from
        // the plain raft respawn.
        Bed bed = Place<Bed>(p, "Placeable_Bed", 2);
        p.Stats.stat_hunger.Value = 0f;
        p.Stats.stat_health.Value = 0.2f;
        Do("wait 1");
        Do("click Canvas/DeathMenu/Button_Respawn");
        Do("wait 4");
        // After the respawn, Space gets the player up from the bed onto the ground controller,
        // higher than the bed itself.
        Do("press Space");
        Do("wait 2");
        Assert.Equal(ControllerType.Ground, p.Controller.controllerType);
        Assert.True(p.transform.position.y > bed.transform.position.y);
    }
}
