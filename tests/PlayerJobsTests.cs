using UnityEngine;
using Xunit;
using static Play;

public class PlayerJobsTests
{
    [Fact]
    public void PlayerStandsOnTheRaftWalksLooksJumpsClimbsAndSwims()
    {
        Network_Player p = NewWorld();
        PersonController pc = p.GetComponent<PersonController>();
        Assert.True(pc.HasRaftAsParent);
        Assert.InRange(p.transform.localPosition.y, 0.85f, 0.95f);

        float yaw = p.transform.localEulerAngles.y;
        Do("mouse 30 0");
        Assert.NotEqual(yaw, p.transform.localEulerAngles.y);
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

        GameObject ladder = new GameObject("TestLadder") { tag = "Ladder" };
        ladder.transform.SetParent(p.transform.parent, false);
        ladder.transform.localPosition = p.transform.localPosition + p.transform.forward * 0.5f + Vector3.up * 3f;
        BoxCollider rungs = ladder.AddComponent<BoxCollider>();
        rungs.isTrigger = true;
        rungs.size = new Vector3(1f, 8f, 0.3f);
        GameObject wall = new GameObject("TestWall");
        wall.transform.SetParent(ladder.transform, false);
        wall.AddComponent<BoxCollider>().size = new Vector3(1f, 8f, 0.1f);
        Do("key down W");
        Do("wait 1");
        Assert.True(pc.climbing);
        Assert.True(p.transform.localPosition.y > 2f);
        Do("key up W");
        Object.Destroy(ladder);
        Do("wait 1");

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
        Assert.Equal(UltimateWater.SubmersionState.None, pc.SubmersionState);
        Assert.True(p.Stats.stat_oxygen.Value > oxygen);
    }
}
