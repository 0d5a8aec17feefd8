/*
 * Checks that a fresh world from NewWorld gives a local player holding one plastic hook, placed
 * raft blocks, and a user save file on disk.
 */
using Object = UnityEngine.Object;
using System.IO;
using Xunit;
using static Play;

public class SessionTests
{
    [Fact]
    public void NewWorldStartsWithTheRaftAndStartingItemsAndSavesTheUser()
    {
        Network_Player player = NewWorld();
        Assert.True(player.IsLocalPlayer);
        Assert.Equal(1, player.Inventory.GetItemCount("Hook_Plastic"));
        Assert.NotEmpty(Object.FindObjectsOfType<Block>());
        Assert.True(File.Exists(SaveAndLoad.RGDUserPath));
    }
}
