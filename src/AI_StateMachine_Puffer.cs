using UnityEngine;

public class AI_StateMachine_Puffer : AI_StateMachine
{
    // Reference instead of using get behaviour each time
    public AI_State_CirculateSpawn state_circulateSpawn;
    public AI_State_Puffer_Explode state_explode;

    /// <summary>
    /// Spawned at the puffer's position when it explodes.
    /// </summary>
    public GameObject explodeParticles;
}
