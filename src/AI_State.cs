/*
 * Base for AI states: on Awake it finds its owning state machine on itself or a parent, and it
 * marks itself active between EnterState and ExitState.
 */
using UnityEngine;

public class AI_State : MonoBehaviour
{
    protected AI_StateMachine stateMachine;
    protected bool active;

    protected virtual void Awake()
    {
        stateMachine = GetComponentInParent<AI_StateMachine>();
    }

    public virtual void UpdateState()
    {

    }

    public virtual void EnterState()
    {
        active = true;
    }

    public virtual void ExitState()
    {
        active = false;
    }
}
