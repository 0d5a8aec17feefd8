/*
 * Chase state. On entry it picks the player closest to the machine. Each frame it eases movement
 * speed toward targetMovementSpeed and moves by the chosen ChaseType. Once within distanceToPoint
 * of the target, it hands the target to obj through Helper.SetReflectionValue and switches to
 * nextState; by its inspector title, obj holds a field named target.
 */
using UnityEngine;
using Sirenix.OdinInspector;

public class AI_State_Chase : AI_State
{
    [TitleAttribute("Object which contains a field named 'target'")]
    [SerializeField] private Object obj;

    [TitleAttribute("What state to switch to when reaching destination")]
    [SerializeField] private AI_State nextState;

    private AI_Action_Move action_move;
    private AI_Settings_Movement settings_movement;

    [ReadOnly, TitleAttribute("Debuging")]
    public Network_Player target;

    [SerializeField, TitleAttribute("What movement to use when chasing")] private ChaseType chaseType = ChaseType.MoveLook;
    [SerializeField, TitleAttribute("What distance counts as reached point")] private float distanceToPoint = 2f;
    [SerializeField, TitleAttribute("What speed to aim for when chasing")] private float targetMovementSpeed = 1f;

    protected override void Awake()
    {
        base.Awake();

        action_move = stateMachine.GetBehaviour<AI_Action_Move>();
        settings_movement = stateMachine.GetBehaviour<AI_Settings_Movement>();
    }

    public override void UpdateState()
    {
        base.UpdateState();

        // With no target the state does nothing and stays active until something else changes
        // state.
        if (target == null) { return; }

        // The speed changes by 10 units per second each second, so easing from 2 to 1 takes 0.1 s.
        settings_movement.ChangeMovementSpeedTowards(targetMovementSpeed, 10f);

        // Each listed ChaseType maps to one AI_Action_Move method; any other value skips movement
        // but still runs the distance check.
        switch(chaseType)
        {
            case ChaseType.Move:
                action_move.Move(stateMachine.transform, target.transform.position, settings_movement.movementSpeed);
                break;

            case ChaseType.MoveLook:
                action_move.MoveLook(stateMachine.transform, target.transform.position, settings_movement.movementSpeed, settings_movement.rotationSpeed);
                break;

            case ChaseType.MoveLookObstacle:
                action_move.MoveLookObstruction(stateMachine.transform, target.transform.position, settings_movement.movementSpeed, settings_movement.rotationSpeed, 3f);
                break;
        }
        
        if(stateMachine.transform.position.WithinDistance(target.transform.position, distanceToPoint))
        {
            // The target is handed over before the switch, so nextState's EnterState can already
            // see it on obj.
            Helper.SetReflectionValue(this, obj, "target");
            stateMachine.ChangeState(nextState);
        }
    }

    public override void EnterState()
    {
        base.EnterState();
        Network_Player closestPlayer = stateMachine.transform.position.ClosestPlayerToPoint();
        // When no player is found, the target from an earlier entry is kept, and it is null on the
        // first entry.
        if(closestPlayer != null) { this.target = closestPlayer; }
    }
}
