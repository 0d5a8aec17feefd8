using System.Linq;
using UnityEngine;
using Xunit;
using static Play;
using Object = UnityEngine.Object;

public class CreatureJobsTests
{
    [Fact]
    public void ChargerChargesAndPufferExplodesAtASwimmingPlayer()
    {
        Network_Player player = CheatWorld("CreativeButton"); // no drowning or healing beside the puffer
        Cheat("spawn landmark");
        Do("frames 1");
        Landmark island = Object.FindObjectsOfType<Landmark>().Single(l => l.name.StartsWith("Landmark_Island"));
        AI_StateMachine_Puffer puffer = island.GetComponentInChildren<AI_StateMachine_Puffer>();
        AI_StateMachine_Charger charger = island.GetComponentInChildren<AI_StateMachine_Charger>();
        Assert.IsType<AI_State_CirculateSpawn>(charger.currentState);

        // A creature eases its speed to its state's aim (1) within a fraction of a second: the puffer while it circles,
        // the charger while it chases a player 4.5 away (over a second before it is within 2 and charges).
        player.transform.position = charger.transform.position + new Vector3(-4f, 2f, 0f);
        bool charged = false;
        for (int i = 0; i < 20 && !charged; i++) { Do("wait 0.5"); charged = charger.currentState is AI_State_Charger_Charge; }
        Assert.True(charged);
        Assert.Same(player, charger.target);
        Assert.Equal(1f, charger.GetComponent<AI_Settings_Movement>().movementSpeed);
        Assert.Equal(1f, puffer.GetComponent<AI_Settings_Movement>().movementSpeed);

        // Swimming 2 down in the open, the island's side 0.35 behind the player, across from the puffer: it comes from
        // the open sea, so the wall is past the player along its blast and within its reach (3).
        float health = player.Stats.stat_health.Value;
        Vector3 at = island.transform.InverseTransformPoint(puffer.transform.position);
        player.transform.position = island.transform.TransformPoint(new Vector3(10.35f, -2f, at.z));
        Do("wait 8");
        Assert.True(puffer == null);
        Assert.True(player.Stats.stat_health.Value < health);
    }
}
