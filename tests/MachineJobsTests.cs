/*
 * Drives placed machines through simulated player input and checks what happens in the game. The
 * machines covered are the water extractor, item net, colour machine, both anchors and the radio
 * receiver. Each test builds a fresh world with a Play helper (OnRaft, DriftingRaft or NewWorld)
 * and places a machine with Place. It aims the view with "look" plus PathOf, then issues key,
 * mouse, frame and wait commands through Do. Assertions read component fields only after the Do
 * calls that advance time, so the order of look, hold and press steps decides what each press acts
 * on.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Play;
using Object = UnityEngine.Object;

public class MachineJobsTests
{
    /// <summary>
    /// A raft that drifts with no shark after it (Play.DriftingWorld), the player on the first foundation. The shark is
    /// put away: an anchor takes any trigger it sinks into for the bottom (Anchor.OnTriggerEnter), the shark's among them.
    /// </summary>
    static Network_Player DriftingRaft()
    {
        Network_Player player = StandOnRaft(DriftingWorld());
        // If the world holds no active Shark, FindObjectOfType returns null and this line throws
        // before the test starts.
        Object.FindObjectOfType<Shark>().gameObject.SetActive(false);
        return player;
    }

    [Fact]
    public void WaterExtractorFilledWithCupAndThatchGivesWaterWhenHeld()
    {
        Network_Player player = OnRaft();
        WaterExtractor extractor = Place<WaterExtractor>(player, "Placeable_WaterExtractor", 1);
        player.Inventory.AddItem("Thatch", 3);
        player.Inventory.AddItem("PlasticCup_Empty", 1);
        // The view must rest on the extractor before any press, because each E acts on whatever is
        // looked at.
        Do("look " + PathOf(extractor.transform));
        Hold(player, "PlasticCup_Empty");
        Do("press E");
        Hold(player, "Thatch");
        // Three presses with one thatch in hand take one thatch each, so the count falls 3 → 0.
        // The frame after each press lets the next press count as a new key-down.
        for (int i = 0; i < 3; i++) { Do("press E"); Do("frames 1"); }
        Assert.Equal(0, player.Inventory.GetItemCount("Thatch"));
        Assert.Equal(0, player.Inventory.GetItemCount("PlasticCup_Empty"));
        // Holding E for 5.5 seconds has to be long enough for the hold-to-extract to finish, or no
        // water cup appears.
        Do("key down E");
        Do("wait 5.5");
        Do("key up E");
        Assert.Equal(1, player.Inventory.GetItemCount("PlasticCup_Water"));
    }

    [Fact]
    public void ItemNetCatchesFloatingDebrisAndInteractEmptiesIt()
    {
        Network_Player player = OnRaft();
        ItemCollector net = Place<ItemNet>(player, "Placeable_ItemNet", 1).itemCollector;
        // The chosen debris must float under FloatingObjectParent and yield exactly one entry, so
        // the expected gain is that single amount. The ?. covers root objects, whose parent is
        // null. First throws if no such debris exists.
        PickupItem debris = Object.FindObjectsOfType<PickupItem>().First(p => p.transform.parent?.name == "FloatingObjectParent" && p.yield.Count == 1);
        string item = debris.yield[0].item.UniqueName;
        int had = player.Inventory.GetItemCount(item);
        // Setting the debris half a metre above the net lets the next frames carry it into the
        // collector.
        debris.transform.position = net.transform.position + Vector3.up * 0.5f;
        Do("frames 3");
        // Assert.Single both requires exactly one collected entry and returns it, and the net
        // records it by network id.
        Assert.Equal(debris.networkID, Assert.Single(net.collectedItems));
        Hold(player, null);
        Do("look " + PathOf(net.transform));
        // The key tag is stripped from the shown prompt so that only its wording is matched.
        Assert.Contains("Collect 1 items", Do("show").Replace("[E] ", ""));
        Do("press E");
        Assert.Empty(net.collectedItems);
        // Emptying the net adds exactly the debris's one yield amount to what the player already
        // had.
        Assert.Equal(had + debris.yield[0].amount, player.Inventory.GetItemCount(item));
    }

    [Fact]
    public void ItemNetLeavesItemsThatNeedHandsAndAnEmptyNetOffersNothing()
    {
        Network_Player player = OnRaft();
        ItemCollector net = Place<ItemNet>(player, "Placeable_ItemNet", 1).itemCollector;
        ObjectSpawner spawner = Object.FindObjectOfType<ObjectSpawnerManager>().itemSpawner;
        // The barrel spawns right at the net; uniqueIndex is a uint and the spawn call takes an
        // int.
        spawner.SpawnItemNetwork(net.transform.position, (int)spawner.spawnableObjects.First(o => o.prefab.name == "Floating_Barrel").uniqueIndex);
        Do("frames 3");
        Assert.Empty(net.collectedItems);
        // The barrel is still within a metre of the net and needs hands, so the net left it rather
        // than missing it because it drifted off.
        Assert.Contains(spawner.spawnedObjects, p => p.PickupItem.requiresHands && Vector3.Distance(p.transform.position, net.transform.position) < 1f);
        Hold(player, null);
        Do("look " + PathOf(net.transform));
        // An empty net shows no "Collect" prompt at all, not one with a zero count.
        Assert.DoesNotContain("Collect", Do("show"));
    }

    [Fact]
    public void ColorMachineCooksASeedIntoItsColourWhileTheRaftMovesAndStopsWhenAnchored()
    {
        // A drifting raft is needed because the colour machine's wheel and barrel only turn while
        // the raft moves.
        Network_Player player = DriftingRaft();
        ColorMachine machine = Place<ColorMachine>(player, "Placeable_ColorMachine", 1);
        CookingSlot slot = machine.GetComponent<CookingStand>().cookingSlots[0];
        Animator animator = machine.GetComponent<Animator>();
        Raft raft = ComponentManager<Raft>.Value;
        // WaitFor polls the condition for up to 10 seconds and returns whether it held, so the
        // drift must start before the seed goes in.
        Assert.True(WaitFor(() => raft.Moving, 10));
        // Two seeds are held: one goes in now and the other after the first batch is collected.
        Hold(player, "Seed_Flower_Red", 2);
        Do("look " + PathOf(machine.transform));
        Do("press E");
        Do("wait 1");
        Assert.Equal(1, player.Inventory.GetItemCount("Seed_Flower_Red"));
        // The animator floats show the machine running with its lid shut (Open false) while the
        // raft drifts.
        Assert.True(animator.GetFloat("WheelSpeed") > 0.1f);
        Assert.True(animator.GetFloat("BarrelSpeed") > 1f);
        Assert.False(animator.GetBool("Open"));
        Assert.True(WaitFor(() => slot.IsComplete, 15));
        Do("look " + PathOf(slot.transform));
        Do("press E");
        // One red seed gives five Color_Red.
        Assert.Equal(5, player.Inventory.GetItemCount("Color_Red"));

        // The second seed goes in while the raft drifts; anchored, the raft stops and so does the barrel.
        Do("look " + PathOf(machine.transform));
        Do("press E");
        Assert.Equal(0, player.Inventory.GetItemCount("Seed_Flower_Red"));
        // The anchor sits on foundation 2 and is dropped while the second seed is already cooking.
        Anchor_Stationary anchor = Place<Anchor_Stationary>(player, "Placeable_Anchor_Stationary", 2);
        Hold(player, null);
        Do("look " + PathOf(anchor.transform));
        Do("press E");
        Assert.True(WaitFor(() => !raft.Moving, 60));
        // Two frames let the animator parameters catch up with the raft stopping.
        Do("frames 2");
        Assert.Equal(0f, animator.GetFloat("BarrelSpeed"));
        Assert.True(animator.GetBool("Open"));
        // Reading CookTimer, waiting 5 seconds and finding it unchanged and incomplete shows
        // cooking is paused while anchored, not reset or finished.
        float timer = slot.CookTimer;
        Do("wait 5");
        Assert.False(slot.IsComplete);
        Assert.Equal(timer, slot.CookTimer);
    }

    [Fact]
    public void StationaryAnchorDropsToTheBottomHoldsTheRaftAndIsWeighed()
    {
        Network_Player player = DriftingRaft();
        Anchor_Stationary anchor = Place<Anchor_Stationary>(player, "Placeable_Anchor_Stationary", 1);
        Raft raft = ComponentManager<Raft>.Value;
        Hold(player, null);
        Do("wait 1");
        // Before use, the anchor sits at its rope connection point within 0.1 m, meaning it is
        // stowed.
        Assert.True(Vector3.Distance(anchor.RopeConnectionPoint.position, anchor.GetAnchorTransform().position) < 0.1f);
        Do("look " + PathOf(anchor.transform));
        Do("press E");
        // Both flags are set on the same press, before the anchor has reached the bottom.
        Assert.True(anchor.DroppingAnchor);
        Assert.True(raft.IsAnchored);
        Assert.True(WaitFor(() => anchor.AtBottom, 60));
        Assert.True(WaitFor(() => !raft.Moving, 10));
        Do("look " + PathOf(anchor.transform));
        // A second E on the same anchor raises it and frees the raft at once.
        Do("press E");
        Assert.False(raft.IsAnchored);
        Assert.True(WaitFor(() => anchor.CanUse, 60));
        Assert.False(anchor.AtBottom);
        // Once CanUse is back, the anchor has returned to the rope point within the same 0.1 m.
        Assert.True(Vector3.Distance(anchor.RopeConnectionPoint.position, anchor.GetAnchorTransform().position) < 0.1f);
    }

    [Fact]
    public void ThrowableAnchorIsTakenFromItsStandThrownToTheBottomAndTheStandRemovedByHolding()
    {
        Network_Player player = DriftingRaft();
        Anchor_Throwable_Stand stand = Place<Anchor_Throwable_Stand>(player, "Placeable_Anchor_Throwable", 1);
        Raft raft = ComponentManager<Raft>.Value;
        Hold(player, null);
        Do("look " + PathOf(stand.transform));
        Do("press E");
        Assert.True(stand.IsBusy());
        // Taking the anchor from its stand puts Anchor_Throwable in hand. The ?. makes an empty
        // hand fail the equality instead of throwing.
        Assert.Equal("Anchor_Throwable", player.PlayerItemManager.useItemController.GetCurrentItemInHand()?.UniqueName);
        Do("mouse 0 40");
        Do("mouse -90 0");
        // Mouse0 is held for a second and then released to throw; the frame after it lets
        // HasThrownAnchor update.
        Do("key down Mouse0");
        Do("wait 1");
        Do("key up Mouse0");
        Do("frames 1");
        Assert.True(stand.HasThrownAnchor);
        Assert.True(WaitFor(() => stand.FullyAnchored, 20));
        // The thrown anchor must end at or below GameManager.OceanBottom.
        Assert.True(stand.GetThrownAnchor().position.y <= GameManager.OceanBottom);
        Assert.True(raft.IsAnchored);
        Do("wait 1");
        Do("look " + PathOf(stand.transform));
        // Holding E for 1.5 seconds removes the stand. Unity's overloaded == makes the destroyed
        // component compare equal to null, which is why stand == null is used below.
        Do("key down E");
        Do("wait 1.5");
        Do("key up E");
        Assert.True(stand == null);
        Assert.False(raft.IsAnchored);
    }

    [Fact]
    public void ThrowableAnchorGoesBackOnRightClickAndAThrownOnesStandCantBeTakenFrom()
    {
        Network_Player player = OnRaft();
        Anchor_Throwable_Stand stand = Place<Anchor_Throwable_Stand>(player, "Placeable_Anchor_Throwable", 1);
        Hold(player, null);
        Do("look " + PathOf(stand.transform));
        Do("press E");
        Assert.True(stand.IsBusy());
        // A right click puts the taken anchor back: the stand is free again, its pickup model
        // shows and the hand is empty.
        Do("press Mouse1");
        Assert.False(stand.IsBusy());
        Assert.True(stand.PickupModel.activeSelf);
        Assert.Null(player.PlayerItemManager.useItemController.GetCurrentItemInHand());
        Assert.False(PlayerItemManager.IsBusy);

        // A frame passes before the anchor is taken again, so this press is a fresh key-down.
        Do("frames 1");
        Do("press E");
        Do("mouse 0 40");
        Do("mouse -90 0");
        Do("key down Mouse0");
        Do("wait 1");
        Do("key up Mouse0");
        Do("wait 1");
        Assert.True(stand.HasThrownAnchor);
        Do("look " + PathOf(stand.transform));
        Do("press E");
        // After a throw, E at the stand hands nothing over. GetComponentInChildren(true) also
        // searches inactive children, so the player's Anchor_Throwable is found and has no
        // anchor_stand.
        Assert.Null(player.GetComponentInChildren<Anchor_Throwable>(true).anchor_stand);
        Assert.Null(player.PlayerItemManager.useItemController.GetCurrentItemInHand());
    }

    /// <summary>Faces the object and holds W until the condition holds.</summary>
    static void Walk(Transform toward, System.Func<bool> arrived)
    {
        // WaitFor polls arrived every 0.1 s for up to 5 s while W is held, and W is released once
        // it holds.
        Do("look " + PathOf(toward));
        Do("key down W");
        Assert.True(WaitFor(arrived, 5, 0.1f));
        Do("key up W");
    }

    [Fact]
    public void ReceiverWithBatteryAndAntennasFindsTheNextLandmarkAFloorUp()
    {
        // A floor a full floor up on a pillar over each foundation, built from the raft's middle.
        Network_Player player = NewWorld("CreativeButton");
        player.Inventory.AddItem("Plank", 28);
        player.Inventory.AddItem("Plastic", 4);
        Hold(player, "Hammer", 1);
        BuildMenu("Block_Pillar");
        // One pillar goes on the top of each of foundations 0 to 3, in order, so floors[i] ends up
        // over Foundation(i).
        Block[] pillars = Enumerable.Range(0, 4).Select(i => PlaceOn(Foundation(i).transform.Find("Quad_Top"))).ToArray();
        BuildMenu("Block_Floor");
        Transform[] floors = pillars.Select(p => PlaceOn(p.transform.Find("Quad_Floor")).transform).ToArray();

        // Two foundations off the raft's north side: the player walks onto the far one and builds stairs on the
        // near one, turned (R twice) to rise south onto the floor beside it, then walks up them with W.
        BuildMenu("Block_Foundation");
        // The stairs foundation is built against Foundation(2)'s side, and the approach foundation
        // against the stairs foundation's side, farther out.
        Block stairsFoundation = PlaceOn(Foundation(2).transform.Find("Quad_Side"));
        Transform approach = PlaceOn(stairsFoundation.transform.Find("Quad_Side")).transform;
        // The player counts as arrived within 0.4 m of a point 0.9 m above the approach
        // foundation, which is standing height on it.
        Walk(approach.Find("Quad_Top"), () => Vector3.Distance(player.transform.position, approach.position + Vector3.up * 0.9f) < 0.4f);
        BuildMenu("Block_Stairs");
        Do("look " + PathOf(stairsFoundation.transform.Find("Quad_Top")));
        Do("frames 1");
        // Each R press comes after a frame so it counts as its own key-down; two turns make the
        // stairs face south.
        Do("press R");
        Do("frames 1");
        Do("press R");
        Do("press Mouse0");
        // The newest placed block's forward must be nearly Vector3.back (dot over 0.99), so the
        // stairs rise toward the floor beside them.
        Assert.True(Vector3.Dot(BlockCreator.GetPlacedBlocks().Last().transform.forward, Vector3.back) > 0.99f);
        // Walking stops once the player's z is within half a metre past floors[2]'s z, i.e. onto
        // that floor from the north.
        Walk(floors[2].Find("Quad_Top"), () => player.transform.position.z < floors[2].position.z + 0.5f);
        // The player must stand 0.9 m above floors[2], checked to one decimal place.
        Assert.Equal(floors[2].position.y + 0.9f, player.transform.position.y, 1);

        // The receiver goes on floor 1 and one antenna on each of floors 2, 3 and 0, so every
        // floor has a part.
        Reciever reciever = Place<Reciever>(player, "Placeable_Reciever", floors[1]);
        Reciever_Antenna[] antennas = { Place<Reciever_Antenna>(player, "Placeable_Reciever_Antenna", floors[2]), Place<Reciever_Antenna>(player, "Placeable_Reciever_Antenna", floors[3]), Place<Reciever_Antenna>(player, "Placeable_Reciever_Antenna", floors[0]) };
        Do("frames 2");
        Assert.All(antennas, a => Assert.True(a.HasValidConnection));
        Assert.True(reciever.hasSignal);

        player.Inventory.AddItem("Battery", 1);
        Hold(player, "Battery");
        Do("look " + PathOf(reciever.battery.transform));
        Do("press E");
        Assert.Equal(0, player.Inventory.GetItemCount("Battery"));
        Assert.True(reciever.battery.CanGiveElectricity);
        Do("look " + PathOf(reciever.transform));
        Do("press E");
        Assert.True(reciever.battery.On);
        Do("frames 2");
        RecieverInfo info = ComponentManager<Network_Host>.Value.worldManager.recieverInfo;
        Assert.True(info.HasSpawnPosition);
        Material radar = reciever.transform.Find("radarImage").GetComponent<UnityEngine.UI.Image>().material;
        // Rotating by the inverse of the receiver's rotation gives the target's offset in the
        // receiver's own frame.
        Vector3 toTarget = Quaternion.Inverse(reciever.transform.rotation) * (info.spawnPosition - reciever.transform.position);
        // The radar dot's U must equal minus the local x over the horizontal length. A target
        // straight to the receiver's right (x=1, z=0) gives -1; one straight ahead gives 0.
        Assert.Equal(-toTarget.x / new Vector2(toTarget.x, toTarget.z).magnitude, radar.GetFloat("_Dot_U"), 2);
        // A floor up, the screen shows the radar and the distance to it, not "wrong altitude".
        Assert.True(reciever.transform.Find("radarSection").gameObject.activeSelf);
        Assert.False(reciever.transform.Find("altitudeSection").gameObject.activeSelf);
        // The distance text is the horizontal length rounded to whole units with "F0", so 123.6
        // shows as "124".
        Assert.Equal(new Vector2(toTarget.x, toTarget.z).magnitude.ToString("F0"), reciever.transform.Find("distanceText").GetComponent<UnityEngine.UI.Text>().text);

        // The view still rests on the receiver, so this E switches it off.
        Do("press E");
        Assert.False(reciever.battery.On);
        Do("look " + PathOf(reciever.battery.transform));
        Do("press E");
        // Pressing E at the battery while it is off takes it out and returns it to the inventory.
        Assert.True(reciever.battery.BatterySlotIsEmpty);
        Assert.Equal(1, player.Inventory.GetItemCount("Battery"));
    }

    [Fact]
    public void WaterExtractorTakesOnlyItsCostsUpToTheirAmountsAndExtractsOnlyWhenFull()
    {
        Network_Player player = OnRaft();
        WaterExtractor extractor = Place<WaterExtractor>(player, "Placeable_WaterExtractor", 1);
        // A plank is not one of the extractor's costs, so pressing with it changes nothing.
        player.Inventory.AddItem("Plank", 1);
        player.Inventory.AddItem("Thatch", 4);
        Do("look " + PathOf(extractor.transform));
        Hold(player, "Plank");
        Do("press E");
        Do("frames 1");
        Assert.Equal(1, player.Inventory.GetItemCount("Plank"));
        Hold(player, "Thatch");
        // Four thatch presses take only three, the amount the extractor needs, and one thatch is
        // left.
        for (int i = 0; i < 4; i++) { Do("press E"); Do("frames 1"); }
        Assert.Equal(1, player.Inventory.GetItemCount("Thatch"));
        // With no cup given, holding E yields no water and takes no more thatch.
        Do("key down E");
        Do("wait 5.5");
        Do("key up E");
        Assert.Equal(0, player.Inventory.GetItemCount("PlasticCup_Water"));
        Assert.Equal(1, player.Inventory.GetItemCount("Thatch"));
    }

    [Fact]
    public void ReceiverWithoutAllAntennasHasNoSignalAndADrainedBatteryTurnsItOff()
    {
        Network_Player player = OnRaft();
        Reciever reciever = Place<Reciever>(player, "Placeable_Reciever", 1);
        // A single antenna on foundation 2 is not the full set, so the receiver gets no signal.
        Place<Reciever_Antenna>(player, "Placeable_Reciever_Antenna", 2);
        Do("frames 2");
        Assert.False(reciever.hasSignal);
        // The battery is built directly as an ItemInstance with explicit numbers, not added by
        // name. The test relies on it draining during the 10.5-second wait below.
        player.Inventory.AddItem(new ItemInstance(ItemManager.GetItemByName("Battery"), 1, 1));
        Hold(player, "Battery");
        Do("look " + PathOf(reciever.battery.transform));
        Do("press E");
        Do("look " + PathOf(reciever.transform));
        Do("press E");
        Assert.True(reciever.battery.On);
        // Without signal the altitude section shows and the world manager has no spawn position.
        Assert.True(reciever.transform.Find("altitudeSection").gameObject.activeSelf);
        Assert.False(ComponentManager<Network_Host>.Value.worldManager.recieverInfo.HasSpawnPosition);
        Do("wait 10.5");
        Assert.False(reciever.battery.On);
        Assert.False(reciever.battery.CanGiveElectricity);
        // Once drained, E cannot switch the receiver back on, and the shown prompt says the
        // battery is empty.
        Do("press E");
        Assert.False(reciever.battery.On);
        Assert.Contains("The battery is empty", Do("show"));
    }
}
