using System.Linq;
using UnityEngine;
using Xunit;
using static Play;
using Object = UnityEngine.Object;

public class PlaceableJobsTests
{
    const string Pivot = "Raft/Buoyancy/BuoyancyPivot/LockedPivot/";

    // A new world with the player standing on the first foundation.
    static Network_Player OnRaft()
    {
        Network_Player player = NewWorld();
        player.transform.position = Foundation(0).transform.position + Vector3.up * 1.2f;
        Do("frames 5");
        return player;
    }

    static Block Foundation(int i) => Object.FindObjectsOfType<Block>().Where(b => b.buildableItem != null && b.buildableItem.UniqueName == "Block_Foundation").ElementAt(i);

    // Gives the placeable item, takes it in hand, aims at a foundation's top and clicks, as a player places it.
    static T Place<T>(Network_Player player, string item, int foundation) where T : Component
    {
        player.Inventory.AddItem(item, 1);
        int slot = Enumerable.Range(0, player.Inventory.hotslotCount).First(i => !player.Inventory.GetSlot(i).IsEmpty && player.Inventory.GetSlot(i).itemInstance.UniqueName == item);
        Do("press Alpha" + (slot + 1));
        Do("look " + PathOf(Foundation(foundation).transform));
        Do("press Mouse0");
        Do("frames 2");
        return Object.FindObjectsOfType<T>().Single();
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

    // Drags the items of one slot onto another with the mouse.
    static void Drag(Slot from, Slot to)
    {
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
        Slot planks = player.Inventory.allSlots.First(s => !s.IsEmpty && s.itemInstance.UniqueName == "Plank");
        Do("look " + PathOf(storage.transform));
        Do("press E");
        Assert.True(storage.IsOpen);
        Inventory stored = storage.GetInventoryReference();
        Drag(planks, stored.GetSlot(3));
        Do("press Escape");
        Assert.False(storage.IsOpen);
        Assert.Equal(MenuType.None, CanvasHelper.ActiveMenu);
        Assert.Equal(0, player.Inventory.GetItemCount("Plank"));

        Do("press E");
        Assert.Equal(5, stored.GetSlot(3).itemInstance.Amount);
        Do("key down LeftShift");
        Do("down " + PathOf(stored.GetSlot(3).transform));
        Do("key up LeftShift");
        Do("press Tab");
        Assert.False(storage.IsOpen);
        Assert.Equal(5, player.Inventory.GetItemCount("Plank"));
        Assert.Equal(0, stored.GetItemCount("Plank"));
    }
}
