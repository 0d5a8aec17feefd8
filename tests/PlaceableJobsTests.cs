/*
 * Tests placeable objects on the raft: storage, cooking stand and purifier, bed, chair, door, sail
 * and wet brick. Each test places one object with Place, aims at it with "look" and drives it with
 * Do commands. It then checks component fields, the inventory or CanvasHelper.ActiveMenu. The Drag
 * helper simulates a pointer drag between two inventory slots, which the storage test uses to move
 * a stack into the chest.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Play;
using Object = UnityEngine.Object;

public class PlaceableJobsTests
{
    const string Pivot = "Raft/Buoyancy/BuoyancyPivot/LockedPivot/";

    // Drags the items of one slot onto another with the mouse.
    static void Drag(Slot from, Slot to)
    {
        // The pointer is pressed on the source slot and enters the target, and the release is sent
        // to the source path. Unity delivers pointer-up to the object where the press began.
        Do("down " + PathOf(from.transform));
        Do("enter " + PathOf(to.transform));
        Do("up " + PathOf(from.transform));
    }

    [Fact]
    public void StorageTakesItemsInAndOutAndKeepsThemWhenClosed()
    {
        Network_Player player = OnRaft();
        Storage_Small storage = Place<Storage_Small>(player, "Placeable_Storage_Small", 1);
        player.Inventory.AddItem("Plank", 5);
        // First throws if no non-empty slot holds planks; AddItem above is what fills it.
        Slot planks = player.Inventory.allSlots.First(s => !s.IsEmpty && s.itemInstance.UniqueName == "Plank");
        Do("look " + PathOf(storage.transform));
        Do("press E");
        Assert.True(storage.IsOpen);
        Inventory stored = storage.GetInventoryReference();
        Drag(planks, stored.GetSlot(3));
        Do("press Escape");
        Assert.False(storage.IsOpen);
        // Escape closes the storage and leaves no menu open.
        Assert.Equal(MenuType.None, CanvasHelper.ActiveMenu);
        Assert.Equal(0, player.Inventory.GetItemCount("Plank"));

        Do("press E");
        Assert.Equal(5, stored.GetSlot(3).itemInstance.Amount);
        // Pressing the stored slot with LeftShift down moves its whole stack back into the
        // player's inventory.
        Do("key down LeftShift");
        Do("down " + PathOf(stored.GetSlot(3).transform));
        Do("key up LeftShift");
        // Tab closes an open storage just as Escape does.
        Do("press Tab");
        Assert.False(storage.IsOpen);
        Assert.Equal(5, player.Inventory.GetItemCount("Plank"));
        Assert.Equal(0, stored.GetItemCount("Plank"));
    }

    [Fact]
    public void CookingStandBurnsFuelToCookRawFoodAndPurifierFillsCups()
    {
        Network_Player player = OnRaft();
        CookingStand stand = Place<CookingStand>(player, "Placeable_CookingStand", 1);
        player.Inventory.AddItem("Plank", 2);
        player.Inventory.AddItem("Raw_Mackerel", 1);
        Hold(player, null);
        Do("look " + PathOf(stand.transform));
        // E with an empty hand feeds one plank to the fuel, leaving one of the two.
        Do("press E");
        Assert.Equal(1, stand.fuel.GetFuelCount());
        Assert.Equal(1, player.Inventory.GetItemCount("Plank"));
        Hold(player, "Raw_Mackerel");
        // Pressing with raw fish in hand puts it in the cooking slot and lights the fuel.
        Do("press E");
        Assert.Equal(0, player.Inventory.GetItemCount("Raw_Mackerel"));
        Assert.True(stand.fuel.IsBurning());
        Do("wait 6");
        Assert.True(stand.cookingSlots[0].IsComplete);
        Do("look " + PathOf(stand.cookingSlots[0].transform));
        Do("press E");
        Assert.Equal(1, player.Inventory.GetItemCount("Cooked_Mackerel"));
        Assert.False(stand.cookingSlots[0].IsBusy);

        // The purifier goes on foundation 3 and is held through its CookingStand base, whose
        // cookingSlots are used below.
        CookingStand purifier = Place<CookingStand_Purifier>(player, "Placeable_Purifier", 3);
        player.Inventory.AddItem("PlasticCup_SaltWater", 2);
        Hold(player, null);
        Do("look " + PathOf(purifier.transform));
        // This empty-handed E fuels the purifier with the plank left over from the stand.
        Do("press E");
        Hold(player, "PlasticCup_SaltWater");
        Do("press E");
        Assert.Equal(1, player.Inventory.GetItemCount("PlasticCup_Empty"));
        Do("wait 6");
        // Collection happens with the second salt-water cup in hand; afterwards no salt-water cups
        // remain and one cup of fresh water does.
        Hold(player, "PlasticCup_SaltWater");
        Do("look " + PathOf(purifier.cookingSlots[0].transform));
        Do("press E");
        Assert.Equal(0, player.Inventory.GetItemCount("PlasticCup_SaltWater"));
        Assert.Equal(1, player.Inventory.GetItemCount("PlasticCup_Water"));
        Assert.False(purifier.cookingSlots[0].IsBusy);
    }

    [Fact]
    public void SleepingInABedAtNightSkipsTheNight()
    {
        Network_Player player = OnRaft();
        Bed bed = Place<Bed>(player, "Placeable_Bed", 1);
        AzureSkyController sky = ComponentManager<AzureSkyController>.Value;
        Do("look " + PathOf(bed.transform));
        Do("press E");
        // A first press during the day does not put the player to sleep.
        Assert.False(player.BedComponent.Sleeping);
        // The sky clock is moved to 22, and a frame passes so the bed sees night before E is
        // pressed again.
        sky.AzureSetTime(22f, sky.Azure_DayCycle);
        int day = WorldManager.DayCounter;
        float hunger = player.Stats.stat_hunger.Value;
        Do("frames 1");
        Do("press E");
        Assert.True(player.BedComponent.Sleeping);
        Do("wait 3");
        Assert.False(player.BedComponent.Sleeping);
        // After sleeping, the clock stands between 6 and 6.1, the day counter has gone up by one
        // and hunger has dropped.
        Assert.InRange(sky.Azure_Timeline, 6f, 6.1f);
        Assert.Equal(day + 1, WorldManager.DayCounter);
        Assert.True(player.Stats.stat_hunger.Value < hunger);
    }

    [Fact]
    public void ChairSeatsThePlayerUntilInteractAgain()
    {
        Network_Player player = OnRaft();
        Chair chair = Place<Chair>(player, "Placeable_Chair", 1);
        Do("look " + PathOf(chair.transform));
        Do("press E");
        Assert.True(chair.Occupied);
        Assert.False(player.Controller.enabled);
        // Sitting snaps the player to the chair's SitPoint within a centimetre and switches off
        // the movement controller.
        Assert.True(Vector3.Distance(chair.transform.Find("SitPoint").position, player.transform.position) < 0.01f);
        Do("wait 0.5");
        Do("press E");
        Assert.False(chair.Occupied);
        Assert.True(player.Controller.enabled);
        Assert.False(PlayerItemManager.IsBusy);
    }

    [Fact]
    public void DoorOpensAndClosesOnInteract()
    {
        Network_Player player = OnRaft();
        Door door = Place<Door>(player, "Placeable_Door", 1);
        Do("look " + PathOf(door.transform));
        Do("press E");
        Assert.True(door.open);
        Assert.True(door.GetComponent<Animator>().GetBool("Open"));
        // Half a second passes before the second press, so the door's toggle is not pressed twice
        // at once.
        Do("wait 0.5");
        Do("press E");
        Assert.False(door.open);
    }

    [Fact]
    public void SailOpensRotatesAndCloses()
    {
        Network_Player player = OnRaft();
        Sail sail = Place<Sail>(player, "Placeable_Sail", 1);
        Do("look " + PathOf(sail.transform));
        Do("press E");
        Assert.True(sail.open);
        Vector3 facing = sail.GetNormalizedDirection();
        // Moving the mouse while R is held turns the sail, so its normalized direction must
        // change.
        Do("key down R");
        Do("mouse 30 0");
        Do("mouse 30 0");
        Do("key up R");
        Assert.NotEqual(facing, sail.GetNormalizedDirection());
        // The open sail turned sideways pushes the raft sideways its way; closed, that drift fades.
        Raft raft = ComponentManager<Raft>.Value;
        // side is the sign of the sail's x direction. Multiplying the raft's x velocity by it
        // measures drift along the sail's side, whichever way that is.
        float side = Mathf.Sign(sail.GetNormalizedDirection().x);
        Do("wait 2");
        float sideways = raft.Velocity.x * side;
        Assert.True(sideways > 0.5f, "sideways drift " + sideways);
        Do("press E");
        Assert.False(sail.open);
        Do("wait 3");
        // Three seconds after closing, that sideways drift must be under half of what it was.
        Assert.True(raft.Velocity.x * side < sideways / 2f);
    }

    [Fact]
    public void WetBrickDriesThenIsPickedUpAsABrick()
    {
        Network_Player player = OnRaft();
        Brick_Wet brick = Place<Brick_Wet>(player, "Placeable_Brick_Wet", 1);
        Do("look " + PathOf(brick.transform));
        Do("press E");
        // brick != null uses Unity's overloaded comparison, so a brick destroyed by the first
        // press would fail here.
        Assert.True(brick != null && !brick.Complete);
        // The wait is the brick's own dryTimeSeconds plus one second of margin.
        Do("wait " + (brick.dryTimeSeconds + 1f));
        Assert.True(brick.Complete);
        Do("look " + PathOf(brick.transform));
        Do("press E");
        // Unity's Destroy takes effect at the end of the frame, so one frame passes before the
        // brick compares equal to null.
        Do("frames 1");
        Assert.True(brick == null);
        Assert.Equal(1, player.Inventory.GetItemCount("Brick_Dry"));
    }
}
