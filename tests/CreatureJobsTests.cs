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
        Lobby();
        GameScene.Cheats = true;
        Network_Player player;
        try { player = NewWorld(); }
        finally { GameScene.Cheats = false; }
        Cheat("spawn landmark");
        Do("frames 1");
        Landmark island = Object.FindObjectsOfType<Landmark>().Single(l => l.name.StartsWith("Landmark_Island"));
        AI_StateMachine_Puffer puffer = island.GetComponentInChildren<AI_StateMachine_Puffer>();
        AI_StateMachine_Charger charger = island.GetComponentInChildren<AI_StateMachine_Charger>();
        Assert.IsType<AI_State_CirculateSpawn>(charger.currentState);

        float health = player.Stats.stat_health.Value;
        player.transform.position = charger.transform.position + Vector3.up * 2f;
        bool charged = false;
        for (int i = 0; i < 20 && !charged; i++) { Do("wait 0.5"); charged = charger.currentState is AI_State_Charger_Charge; }
        Assert.True(charged);
        Assert.Same(player, charger.target);

        player.transform.position = puffer.transform.position + Vector3.up * 2f;
        Do("wait 8");
        Assert.True(puffer == null);
        Assert.True(player.Stats.stat_health.Value < health);
    }
}
