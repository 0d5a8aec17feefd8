/*
 * Idle wandering state. The AI roams between random points around spawnPoint and hands over to
 * nextState when any remote user comes within playerDistance. EnterState picks the first point.
 * UpdateState moves toward it with obstacle-aware steering and draws a new point when within half
 * a unit. users is filled in Start from the network component's remote users and is read every
 * frame.
 */
using System.Collections.Generic;
using UnityEngine;
using Steamworks;
using Sirenix.OdinInspector;

public class AI_State_CirculateSpawn : AI_State
{
    [SerializeField, TitleAttribute("What state to switch to when noticing a player")] private AI_State nextState;
    [SerializeField, TitleAttribute("Radius of which to notice a player")] private float playerDistance = 1f;
    [SerializeField, TitleAttribute("A point to circulate around")] private Transform spawnPoint;
    [SerializeField, TitleAttribute("Maximum distance from spawnpoint")] private float circulationRadius = 1f;
    [SerializeField, TitleAttribute("What speed to aim for when circulating")] private float targetMovementSpeed = 1f;

    private AI_Action_Move action_move;
    private AI_Settings_Movement settings_Movement;

    /// <summary>
    /// The network component's dictionary, read directly, so players who join or leave show up on
    /// the next check.
    /// </summary>
    private Dictionary<CSteamID, Network_Player> users;
    private Vector3 targetPoint;

    protected override void Awake()
    {
        base.Awake();

        action_move = stateMachine.GetBehaviour<AI_Action_Move>();
        settings_Movement = stateMachine.GetBehaviour<AI_Settings_Movement>();
    }

    private void Start()
    {
        users = ComponentManager<Dravelin_Network>.Value.remoteUsers;
    }

    private void OnDrawGizmos()
    {
        // Drawn only while the state is active, so an inactive state shows no stale target line.
        if(active)
        {
            Gizmos.color = Color.yellow;
            Gizmos.DrawWireSphere(stateMachine.transform.position, 0.15f);
            Gizmos.DrawWireSphere(targetPoint, 0.15f);
            Gizmos.DrawLine(stateMachine.transform.position, targetPoint);
        }
    }

    public override void UpdateState()
    {
        // Eases speed at 5 units per second each second, slower than the chase state's rate.
        settings_Movement.ChangeMovementSpeedTowards(targetMovementSpeed, 5f);

        action_move.MoveLookObstruction(stateMachine.transform, targetPoint, settings_Movement.movementSpeed, settings_Movement.rotationSpeed, 3f);
        if (stateMachine.transform.position.WithinDistance(targetPoint, 0.5f)) { targetPoint = GetValidTargetPoint(); }

        foreach(var user in users.Values)
        {
            if (user == null) { continue; }

            float distance = Vector3.Distance(stateMachine.transform.position, user.transform.position);

            // The check is inclusive. The loop stops after the first hit so the state changes at
            // most once per frame.
            if (distance <= playerDistance)
            {
                stateMachine.ChangeState(nextState);
                break;
            }
        }
    }

    public override void EnterState()
    {
        base.EnterState();
        targetPoint = GetValidTargetPoint();
    }

    private Vector3 GetValidTargetPoint()
    {
        // A random point inside a sphere of radius circulationRadius around the spawn point.
        Vector3 serverTargetPoint = spawnPoint.position + Random.insideUnitSphere * circulationRadius;
        Vector3 monsterPosition = stateMachine.transform.position;

        // Up to 100 tries: a point is kept only if it lies below world height -1 and
        // Helper.HasClearVision reports a clear line from the AI. If no try passes, the last fresh
        // draw is returned untested.
        for (int i = 0; i < 100; i++)
        {
            if (serverTargetPoint.y < -1f)
            {
                if (Helper.HasClearVision(monsterPosition, serverTargetPoint, LayerMasks.MASK_Obstruction, (serverTargetPoint - monsterPosition).magnitude)) { break; }
            }

            serverTargetPoint = spawnPoint.position + Random.insideUnitSphere * circulationRadius;
        }

        return serverTargetPoint;
    }
}
