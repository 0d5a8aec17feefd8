/*
 * A pooled, networked arrow that flies under physics, reacts to water, and stops on impact. Shoot
 * assigns the shooter, applies the impulse and starts a long fallback removal. In air, Update aims
 * the arrow along its velocity. Below the water float's last height it slows the arrow and starts
 * a one-second timer, after which the arrow sinks. Only the shooter's own machine deals entity
 * damage and sends Message_Arrow_Hit; other machines place the arrow through HandleHit, and both
 * paths end in StopArrow. OnDisable resets the flags and physics settings so the pooled object can
 * be shot again.
 */
using FMODUnity;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class Arrow : MonoBehaviour_Network
{
    public PickupItem_Networked pickupItem;

    [SerializeField] private Rigidbody body;
    /// <summary>
    /// Colliders on these layers go through the entity-damage path in OnCollisionEnter; any other
    /// collider just stops the arrow.
    /// </summary>
    [SerializeField] private LayerMask attackMask;
    /// <summary>
    /// Seconds from a hit until the arrow returns to the pool. Shoot also uses three times this as
    /// the lifetime of an arrow that never hits.
    /// </summary>
    [SerializeField] private float removeTime = 10f;
    [SerializeField] private BoxCollider pickupCollider;
    [SerializeField] private BoxCollider physicsCollider;
    [SerializeField] private TrailRenderer trailRenderer;
    [SerializeField] private WaterFloatDravelin2 waterFloat;
    [SerializeField] private ParticleSystem underWaterParticles;
    [SerializeField, EventRef] private string eventRef_hitSound;
    [SerializeField, EventRef] private string eventRef_hitMarker;

    public float shootForce = 100f;
    public float waterDrag = 10f;

    [SerializeField] private float damage = 1f;

    /// <summary>
    /// Static, so it is looked up once in Start and shared by every arrow.
    /// </summary>
    private static Network_Host hostNetwork;
    private Network_Player shootingPlayer;
    private Coroutine lateWaterCoroutine = null;

    /// <summary>
    /// Set once the arrow has flown above the water line, so the splash plays only when it enters
    /// the water from above.
    /// </summary>
    private bool hasBeenOverWater = false;
    /// <summary>
    /// Set by LateWaterHit; Update then drives a slow sink instead of the flight logic.
    /// </summary>
    private bool sink = false;

    /// <summary>
    /// Set by StopArrow; it freezes all movement logic in Update.
    /// </summary>
    private bool hitSomething = false;

    private void Start()
    {
        if (hostNetwork == null)
            hostNetwork = ComponentManager<Network_Host>.Value;
    }

    private void Update()
    {
        if (hitSomething)
            return;

        if (sink)
        {
            // Sinking moves 1 unit per second straight down and turns the arrow toward pointing
            // down. At 60 fps the Lerp factor is about 0.3 × 0.0167 ≈ 0.005 per frame, so the turn
            // is gradual.
            transform.position += Vector3.down * Time.deltaTime;
            transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(Vector3.down), Time.deltaTime * 0.3f);
            return;
        }

        // Skips frames where the arrow is at rest or kinematic, so the water logic runs only while
        // physics is moving it.
        if (body.velocity != Vector3.zero && !body.isKinematic)
        {
            // The arrow counts as under water once its height drops to the float component's
            // previous y.
            if (transform.position.y <= waterFloat.PrevYPos)
            {
                body.drag = waterDrag;
                body.useGravity = false;
                transform.position += Vector3.down * Time.deltaTime * 0.5f;
                transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(Vector3.down), Time.deltaTime * 0.3f);

                // The null check keeps a single one-second timer. Rising above the line stops it,
                // so the arrow must stay under for one continuous second before it sinks.
                if (lateWaterCoroutine == null)
                {
                    lateWaterCoroutine = StartCoroutine(LateWaterHit());

                    if (hasBeenOverWater)
                        ParticleManager.PlaySystem("WaterSplash_Hook", transform.position, Quaternion.LookRotation(Vector3.up), true);
                }

                if (transform.parent != null)
                    transform.SetParent(null);

                if (trailRenderer != null)
                {
                    trailRenderer.enabled = false;
                }

                if (underWaterParticles != null && !underWaterParticles.isPlaying)
                    underWaterParticles.Play();
            }
            else
            {
                if (lateWaterCoroutine != null)
                {
                    StopCoroutine(lateWaterCoroutine);
                    lateWaterCoroutine = null;
                }

                body.drag = 0;
                body.useGravity = true;
                // Velocity is known to be nonzero here, so LookRotation has a direction to face.
                transform.rotation = Quaternion.LookRotation(body.velocity);
                hasBeenOverWater = true;

                if (trailRenderer != null)
                {
                    trailRenderer.enabled = true;
                }

                if (underWaterParticles != null && underWaterParticles.isPlaying)
                    underWaterParticles.Stop();
            }
        }
    }

    private void OnDisable()
    {
        if (trailRenderer != null)
            trailRenderer.enabled = true;

        if (underWaterParticles != null)
            underWaterParticles.Stop();

        pickupCollider.enabled = false;

        hasBeenOverWater = false;
        hitSomething = false;
        lateWaterCoroutine = null;
        sink = false;
        shootingPlayer = null;

        body.isKinematic = false;
        body.drag = 0;
        body.useGravity = true;

        // Cancels both a pending Remove and LateWaterHit so that neither fires on the object's
        // next use.
        StopAllCoroutines();
        PickupObjectManager.StopTrackingPickup(pickupItem);
    }

    private void OnCollisionEnter(Collision collision)
    {
        // Ignores contacts once the arrow has stopped, or before Shoot has assigned a shooter.
        if (body.isKinematic || shootingPlayer == null)
        {
            return;
        }

        Vector3 collisionPoint = collision.contacts[0].point;
        Vector3 collisionNormal = collision.contacts[0].normal;

        if (Helper.ObjectIsOnLayer(collision.collider.gameObject, attackMask))
        {
            // Damage is dealt only on the shooter's own machine; other machines learn of the hit
            // from the message.
            if (!shootingPlayer.IsLocalPlayer)
            {
                return;
            }

            Network_Entity entity = collision.collider.gameObject.GetComponentInParent<Network_Entity>();

            // If no parent of the hit collider has a Network_Entity, the arrow neither stops nor
            // sends anything, and physics carries on.
            if (entity != null)
            {
                hostNetwork.DamageEntity(entity, collision.transform, damage, collisionPoint, -transform.forward, EntityType.Player);
                // Stopping before the message is built lets the message capture the arrow's final
                // transform.
                StopArrow(collisionNormal, collision.collider.gameObject.transform, true);

                Message_Arrow_Hit msg = new Message_Arrow_Hit(Messages.Arrow_Hit, shootingPlayer, this, true);
                // Overrides the parent fields set by the constructor, so receivers place the arrow
                // relative to the hit entity.
                msg.parentIndex = (int)entity.ObjectIndex;
                msg.position = new SerializableVector3(entity.transform.InverseTransformPoint(transform.position));

                // The host sends an RPC to the other peers; a client sends the message with
                // SendP2P instead.
                if (Dravelin_Network.IsHost)
                {
                    shootingPlayer.Network.RPC(msg, Target.Other, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                }
                else
                {
                    shootingPlayer.SendP2P(msg, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                }
            }
        }
        else
        {
            // Any other surface stops the arrow on whichever machine sees the contact, but only
            // the shooter's machine sends the message.
            StopArrow(collisionNormal, collision.collider.transform, false);

            if (shootingPlayer.IsLocalPlayer)
            {
                Message_Arrow_Hit msg = new Message_Arrow_Hit(Messages.Arrow_Hit, shootingPlayer, this, false);


                if (Dravelin_Network.IsHost)
                {
                    shootingPlayer.Network.RPC(msg, Target.Other, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                }
                else
                {
                    shootingPlayer.SendP2P(msg, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                }
            }
        }
    }

    private void StopArrow(Vector3 normal, Transform hit, bool hitEntity)
    {
        // An arrow that is already kinematic, whether stopped or sunk, is left untouched, so a
        // second stop does nothing.
        if (body.isKinematic)
        {
            return;
        }

        if (shootingPlayer.IsLocalPlayer)
        {
            // Only the shooter's side attaches the arrow on entity hits: to the hit transform, or
            // to nothing when that transform is missing or on the projectile-obstruction mask. The
            // hit-marker sound also plays only for the shooter.
            if (hitEntity)
            {
                if (hit == null || Helper.ObjectIsOnLayer(hit.gameObject, LayerMasks.MASK_ProjectileObstruction))
                {
                    transform.SetParent(null);
                }
                else
                {
                    transform.SetParent(hit);
                }
            }

            RuntimeManager.PlayOneShot(eventRef_hitMarker, transform.position);
        }

        hitSomething = true;
        // Swaps colliders so the stopped arrow no longer collides but can be picked up.
        physicsCollider.enabled = false;
        pickupCollider.enabled = true;

        body.isKinematic = true;
        ParticleManager.PlaySystem("Particle_ProjectileHit", transform.position, Quaternion.LookRotation(normal), true);

        if (trailRenderer != null)
            trailRenderer.enabled = false;

        if (underWaterParticles != null)
            underWaterParticles.Stop();

        // Replaces the fallback Remove started by Shoot. With removeTime 10, the arrow returns to
        // the pool 10 s after the hit.
        StopAllCoroutines();
        StartCoroutine(Remove(removeTime));

        RuntimeManager.PlayOneShot(eventRef_hitSound, transform.position);
    }

    private IEnumerator Remove(float timeDelay)
    {
        yield return new WaitForSeconds(timeDelay);
        PoolManager.ReturnObject(gameObject);
    }

    private IEnumerator LateWaterHit()
    {
        // Finishes only after one continuous second under water, because Update stops this
        // coroutine when the arrow rises above the line.
        yield return new WaitForSeconds(1);
        body.isKinematic = true;
        pickupCollider.enabled = true;

        if (underWaterParticles != null)
            underWaterParticles.Stop();

        sink = true;
    }

    private void EnablePhysicsCollider()
    {
        physicsCollider.enabled = true;
    }

    /// <summary>
    /// parentIndex -1 means a world position, 0 means local to the buoyancy pivot's parent, and anything else
    /// is an entity's object index with the position local to that entity. If that entity is not
    /// found, the arrow stays where it is.
    /// </summary>
    public void HandleHit(Message_Arrow_Hit msg)
    {
        if (msg.parentIndex == -1)
        {
            transform.SetParent(null);
            transform.position = msg.position.Value;
        }
        else if (msg.parentIndex == 0)
        {
            transform.SetParent(SingletonGeneric<GameManager>.Singleton.buoyancyPivot.parent);
            transform.localPosition = msg.position.Value;
        }
        else
        {
            Network_Entity entity = Network_Host_Entities.GetEntityFromIndex((uint)msg.parentIndex);

            if (entity != null)
            {
                transform.SetParent(entity.transform);
                transform.localPosition = msg.position.Value;
            }
        }

        // Passes on the parent just set, so an entity hit stays attached to the entity. If the
        // arrow has already sunk and turned kinematic, StopArrow does nothing.
        StopArrow(msg.rotation.Value, transform.parent, msg.hitEntity);
    }

    public void Shoot(Vector3 force, Network_Player playerNetwork)
    {
        shootingPlayer = playerNetwork;

        // Fallback lifetime of three times the post-hit delay, started on every shot (a pooled
        // arrow starts only once). With removeTime 10, an arrow that never hits returns to the
        // pool after 30 s.
        StartCoroutine(Remove(removeTime * 3));

        body.AddForce(force, ForceMode.Impulse);

        // Remote copies get no physics collider, so they do not collide locally and are stopped by
        // HandleHit instead.
        if (!shootingPlayer.IsLocalPlayer)
        {
            physicsCollider.enabled = false;
        }
        else
        {
            physicsCollider.enabled = true;
        }
    }
}
