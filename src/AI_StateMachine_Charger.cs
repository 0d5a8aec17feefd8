/*
 * Charger state machine that holds the player being charged and fetches Network_Host after
 * base.Start has already entered the start state.
 */
using UnityEngine;
using Sirenix.OdinInspector;

public class AI_StateMachine_Charger : AI_StateMachine
{
    [ReadOnly] public Network_Player target;
    [HideInInspector] public Network_Host networkHost;

    public override void Start()
    {
        base.Start();

        networkHost = ComponentManager<Network_Host>.Value;
    }
}
