/*
 * Runs one AI_State at a time. Start enters startState, and Update forwards each frame to the
 * current state's UpdateState. ChangeState exits the old state, records it as previousState, and
 * then enters the new one. behaviours is an inspector list of shared objects, such as move actions
 * and movement settings, that states look up by type.
 */
using System;
using UnityEngine;
using Sirenix.OdinInspector;

public class AI_StateMachine : MonoBehaviour
{
    [ReadOnly] public AI_State currentState;
    [ReadOnly] public AI_State previousState;

    [SerializeField] private AI_State startState;

    public UnityEngine.Object[] behaviours;

    public virtual void Start()
    {
        ChangeState(startState);
    }

    public virtual void Update()
    {
        if (currentState != null) { currentState.UpdateState(); }
    }

    public void ChangeToPreviousState()
    {
        // previousState is overwritten by ChangeState, so two calls in a row switch back and forth
        // between the same two states.
        ChangeState(previousState);
    }

    public void ChangeState(AI_State newState)
    {
        if (currentState != null) { currentState.ExitState(); }

        previousState = currentState;
        currentState = newState;

        if (currentState != null) { currentState.EnterState(); }
    }

    public T GetBehaviour<T>()
    {
        Type type = typeof(T);

        for (int i = 0; i < behaviours.Length; i++)
        {
            Type behaviourType = behaviours[i].GetType();
            // Only the exact runtime type matches, so a subclass of T is not found. When nothing
            // matches, the method returns default(T), which is null for classes.
            if (behaviourType.Equals(type))
            {
                return (T)Convert.ChangeType(behaviours[i], type);
            }
        }

        return default(T);
    }
}
