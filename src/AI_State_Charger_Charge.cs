/*
 * Charge attack state. On entry, LoadCharge spends chargeLoadTime turning to track the target. It
 * then locks a point and sets charge, and UpdateState rushes toward that point while the flag
 * holds. Once the point is reached, EndCharge damages the target if it is close and hands over to
 * nextState after one second. The state expects an AI_StateMachine_Charger whose target is already
 * set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AI_State_Charger_Charge : AI_State
{
    [SerializeField] private AI_State nextState;

    [SerializeField] private float chargeLoadTime = 4f;
    [SerializeField] private float chargeRotateSpeed = 5f;
    [SerializeField] private float chargeSpeed = 5f;
    [SerializeField] private float chargeDamage = 1f;
    [SerializeField] private float maxChargeDistance = 3f;

    private bool charge;
    private AI_StateMachine_Charger charger;

    private AI_Action_Move action_move;
    private AI_Settings_Movement settings_movement;

    private Vector3 chargePosition;

    protected override void Awake()
    {
        base.Awake();

        // The as-cast gives null when the machine is not a charger.
        charger = stateMachine as AI_StateMachine_Charger;
        action_move = stateMachine.GetBehaviour<AI_Action_Move>();
        settings_movement = stateMachine.GetBehaviour<AI_Settings_Movement>();
    }

    public override void EnterState()
    {
        base.EnterState();
        StartCoroutine(LoadCharge());
    }

    public override void UpdateState()
    {
        base.UpdateState();

        if(charge)
        {
            // Rotation uses five times the shared rotation speed and a fixed probe length of 3, so
            // the charge turns hard around obstacles.
            action_move.MoveLookObstruction(stateMachine.transform, chargePosition, chargeSpeed, settings_movement.rotationSpeed * 5f, 3f);
            
            if(stateMachine.transform.position.WithinDistance(chargePosition, 0.5f)) 
            {
                // Clearing charge first stops later frames from moving or starting EndCharge a
                // second time.
                charge = false;
                StartCoroutine(EndCharge());
            }
        }
    }

    private IEnumerator EndCharge()
    {
        float distanceToTarget = Vector3.Distance(stateMachine.transform.position, charger.target.transform.position);

        // Damage lands only if the target is within 2 units when the charge ends; the direction
        // passed runs from the target toward the charger.
        if(distanceToTarget < 2f)
        {
            charger.networkHost.DamageEntity(charger.target.Stats, null, chargeDamage, charger.target.transform.position, stateMachine.transform.position - charger.target.transform.position, EntityType.Enemy);
        }
        
        yield return new WaitForSeconds(1);
        stateMachine.ChangeState(nextState);
    }

    private IEnumerator LoadCharge()
    {
        float loadTimer = 0f;

        while (loadTimer < chargeLoadTime)
        {
            loadTimer += Time.deltaTime;

            // Recomputed each wind-up frame, half a unit above the target, so the point follows
            // the target until the loop ends and then stays fixed.
            chargePosition = charger.target.transform.position + Vector3.up * 0.5f;
            action_move.Look(stateMachine.transform, chargePosition, chargeRotateSpeed);
            yield return null;
        }

        float distanceToPoint = Vector3.Distance(stateMachine.transform.position, chargePosition);

        // Caps the rush length: with the charger at the origin and the point at (6,0,0), a
        // maxChargeDistance of 3 moves the point to (3,0,0).
        if (distanceToPoint > maxChargeDistance)
        {
            Vector3 direction = (chargePosition - stateMachine.transform.position).normalized;
            chargePosition = stateMachine.transform.position + direction * maxChargeDistance;
        }

        charge = true;
    }
}
