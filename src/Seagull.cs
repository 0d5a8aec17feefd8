/*
 * Drives a seagull that runs its behaviour only on the host and mirrors the host on every client.
 * On the host, Update sends each frame to one state method: hover at a shared point, dive to a
 * crop plot, scarecrow or nest, peck, brood, fly away, or lie dead. SwitchState does the entry
 * work for each state and schedules timed calls with Invoke, and FindCropplotAndNest picks targets
 * using raycasts and sphere checks. Serialize_Update packs position, facing, parent kind, state
 * and animator flags into Message_Seagull_Update. Clients apply that in Deserialize and ease
 * toward it in Update. The position is sent in local space when parented to the raft-follow or
 * locked pivot, and in world space otherwise.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FMODUnity;
using Sirenix.OdinInspector;
using Steamworks;

[RequireComponent(typeof(Network_Entity))]
public class Seagull : MonoBehaviour_NetworkTick
{
    [Header("Components")]
    public Network_Entity entityComponent;
    public Animator anim;
    [SerializeField] Rigidbody rigidBody;
    /// <summary>
    /// Colliders switched off when the bird enters Dead.
    /// </summary>
    [SerializeField] Collider[] deadColliders;
    public PickupItem pickupItem;
    /// <summary>
    /// Turned on only while a dead body is off land; clients force it off every frame.
    /// </summary>
    public WaterFloatDravelin_Rigidbody waterFloat;

    [Header("Settings")]
    [SerializeField] float turnSpeed = 10f;
    [SerializeField] float flightSpeed = 5f;
    [SerializeField] float diveSpeed = 10f;
    [SerializeField] float stopDiveDistance = 3f;
    [SerializeField] float reachPointDistance = 0.75f;
    [SerializeField] float searchPlayerRadius = 2f;
    [SerializeField] float searchScarecrowRadius = 6f;
    /// <summary>
    /// Seconds of brooding in Ruva before an egg and a feather are laid, compared against
    /// broodTimer.
    /// </summary>
    [SerializeField] float broodTime = 320f;
    /// <summary>
    /// Seconds after death before the host removes the body over the network.
    /// </summary>
    [SerializeField] float removeDeadTime = 300f;
    [SerializeField, SuffixLabel("Sec after land", Overlay = true)] float timeUntilEatCrop = 10f;
    /// <summary>
    /// Sampled once in Start and multiplied by 60 in Update_Hover, so a sample of 3 means 180
    /// seconds spent at altitude before flying away.
    /// </summary>
    [SerializeField, SuffixLabel("Minutes", Overlay = true)] Interval_Float flyAwayTimeInterval;
    /// <summary>
    /// Converted to seconds for InvokeRepeating: a value of 5 gives a first search after 300 s and
    /// another every 300 s.
    /// </summary>
    [SerializeField, SuffixLabel("Minutes", Overlay = true)] float searchCropInterval = 5f;
    [SerializeField] LayerMask itemSearchMask;
    [SerializeField] LayerMask playerSearchMask;
    public float hitForce = 100f;
    public SeagullState currentState;

    /// <summary>
    /// Shared by every moving state: Dive sets it to diveSpeed, Hover eases it toward flightSpeed,
    /// and Peck and Ruva damp it toward a crawl.
    /// </summary>
    float currentSpeed;
    /// <summary>
    /// Set each Hover frame; FindCropplotAndNest does nothing while it is false.
    /// </summary>
    bool reachedAltitude = false;
    float animFlySpeed;
    float animFlySpeedTarget;
    float flyAwayTimer;
    float flyAwayTime;
    /// <summary>
    /// Reset only when entering Ruva.
    /// </summary>
    [HideInInspector] public float broodTimer;
    bool sitting;

    public bool Sitting { get => sitting; set => sitting = value; }

    Vector3 flyAwayPoint;
    /// <summary>
    /// Stays null until LateStart, and Update_Hover does nothing until then.
    /// </summary>
    Transform pointToFollow;

    Transform raftFollowParent;
    Transform lockedPivotTransform;

    /// <summary>
    /// Landing transform picked by FindCropplotAndNest; Dive, Peck and Ruva all steer toward it.
    /// </summary>
    [HideInInspector] public Transform targetPoint;
    [HideInInspector] public Cropplot targetCropplot;
    [HideInInspector] public Scarecrow targetScarecrow;
    [HideInInspector] public BirdsNest currentNest;

    Dravelin_Network network;
    PlantManager localPlantManager;

    [SerializeField, Title("FMOD")] StudioEventEmitter eventEmitter_Damaged;
    [SerializeField] StudioEventEmitter eventEmitter_Wingflap;
    [SerializeField] StudioEventEmitter eventEmitter_Peck;
    [SerializeField] StudioEventEmitter eventEmitter_Scream;
    [SerializeField] Interval_Float screamInterval;

    [SerializeField, Title("Network settings")]
    float netPosLerpSpeed;
    [SerializeField] float netRotLerpSpeed;

    /// <summary>
    /// Last host position, read as local or world space depending on the parent applied in
    /// Deserialize.
    /// </summary>
    Vector3 networkPosition;
    Vector3 networkForwardDirection;

    /// <summary>
    /// Runs the search at once from the inspector, but it is still skipped while reachedAltitude is
    /// false.
    /// </summary>
    [Button("Search crop/nest")]
    void SearchInstant()
    {
        FindCropplotAndNest();
    }

    private void Awake()
    {
        // Entering Hover here schedules the periodic search and the first scream; Start then
        // re-parents the bird to the raft-follow transform.
        SwitchState(SeagullState.Hover);
    }

    void Start()
    {
        network = ComponentManager<Dravelin_Network>.Value;

        raftFollowParent = SingletonGeneric<GameManager>.Singleton.raftFollowParent;
        lockedPivotTransform = SingletonGeneric<GameManager>.Singleton.lockedPivot;

        // One fly-away duration per bird, not re-rolled on later hovers.
        flyAwayTime = flyAwayTimeInterval.GetRandomValue();

        entityComponent.OnDamageTakenEvent += OnDamageTaken;

        //Set idle flappy anim speed
        StartCoroutine(SetFlySpeed());

        // Unsubscribed in OnDestroy so a destroyed bird is not called on later shifts.
        WorldManager.OnWorldOriginShiftEvent += OnWorldShift;

        transform.SetParent(raftFollowParent);

        //Wait until group is registered at global seagull point
        Invoke(nameof(LateStart), 2);
    }

    void LateStart()
    {
        // Each bird gets its own point from the shared parent to hover around.
        pointToFollow = ComponentManager<SeagullParent>.Value.AddSeagullPoint();
    }

    void Update()
    {
        // Lerping by deltaTime eases the flap speed toward the random target that SetFlySpeed
        // changes every 5 seconds.
        animFlySpeed = Mathf.Lerp(animFlySpeed, animFlySpeedTarget, Time.deltaTime);
        anim.SetFloat("FlySpeed", animFlySpeed);

        // Clients run no behaviour: they switch off physics and floating so only host data moves
        // the bird.
        if (!Dravelin_Network.IsHost)
        {
            //Make sure we cant unhollow the seagulls
            if (waterFloat.enabled || waterFloat.setToSurface)
            {
                waterFloat.enabled = false;
                waterFloat.setToSurface = false;
            }

            if(!rigidBody.isKinematic)
            {
                rigidBody.isKinematic = true;
                rigidBody.useGravity = false;
            }

            // Interpolates in the same space the host used when sending: world space when
            // unparented, local space under a parent.
            if (transform.parent == null)
            {
                transform.position = Vector3.Lerp(transform.position, networkPosition, Time.deltaTime * netPosLerpSpeed);
            }
            else
            {
                transform.localPosition = Vector3.Lerp(transform.localPosition, networkPosition, Time.deltaTime * netPosLerpSpeed);

            }



            // Facing is eased toward the host's forward vector.
            RotateTowards(networkForwardDirection, netRotLerpSpeed);
        }
        else
        {
            // Ticks the network behaviour before the state logic for this frame runs.
            UpdateNetworkTick();

            switch (currentState)
            {
                case SeagullState.Hover:
                    Update_Hover();
                    break;

                case SeagullState.Dive:
                    Update_Dive();
                    break;

                case SeagullState.Peck:
                    Update_Pick();
                    break;

                case SeagullState.FlyAway:
                    Update_FlyAway();
                    break;

                case SeagullState.Dead:
                    Update_Dead();
                    break;

                case SeagullState.Ruva:
                    Update_Ruva();
                    break;
            }
        }
    }

    void OnDestroy()
    {
        // Removes this bird from the pickup and entity registries when it is destroyed.
        PickupObjectManager.RemovePickupItem(pickupItem.networkID);

        Network_Host_Entities.RemoveNetworkEntity(entityComponent);

        WorldManager.OnWorldOriginShiftEvent -= OnWorldShift;
    }

    void OnDrawGizmosSelected()
    {
        if (currentState == SeagullState.Hover)
        {
            Gizmos.color = Color.green;
            Gizmos.DrawWireSphere(transform.position, searchPlayerRadius);
        }

        if (currentState == SeagullState.Peck && targetPoint != null)
        {
            Gizmos.color = Color.green;
            Gizmos.DrawWireSphere(targetPoint.position, searchPlayerRadius);
        }
    }

    void OnWorldShift(Vector3 shift)
    {
        // A floating body sits unparented in world space, so it is moved against the shift to keep
        // its place.
        if (currentState == SeagullState.Dead && GetParent() == SeagullParentEnum.None)
        {
            transform.position -= shift;
        }

        // The synced position is shifted when it is in world space (unparented), so a value sent
        // before the shift still lands in the right place; a local one moves with its parent.
        if (transform.parent == null)
            networkPosition -= shift;
    }

    #region Update states
    /// <summary>
    /// Curves toward the hover point at a speed that eases toward flightSpeed with 4×deltaTime. The
    /// bird counts as at altitude when within 2 units vertically, and only time spent at altitude
    /// counts toward flying away.
    /// </summary>
    void Update_Hover()
    {
        if (pointToFollow == null)
        {
            return;
        }

        Debug.DrawLine(transform.position, pointToFollow.position, Color.green);

        //Change speed
        currentSpeed = Mathf.Lerp(currentSpeed, flightSpeed, Time.deltaTime * 4);

        //Move and rotate towards the point
        MoveAndRotateTowardsPoint(pointToFollow.position, currentSpeed, 0.1f);

        //Change the altitude bool
        var altitudeDifference = Mathf.Abs(transform.position.y - pointToFollow.position.y);
        reachedAltitude = altitudeDifference <= 2;
        anim.SetBool("FlyingAltitude", reachedAltitude);

        if (reachedAltitude)
        {
            //Fly away timer
            flyAwayTimer += Time.deltaTime;

            if (flyAwayTimer >= flyAwayTime * 60)
            {
                SwitchState(SeagullState.FlyAway);
            }
        }

    }

    /// <summary>
    /// Flies toward the point fixed on entering FlyAway. Within 1 unit it marks the behaviour dead
    /// and sets state None, which has no entry case in SwitchState.
    /// </summary>
    void Update_FlyAway()
    {
        Debug.DrawLine(transform.position, flyAwayPoint, Color.red);

        if (MoveAndRotateTowardsPoint(flyAwayPoint, flightSpeed, 1f))
        {
            NetworkUpdateManager.SetBehaviourDead(this);
            SwitchState(SeagullState.None);
        }
    }

    /// <summary>
    /// The dive stops within stopDiveDistance. A bird diving to a nest starts brooding; a crop or
    /// scarecrow target leads to pecking.
    /// </summary>
    void Update_Dive()
    {
        Debug.DrawLine(transform.position, targetPoint.position, Color.green);

        //Change speed
        currentSpeed = Mathf.SmoothStep(currentSpeed, diveSpeed, Time.deltaTime);

        if (MoveAndRotateTowardsPoint(targetPoint.position, currentSpeed, stopDiveDistance))
        {
            if (currentNest == null)
            {
                SwitchState(SeagullState.Peck);
            }
            else
            {
                SwitchState(SeagullState.Ruva);
            }
        }
    }

    /// <summary>
    /// Closes in on the landing point slowly, then locks to the pivot and snaps onto the point. If
    /// a player comes near, the bird returns to Hover, and that cancels the pending Peck call.
    /// </summary>
    void Update_Pick()
    {
        if(targetPoint == null)
        {
            SwitchState(SeagullState.Hover);
            return;
        }

        Debug.DrawLine(transform.position, targetPoint.position, Color.green);

        //Change speed
        currentSpeed = Helper.Damp(currentSpeed, 0.5f, 0.15f, Time.deltaTime);

        // Damping toward 0.5 crosses 0.55 near the end of the approach, which marks the bird as
        // sitting.
        if (currentSpeed <= 0.55f)
        {
            Sitting = true;
        }

        //Move and rotate towards the point
        if (MoveTowardsPoint(targetPoint.position, currentSpeed, reachPointDistance) && transform.parent != lockedPivotTransform)
        {
            //Snap To position
            transform.SetParent(lockedPivotTransform);
            transform.position = targetPoint.position;
        }

        // Turns to match the landing point's facing at half the turn speed.
        RotateTowards(targetPoint.forward, turnSpeed / 2f);

        if (PlayerIsWithinVicinity(targetPoint.position, searchPlayerRadius))
        {
            SwitchState(SeagullState.Hover);
        }
    }

    /// <summary>
    /// A short 0.5-unit downward ray decides land or water. On land, the body drops floating, falls
    /// under gravity and locks to the pivot. On water, it floats unparented in world space.
    /// </summary>
    void Update_Dead()
    {
        var isOnLand = Physics.Raycast(transform.position, Vector3.down, 0.5f, LayerMasks.MASK_Block);

        if(isOnLand)
        {
            if (waterFloat.enabled)
            {
                waterFloat.enabled = false;

                rigidBody.isKinematic = false;
                rigidBody.useGravity = true;
            }

            if (transform.parent != lockedPivotTransform)
            {
                transform.SetParent(lockedPivotTransform);
            }
        }
        else
        {
            waterFloat.enabled = true;

            if (transform.parent != null)
            {
                transform.SetParent(null);
            }
        }
    }

    /// <summary>
    /// Approaches the nest while unparented or following the raft, and locks to the pivot on
    /// arrival. After that it only nudges onto the exact point. Being under the locked pivot is
    /// what counts as sitting.
    /// </summary>
    void Update_Ruva()
    {
        if (targetPoint == null)
        {
            SwitchState(SeagullState.Hover);
            return;
        }

        Debug.DrawLine(transform.position, targetPoint.position, Color.green);

        //Change speed
        currentSpeed = Helper.Damp(currentSpeed, 0.3f, 0.15f, Time.deltaTime);

        if (transform.parent == lockedPivotTransform)
        {
            Sitting = true;
        }
        else
        {
            Sitting = false;
        }

        //Move and rotate towards the point
        if (transform.parent == null || transform.parent == raftFollowParent)
        {
            if (MoveTowardsPoint(targetPoint.position, currentSpeed, reachPointDistance))
            {
                //Snap To position
                transform.SetParent(lockedPivotTransform);
            }
        }
        else
        {
            MoveTowardsPoint(targetPoint.position, 0.5f, 0.01f);
        }

        // Crossing up with the bird's right axis gives a level heading at right angles to that
        // axis, so the bird flattens its pitch without changing direction.
        var targetDirection = -Vector3.Cross(Vector3.up, transform.right).normalized;
        RotateTowards(targetDirection, turnSpeed / 2f);

        if (PlayerIsWithinVicinity(targetPoint.position, searchPlayerRadius))
        {
            //Lay feather or egg
            int feather = Random.Range(1, currentNest.feathers.Length + 1);

            // Other peers are told first, then the same lay is applied locally so host and clients
            // match.
            network.RPC(new Message_Birdnest_Lay(Messages.BirdsNest_LayFeather, currentNest, feather), Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
            currentNest.LayFeather(feather);

            // Freeing the nest lets later searches pick it again.
            currentNest.Occuppied = false;
            SwitchState(SeagullState.Hover);
        }
        else
        {
            broodTimer += Time.deltaTime;

            // With no player disturbing it, brooding for broodTime seconds yields one egg and one
            // feather before the bird leaves.
            if (broodTimer >= broodTime)
            {
                int egg = Random.Range(1, currentNest.eggs.Length + 1);

                network.RPC(new Message_Birdnest_Lay(Messages.BirdsNest_LayEgg, currentNest, egg), Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                currentNest.LayEgg(egg);

                int feather = Random.Range(1, currentNest.feathers.Length + 1);

                network.RPC(new Message_Birdnest_Lay(Messages.BirdsNest_LayFeather, currentNest, feather), Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                currentNest.LayFeather(feather);

                currentNest.Occuppied = false;
                SwitchState(SeagullState.Hover);
            }
        }
    }
    #endregion

    /// <summary>
    /// Runs entry actions for the new state, then stores it last, so the cases can still read the
    /// old currentState.
    /// </summary>
    public void SwitchState(SeagullState newState)
    {
        switch (newState)
        {
            case SeagullState.Hover:
                //Release scarecrow
                if (targetScarecrow != null)
                {
                    // Frees the scarecrow this bird claimed so other birds can target it.
                    targetScarecrow.Occupied = false;
                }
                targetScarecrow = null;
                targetCropplot = null;
                currentNest = null;

                Sitting = false;

                anim.SetBool("Peck_Cropplot", false);
                anim.SetBool("Peck_Scarecrow", false);
                anim.SetBool("Nest", false);

                // Clears pending Peck, Scream and search calls before rescheduling, so repeating
                // searches never stack.
                CancelInvoke();

                //Search for crop and bird nests
                InvokeRepeating(nameof(FindCropplotAndNest), searchCropInterval * 60, searchCropInterval * 60);
                Invoke(nameof(Scream), screamInterval.GetRandomValue());

                transform.SetParent(raftFollowParent);

                break;
            case SeagullState.Dive:
                transform.SetParent(raftFollowParent);

                //Dive anim
                if (targetCropplot != null)
                {
                    anim.SetBool("Peck_Cropplot", true);
                }
                else if (targetScarecrow != null)
                {
                    anim.SetBool("Peck_Scarecrow", true);
                }
                else if (currentNest != null)
                {
                    anim.SetBool("Nest", true);
                }

                CancelInvoke();
                currentSpeed = diveSpeed;
                break;
            case SeagullState.Peck:
                //Sit anim
                anim.SetTrigger("Sit");

                CancelInvoke();
                // The delay counts from entering Peck, when the dive ends within stopDiveDistance,
                // not from the moment of landing.
                Invoke(nameof(Peck), timeUntilEatCrop);

                break;
            case SeagullState.FlyAway:
                CancelInvoke();
                // The fly-away target lies 200 units ahead along the level heading.
                var targetDirection = -Vector3.Cross(Vector3.up, transform.right).normalized;
                flyAwayPoint = transform.position + targetDirection * 200f;
                break;
            case SeagullState.Dead:

                //Set the seagull in the pickup system
                anim.SetBool("Dead", true);
                // Marks the body as something a player can pick up.
                pickupItem.canBePickedUp = true;

                Sitting = false;

                CancelInvoke();

                // Also stops the SetFlySpeed coroutine.
                StopAllCoroutines();

                // The body now moves under physics, which OnDamageTaken relies on to push it.
                rigidBody.isKinematic = false;

                foreach (var item in deadColliders)
                {
                    item.enabled = false;
                }

                // The host schedules removal only on the first entry into Dead, so repeated calls
                // do not start more timers.
                if (Dravelin_Network.IsHost && currentState != SeagullState.Dead)
                {
                    StartCoroutine(RemoveFromGame(removeDeadTime));
                }

                break;
            case SeagullState.Ruva:
                anim.SetTrigger("Sit");

                broodTimer = 0;

                CancelInvoke();
                // Stops all coroutines, including SetFlySpeed.
                StopAllCoroutines();

                break;
        }

        currentState = newState;
    }

    /// <summary>
    /// Returns the first direct child tagged BirdLanding, or the root itself when there is none.
    /// </summary>
    public Transform GetBirdlandingPos(Transform root)
    {
        for (int i = 0; i < root.childCount; i++)
        {
            var child = root.GetChild(i);

            if(child.tag == "BirdLanding")
            {
                return child;
            }
        }

        return root;
    }

    /// <summary>
    /// Classifies the current parent for network messages. The locked pivot is fetched lazily
    /// because this may be called before Start. The transform null check covers a destroyed object.
    /// </summary>
    public SeagullParentEnum GetParent()
    {
        if (lockedPivotTransform == null && SingletonGeneric<GameManager>.Singleton != null)
        {
            lockedPivotTransform = SingletonGeneric<GameManager>.Singleton.lockedPivot;
        }

        if(transform == null)
        {
            return SeagullParentEnum.None;
        }

        if (lockedPivotTransform != null && transform.parent == lockedPivotTransform)
        {
            return SeagullParentEnum.LockedPivot;
        }
        else if (transform.parent == raftFollowParent)
        {
            return SeagullParentEnum.RaftFollow;
        }

        return SeagullParentEnum.None;
    }

    /// <summary>
    /// Blood plays on every hit. Only the first lethal hit switches to Dead; a non-lethal hit plays
    /// the damage sound instead.
    /// </summary>
    void OnDamageTaken(float damage, Vector3 hitPoint, Vector3 hitNormal, EntityType damageType)
    {
        ParticleManager.PlaySystem("Blood_Spear", hitPoint, Quaternion.LookRotation(hitNormal), true);

        if (entityComponent.stat_health.IsDead() && currentState != SeagullState.Dead)
        {
            SwitchState(SeagullState.Dead);
            // The impulse comes after SwitchState(Dead), which turns off kinematic, because a
            // kinematic body ignores forces.
            rigidBody.AddForce(-hitNormal * hitForce, ForceMode.Impulse);

            // Pre-increments the static kill count and sends the new value.
            AchievementHandler.SetStat(StatType.stat_player_birdKills, ++AchievementHandler.Stat_player_birdKills);
        }
        else
        {
            eventEmitter_Damaged.Play();
        }

    }

    /// <summary>
    /// Called by Invoke once the bird has sat on its target. It harvests only the first busy slot
    /// of the crop plot, or damages the scarecrow, and always returns to Hover.
    /// </summary>
    void Peck()
    {
        if (targetCropplot != null)
        {
            foreach (var slot in targetCropplot.plantationSlots)
            {
                if (slot.busy)
                {
                    if(localPlantManager == null)
                    {
                        // The local player's plant manager is looked up once and cached.
                        localPlantManager = ComponentManager<Network_Player>.Value.PlantManager;
                    }

                    // The harvest is sent to others and then applied locally, so every peer
                    // removes the same plant.
                    network.RPC(new Message_HarvestPlant(Messages.PlantManager_HarvestPlant, localPlantManager, slot.plant, false), Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                    localPlantManager.Harvest(slot.plant, false);

                    break;
                }
            }
        }
        else if (targetScarecrow != null)
        {
            //Scare
            targetScarecrow.DamageScarecrow();
        }

        //Fly away again
        SwitchState(SeagullState.Hover);
    }

    /// <summary>
    /// Crop plots are scanned first and nests only after, and the first match wins. A target needs
    /// a clear line of sight and no player within searchPlayerRadius. If a visible, unclaimed,
    /// living scarecrow stands within searchScarecrowRadius, the bird goes for the scarecrow
    /// instead.
    /// </summary>
    void FindCropplotAndNest()
    {
        if(!reachedAltitude)
        {
            return;
        }

        var crops = PlantManager.allCropplots;

        //Find crops
        for (int i = 0; i < crops.Count; i++)
        {
            var crop = crops[i];

            // The vision ray ignores triggers for crops, and the first thing it hits must be
            // tagged Cropplot.
            if (crop.peckable && crop.ContainsCrops && CheckVisionToPoint(crop.transform.position, "Cropplot", QueryTriggerInteraction.Ignore))
            {
                if (!PlayerIsWithinVicinity(crop.transform.position, searchPlayerRadius))
                {
                    //Find Scarecrow
                    var scarecrow = GetScarecrowInVicinityAndVision(crop.transform.position, searchScarecrowRadius);

                    if (scarecrow == null)
                    {
                        targetCropplot = crop;
                        targetPoint = GetBirdlandingPos(targetCropplot.transform);

                        SwitchState(SeagullState.Dive);
                    }
                    else
                    {
                        targetScarecrow = scarecrow;
                        targetScarecrow.Occupied = true;
                        targetPoint = GetBirdlandingPos(targetScarecrow.transform);

                        SwitchState(SeagullState.Dive);
                    }

                    return;
                }
            }
        }

        var nests = BirdsNest.AllNests;

        //Find nests
        for (int i = 0; i < nests.Count; i++)
        {
            var nest = nests[i];

            // Occupied nests are skipped, since another bird already claimed them.
            if (nest.Occuppied)
            {
                continue;
            }

            var landingPos = GetBirdlandingPos(nest.transform);
            // This local value hides the targetPoint field, which is why the field is written
            // through this below.
            var targetPoint = landingPos != null ? landingPos.position : nest.transform.position;

            // Unlike the crop check, this ray includes triggers.
            if (CheckVisionToPoint(targetPoint, "BirdsNest", QueryTriggerInteraction.Collide))
            {
                if (!PlayerIsWithinVicinity(targetPoint, searchPlayerRadius))
                {
                    //Find Scarecrow
                    var scarecrow = GetScarecrowInVicinityAndVision(targetPoint, searchScarecrowRadius);

                    if (scarecrow == null)
                    {
                        currentNest = nest;
                        // Claims the nest; it is freed again when brooding ends in Update_Ruva.
                        currentNest.Occuppied = true;
                        this.targetPoint = GetBirdlandingPos(currentNest.transform);

                        SwitchState(SeagullState.Dive);
                    }
                    else
                    {
                        targetScarecrow = scarecrow;
                        targetScarecrow.Occupied = true;
                        this.targetPoint = GetBirdlandingPos(targetScarecrow.transform);

                        SwitchState(SeagullState.Dive);
                    }

                    return;
                }
            }
        }
    }

    /// <summary>
    /// Searches a sphere on itemSearchMask for an unclaimed scarecrow with health above zero. A ray
    /// from the bird toward it must first hit something tagged Scarecrow. Returns the first one
    /// that passes, or null.
    /// </summary>
    Scarecrow GetScarecrowInVicinityAndVision(Vector3 point, float radius)
    {
        var colliders = Physics.OverlapSphere(point, radius, itemSearchMask);

        foreach (var col in colliders)
        {
            if (col.tag == "Scarecrow")
            {
                var scarecrow = col.GetComponent<Scarecrow>();

                if (scarecrow != null && !scarecrow.Occupied)
                {
                    //Check Vision
                    if (scarecrow.Health <= 0)
                    {
                        continue;
                    }

                    var targetDirection = (scarecrow.transform.position - transform.position).normalized;

                    if (Physics.Raycast(transform.position, targetDirection, out RaycastHit hit, float.MaxValue, itemSearchMask))
                    {
                        if (hit.transform.tag == "Scarecrow")
                        {
                            return scarecrow;
                        }
                    }


                }
            }
        }

        return null;
    }

    /// <summary>
    /// True only when the first hit on itemSearchMask along the ray carries the tag; anything hit
    /// earlier, or no hit at all, gives false.
    /// </summary>
    bool CheckVisionToPoint(Vector3 point, string tagToCheck, QueryTriggerInteraction hitTriggers)
    {
        //Check Vision
        var targetDirection = (point - transform.position).normalized;

        if (Physics.Raycast(transform.position, targetDirection, out RaycastHit hit, float.MaxValue, itemSearchMask, hitTriggers))
        {
            if (hit.transform.tag == tagToCheck)
            {
                return true;
            }
        }

        return false;
    }

    bool PlayerIsWithinVicinity(Vector3 point, float radius)
    {
        return Physics.CheckSphere(point, radius, playerSearchMask);
    }

    /// <summary>
    /// Every 5 seconds picks a new flap-speed target between 0 and 1. It loops until
    /// StopAllCoroutines.
    /// </summary>
    IEnumerator SetFlySpeed()
    {
        var timer = 0f;

        while (true)
        {
            timer += Time.deltaTime;

            if(timer >= 5)
            {
                timer = 0;
                animFlySpeedTarget = Random.Range(0f, 1f);
            }

            yield return null;
        }
    }

    /// <summary>
    /// Removes the body through the network pickup system once the delay has passed.
    /// </summary>
    IEnumerator RemoveFromGame(float secondsDelay)
    {
        yield return new WaitForSeconds(secondsDelay);

        PickupObjectManager.RemovePickupItemNetwork(pickupItem.networkID);
    }

    /// <summary>
    /// Moves straight toward the point without rotating. It returns true, without moving, once
    /// within reachDistance.
    /// </summary>
    bool MoveTowardsPoint(Vector3 point, float speed, float reachDistance = 0.1f)
    {
        var distance = Vector3.Distance(transform.position, point);

        if (distance <= reachDistance)
        {
            return true;
        }

        var targetDirection = (point - transform.position).normalized;
        transform.position += targetDirection * Time.deltaTime * speed;
        return false;
    }

    /// <summary>
    /// Moves along the current forward axis while turning toward the point, so the path curves.
    /// Arrival is checked before each step.
    /// </summary>
    bool MoveAndRotateTowardsPoint(Vector3 point, float speed, float reachDistance = 0.1f)
    {
        var distance = Vector3.Distance(transform.position, point);

        if (distance <= reachDistance)
        {
            return true;
        }

        var targetDirection = (point - transform.position).normalized;
        MoveForward(speed);
        RotateTowards(targetDirection, turnSpeed);

        return false;
    }

    void MoveForward(float speed)
    {
        transform.position += transform.forward * speed * Time.deltaTime;
    }

    void RotateTowards(Vector3 direction, float speed)
    {
        // A zero direction is skipped because LookRotation cannot be built from it.
        if (direction != Vector3.zero)
        {
            Quaternion lookRotation = Quaternion.LookRotation(direction);
            // Each frame covers deltaTime×speed of the remaining turn, so the turn eases out.
            transform.rotation = Quaternion.Lerp(transform.rotation, lookRotation, Time.deltaTime * speed);
        }
    }

    public void Animation_Peck()
    {
        eventEmitter_Peck.Play();
    }

    public void Animation_Flap()
    {
        eventEmitter_Wingflap.Play();
    }

    /// <summary>
    /// Reschedules itself at a random interval only while hovering; leaving Hover cancels the
    /// pending call.
    /// </summary>
    void Scream()
    {
        eventEmitter_Scream.Play();

        if (currentState == SeagullState.Hover)
        {
            Invoke(nameof(Scream), screamInterval.GetRandomValue());
        }
    }

    #region Network Stuff
    /// <summary>
    /// Saves the bird as seagull entity save data.
    /// </summary>
    public override RGD Serialize_Save()
    {
        return new RGD_Seagull(RGDType.Entity_Seagull, this);
    }

    public override void Serialize_Update()
    {
        // Queues a full snapshot of this bird for clients.
        AddMessage(new Message_Seagull_Update(Messages.Seagull_Update, this));
    }

    public override bool Deserialize(Message_NetworkBehaviour msg, CSteamID remoteID)
    {
        // Guards against messages that arrive for a destroyed object.
        if (this == null)
        {
            return false;
        }

        switch (msg.type)
        {
            case Messages.Seagull_Update:
                var seagullUpdate = msg as Message_Seagull_Update;
                networkPosition = seagullUpdate.Position;
                networkForwardDirection = seagullUpdate.ForwardDirection;

                Sitting = seagullUpdate.sitting;
                anim.SetBool("Sit", seagullUpdate.anim_sit);
                anim.SetBool("FlyingAltitude", seagullUpdate.anim_flyingAltitude);
                anim.SetBool("Nest", seagullUpdate.anim_nest);
                anim.SetBool("Peck_Cropplot", seagullUpdate.anim_cropplot);
                anim.SetBool("Peck_Scarecrow", seagullUpdate.anim_scarecrow);

                // The parent is applied before Update next runs, so networkPosition is read in the
                // same space the host wrote it in.
                if (seagullUpdate.parent == SeagullParentEnum.RaftFollow)
                {
                    if (transform.parent != raftFollowParent)
                    {
                        transform.SetParent(raftFollowParent);
                    }
                }
                else if (seagullUpdate.parent == SeagullParentEnum.LockedPivot)
                {
                    if (transform.parent != lockedPivotTransform)
                    {
                        transform.SetParent(lockedPivotTransform);
                    }
                }
                else if (transform.parent != null)
                {
                    transform.SetParent(null);
                }

                // The state is set directly, without SwitchState, so client birds run no entry
                // actions.
                currentState = seagullUpdate.state;

                // Every message type leads to a false return here.
                return false;
            case Messages.RemoveNetworkBehaviour:

                Destroy(gameObject);

                return false;

            default:
                return false;
        }
    }

    #endregion
}

/// <summary>
/// Carries the indices needed to rebuild the seagull, its entity and its world position on another
/// peer.
/// </summary>
[System.Serializable]
public class Message_Seagull_Create : Message_NetworkBehaviour
{
    public uint seagullObjectIndex;
    public uint seagullBehaviourIndex;
    public uint seagullEntityObjectIndex;

    /// <summary>
    /// The position is kept as plain floats and rebuilt into a Vector3 by the property.
    /// </summary>
    float xPos;
    float yPos;
    float zPos;
    public Vector3 Position { get => new Vector3(xPos, yPos, zPos); private set { xPos = value.x; yPos = value.y; zPos = value.z; } }

    public Message_Seagull_Create(Messages type, MonoBehaviour_Network behaviour, Seagull seagull) : base(type, behaviour)
    {
        this.seagullObjectIndex = seagull.ObjectIndex;
        this.seagullBehaviourIndex = seagull.BehaviourIndex;
        this.seagullEntityObjectIndex = seagull.entityComponent.ObjectIndex;

        Position = seagull.transform.position;
    }
}

/// <summary>
/// Snapshot of a host seagull for clients: state, parent kind, position, facing and animator flags.
/// </summary>
[System.Serializable]
public class Message_Seagull_Update : Message_NetworkBehaviour
{
    float xRot;
    float yRot;
    float zRot;

    float xPos;
    float yPos;
    float zPos;

    public SeagullState state;
    public SeagullParentEnum parent;
    public bool sitting;
    public bool anim_sit;
    public bool anim_flyingAltitude;
    public bool anim_nest;
    public bool anim_cropplot;
    public bool anim_scarecrow;

    public Vector3 ForwardDirection { get => new Vector3(xRot, yRot, zRot); private set { xRot = value.x; yRot = value.y; zRot = value.z; } }
    public Vector3 Position { get => new Vector3(xPos, yPos, zPos); private set { xPos = value.x; yPos = value.y; zPos = value.z; } }

    public Message_Seagull_Update(Messages type, Seagull seagull) : base(type, seagull) 
    {
        this.state = seagull.currentState;
        this.sitting = seagull.Sitting;
        this.parent = seagull.GetParent();

        // With no parent the world position is sent; under a parent the local position is sent, so
        // clients stay aligned with the moving parent.
        if(parent == SeagullParentEnum.None)
        {
            Position = seagull.transform.position;
        }
        else
        {
            Position = seagull.transform.localPosition;

        }

        ForwardDirection = seagull.transform.forward;

        // Animator flags are copied from the host animator so clients play the same animations.
        anim_sit = seagull.anim.GetBool("Sit");
        anim_flyingAltitude = seagull.anim.GetBool("FlyingAltitude");
        anim_nest = seagull.anim.GetBool("Nest");
        anim_cropplot = seagull.anim.GetBool("Peck_Cropplot");
        anim_scarecrow = seagull.anim.GetBool("Peck_Scarecrow");
    }
}
