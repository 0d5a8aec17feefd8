/*
 * Puffer self-destruct state. Entering it starts a coroutine that spins the puffer and inflates it
 * until its x scale reaches 2. The coroutine then spawns the explosion particles, damages each
 * player within explosionRadius who has no obstruction in the way, and destroys the AI object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AI_State_Puffer_Explode : AI_State
{
    private AI_StateMachine_Puffer puffer;

    [SerializeField] private float explosionRadius = 3f;
    [SerializeField] private float explosionDamage = 3f;

    protected override void Awake()
    {
        base.Awake();
        puffer = stateMachine as AI_StateMachine_Puffer;
    }

    public override void UpdateState()
    {
        base.UpdateState();
    }

    public override void EnterState()
    {
        base.EnterState();
        StartCoroutine(Explode());
    }

    private IEnumerator Explode()
    {
        // Growth is 0.5% per frame, so a puffer at scale 1 needs about 139 frames to reach 2; spin
        // and growth are tied to frame rate, not time.
        while(stateMachine.transform.localScale.x < 2)
        {
            stateMachine.transform.Rotate(Vector3.up, 5f, Space.World);
            stateMachine.transform.localScale *= 1.005f;
            yield return null;
        }

        Instantiate(puffer.explodeParticles, puffer.transform.position, Quaternion.identity);

        Network_Host networkHost = ComponentManager<Network_Host>.Value;

        List<Network_Player> playersWithinRange = stateMachine.transform.position.PlayersWithinRadius(explosionRadius);

        // The null check guards the case where the radius query returns no list.
        if(playersWithinRange != null)
        {
            foreach(Network_Player player in playersWithinRange)
            {
                Vector3 dirToPlayer = player.transform.position - stateMachine.transform.position;
                // The ray runs from the puffer toward the player and is cut at the player's
                // distance, so only obstructions in between block the damage.
                if (!Physics.Raycast(stateMachine.transform.position, dirToPlayer, dirToPlayer.magnitude, LayerMasks.MASK_Obstruction))
                {
                    // The direction passed points from the player back toward the puffer.
                    networkHost.DamageEntity(player.Stats, null, explosionDamage, player.transform.position, -dirToPlayer, EntityType.Enemy);
                }
            }
        }

        // Destroys the machine's whole object, which removes this state with it.
        Destroy(stateMachine.gameObject);
    }
}
