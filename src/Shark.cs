/*
 * Runs a shark as a networked entity. On the host, Update drives a per-frame state machine:
 * roaming, circling near a raft, hunting a swimming player, biting raft blocks or bait, diving,
 * dying and sinking. On other peers, Deserialize stores the received position, facing, biting
 * flags and animation triggers, and Update lerps toward them. Every transition goes through
 * ChangeState, which prepares that state's target point and flags before storing the new state,
 * and the per-state update methods rely on what it prepared. Movement goes through MoveTowards,
 * which reports arrival within a reach distance, while destinations come from random-point helpers
 * that retry for a clear line of sight. The static bait list is shared by every shark and emptied
 * on game load, and a shark that has sunk past the ocean bottom asks the host entity manager for a
 * replacement.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FMOD;
using FMODUnity;
using FMOD.Studio;
using Sirenix.OdinInspector;
using Steamworks;

/// <summary>
/// AttackRaftUpdate and the random-point helpers query water height through this component, and the
/// helpers fetch it again if it is missing.
/// </summary>
[RequireComponent(typeof(WaterPointGetter))]
public class Shark : MonoBehaviour_NetworkTick, SceneEventInterface
{
    /// <summary>
    /// Shared by every Shark instance and survives scene changes, so the Game_Load scene event
    /// clears it; GetBaitInRange also prunes destroyed entries from it while scanning.
    /// </summary>
    [Title("Bait settings")]
    public static List<SharkBait> sharkBaitInWorld = new List<SharkBait>();
    /// <summary>
    /// Items are handed out from the front, one per CollectYield, and once the list is empty
    /// RemoveYield sends the shark into DeadSink.
    /// </summary>
    public List<Item_Base> yield = new List<Item_Base>();

    /// <summary>
    /// Awake moves the shark out of None into PassiveWater; None is reached again only after
    /// sinking, and from then on Update returns early.
    /// </summary>
    public SharkState state = SharkState.None;

    [Title("Shark settings")]
    public Network_Entity entityComponent;

    /// <summary>
    /// Raised temporarily by the attack lunge and eased back to originalSwimSpeed in Update on the
    /// host; while biting, it is also the lerp rate for settling onto the bite position.
    /// </summary>
    public float swimSpeed;

    [SerializeField] private float rotationSpeed;

    [SerializeField] private AnimationCurve swimSpeedCurve;

    /// <summary>
    /// World-space destination for MoveTowards; OnWorldShift moves it with the origin shift except
    /// while biting.
    /// </summary>
    [HideInInspector] public Vector3 targetPoint;

    /// <summary>
    /// Captured in Awake before any lunge boost, so it is the speed the boost decays back to.
    /// </summary>
    private float originalSwimSpeed;

    /// <summary>
    /// Seconds for one pass through swimSpeedCurve; with 30, a timer at 12 s samples the curve at
    /// 0.4.
    /// </summary>
    [SerializeField] private float animationCurveTime = 30f;

    /// <summary>
    /// Seconds a dead shark floats in DeadUpdate before switching to DeadSink.
    /// </summary>
    [Title("Respawn settings")] [SerializeField]
    private float timeUntilSink = 60f;

    private float deadTimer;

    /// <summary>
    /// Reach distance passed to MoveTowards when approaching the target block; arriving within it
    /// starts the bite.
    /// </summary>
    [Title("Attack raft settings")] [SerializeField]
    private float biteRaftRange = 2f;

    /// <summary>
    /// Health removed from the block on each bite interval.
    /// </summary>
    [SerializeField] private int biteRaftDamage = 5;
    [SerializeField] private float biteRaftInterval = 1f;
    /// <summary>
    /// Seconds of PassiveSurface time, accumulated in searchBlockTimer, before the shark switches
    /// to AttackRaft.
    /// </summary>
    [SerializeField] private float searchBlockInterval = 10f;
    /// <summary>
    /// Only y and z are read: y lifts or lowers the bite point relative to the block, and z pulls
    /// it back horizontally toward the shark.
    /// </summary>
    [SerializeField] private Vector3 biteRaftOffset = Vector3.zero;

    /// <summary>
    /// Damage accumulated in hitByPlayerDamage while biting a non-bait block before the shark gives
    /// up and dives; entering Dive resets the total.
    /// </summary>
    [SerializeField] private float damageTakenUntilDive = 15f;
    private float hitByPlayerDamage;
    private float biteRaftTimer;
    /// <summary>
    /// Not reset by ChangeState, so time counted in PassiveSurface carries over when the shark
    /// returns to it.
    /// </summary>
    private float searchBlockTimer;

    /// <summary>
    /// True from the moment the shark reaches its block until Dive, Dead or a finished block clears
    /// it; it also gates origin-shift handling and the y clamp in Update.
    /// </summary>
    [HideInInspector] public bool bitingRaft;
    /// <summary>
    /// May be pre-set to a bait by the passive states before they call ChangeState(AttackRaft),
    /// which leaves this field untouched.
    /// </summary>
    [HideInInspector] public Block targetBlock;
    [HideInInspector] public bool foundBlockToAttack;
    /// <summary>
    /// Snapshot of the block's health taken when it is found; the shark dives once the block has
    /// lost 100 health from this snapshot.
    /// </summary>
    private int initialRaftMaxHealth;
    private int initialRaftHealth;

    /// <summary>
    /// Also the distance limit passed to the clear-vision checks in the passive and attack states.
    /// </summary>
    [Title("Attack player settings")]
    [SerializeField] private float playerVisionRange = 10f;
    [SerializeField] private float bitePlayerRange = 2f;
    /// <summary>
    /// Compared in MoveTowards against targetPoint, which during the lunge sits 5 units beyond the
    /// player.
    /// </summary>
    [SerializeField, Tooltip("Distance from player where attack animation begins")] private float triggerAttackRange = 2f;
    /// <summary>
    /// Passed as both the minimum and the maximum radius when picking the retreat point around the
    /// player after a bite.
    /// </summary>
    [SerializeField] private float driveByDistance = 5f;
    [SerializeField] private int attackPlayerDamage = 10;
    [SerializeField] private float attackSwimSpeedMultiplier = 2f;
    /// <summary>
    /// canAttack and hasBitten form one bite cycle: entering AttackPlayer sets (true, false), the
    /// lunge clears canAttack, the Attack animation event sets hasBitten, and reaching the retreat
    /// point restores (true, false).
    /// </summary>
    private bool canAttack = true;
    /// <summary>
    /// Aim point while chasing; the lunge refreshes it each frame so the shark can swim to it after
    /// losing sight of the player.
    /// </summary>
    private Vector3 lastKnownPlayerPosition;
    private bool hasBitten;

    [SerializeField] private float baitVisionRange = 20f;
    [SerializeField] private float biteBaitCooldown = 30f;
    /// <summary>
    /// Counts down in BaitUpdate; bait is only looked for once it reaches zero or below, and it is
    /// set to biteBaitCooldown after bait is eaten or the shark is hit while biting bait.
    /// </summary>
    private float biteBaitTimer;
    /// <summary>
    /// Makes the next arrival at the dive point switch straight to AttackPlayer instead of a
    /// passive state.
    /// </summary>
    private bool damagedDuringBait;
    /// <summary>
    /// Bait currently flagged isAttacked by this shark; entering Dive clears the flag and this
    /// reference.
    /// </summary>
    private SharkBait currentSharkBait;

    /// <summary>
    /// Layers that block vision checks and the downward raycast used to choose a dive point.
    /// </summary>
    [SerializeField] private LayerMask obstructionMask = 0;

    [Title("Components")] [Space(10)]
    public Animator animator;
    [SerializeField] private ParticleController woodParticles;
    [SerializeField] private ParticleController waterSplash;
    public Material sharkMaterial;

    /// <summary>
    /// Created in Start and released in OnDestroy; it is attached to the bitten block while biting
    /// and re-parented to the buoyancy pivot when the bite ends.
    /// </summary>
    [SerializeField, EventRef, Title("FMOD")] private string eventRef_biteRaft;
    private EventInstance eventInstance_biteRaft;
    [SerializeField] private StudioEventEmitter soundemitter_bitePlayer;
    [SerializeField] private StudioEventEmitter soundemitter_takeDamage;
    [SerializeField] private StudioEventEmitter soundemitter_idle;
    [SerializeField] private StudioEventEmitter soundemitter_splash;

    /// <summary>
    /// Lerp rates a non-host peer uses to follow the host's position and facing.
    /// </summary>
    [Title("Network settings")] [Space(10)]
    [SerializeField] private float networkMovementLerpSpeed = 10f;
    [SerializeField] private float networkRotationLerpSpeed = 5f;
    /// <summary>
    /// Minimum per-frame turn, in degrees, before a non-host plays a turn animation: x applies to
    /// pitch and y to yaw; the host uses fixed 2.25 and 3 instead.
    /// </summary>
    [SerializeField] private Vector2 networkTurnAngleLimit = new Vector2(2.25f, 3f);
    /// <summary>
    /// Set from each update message; Update applies it as a local position while biting a raft,
    /// otherwise as a world position.
    /// </summary>
    private Vector3 networkPosition;
    /// <summary>
    /// A forward direction, not Euler angles, so Update feeds it to Quaternion.LookRotation.
    /// </summary>
    private Vector3 networkRotation;
    /// <summary>
    /// TriggerAnimation adds each trigger name here at most once; Deserialize clears it when a Dead
    /// trigger arrives.
    /// </summary>
    [HideInInspector] public List<string> networkAnimTriggers = new List<string>();
    /// <summary>
    /// Only written from received update messages, so it stays false on the host.
    /// </summary>
    private bool bitingBait;
    /// <summary>
    /// Stays true for 20 seconds after a hit in NoTarget; while set, surface points are picked 8
    /// units deeper and further hits cannot restart the window.
    /// </summary>
    private bool hitWhileSwimming;

    /// <summary>
    /// Chosen every host frame by SetTargetToAttack; Update moves the shark to NoTarget when it is
    /// null, so the other state updates can dereference it.
    /// </summary>
    private Network_Player targetToAttack;
    private WaterPointGetter waterPoint;
    /// <summary>
    /// Origin for most random points, and the parent the shark joins while biting a raft so that it
    /// moves with the raft.
    /// </summary>
    [HideInInspector] public Transform globalBuoyancyParent;

    private float swimcurveTimer;

    private Dravelin_Network network;

    /// <summary>
    /// globalBuoyancyParent and waterPoint must be assigned before ChangeState(PassiveWater),
    /// because that transition picks a random water point around the pivot.
    /// </summary>
    private void Awake()
    {
        globalBuoyancyParent = GameManager.Singleton.buoyancyPivot;
        waterPoint = GetComponent<WaterPointGetter>();
        originalSwimSpeed = swimSpeed;

        // Unsubscribed in OnDestroy.
        WorldManager.OnWorldOriginShiftEvent += OnWorldShift;

        ChangeState(SharkState.PassiveWater);
    }

    private void Start()
    {
        // entityComponent is assigned in the inspector; OnDamageTaken reacts to each hit.
        entityComponent.OnDamageTakenEvent += OnDamageTaken;

        // May still be null here; Update retries the lookup every frame.
        network = ComponentManager<Dravelin_Network>.Value;
        eventInstance_biteRaft = RuntimeManager.CreateInstance(eventRef_biteRaft);
        soundemitter_idle.Play();
        // _SharkHP is a normalized health value in the shark material, with 1 meaning full health;
        // OnDamageTaken keeps it current.
        sharkMaterial.SetFloat("_SharkHP", 1);
    }

    void SceneEventInterface.OnSceneEvent(SceneEvent sceneEvent)
    {
        switch (sceneEvent)
        {
            case SceneEvent.Game_Load:
                sharkBaitInWorld.Clear();
                break;
        }
    }

    private void Update()
    {
        if (network == null)
            network = ComponentManager<Dravelin_Network>.Value;

        // None is only reached after DeadSinkUpdate, so a fully sunk shark no longer moves or
        // sends network ticks.
        if (state == SharkState.None)
            return;

        // Only the host ticks the network behaviour; every other peer follows networkPosition
        // below.
        if (Dravelin_Network.IsHost)
            UpdateNetworkTick();

        // Correct position if not biting raft
        if (!bitingRaft)
        {
            // -0.15 is the ceiling that keeps the shark under the surface; while biting, the shark
            // is placed relative to its block instead.
            if (transform.position.y > -0.15f)
                transform.position = new Vector3(transform.position.x, -0.15f, transform.position.z);
        }

        if (!Dravelin_Network.IsHost) // As host is already updating position
        {
            // Lerping to the networkposition does not consider the changes made by the shift
            // So we have to save our current position and rotation so that we can calculate how much we have turned after the shift
            float previousY = transform.eulerAngles.y;
            // Stored alongside previousY so CalculateTurning can measure the pitch change as well.
            float previousX = transform.eulerAngles.x;

            // While biting raft the shark is a child of globalBuoyancyParent, set in Deserialize,
            // so networkPosition is treated as local; a bait bite is unparented, so it stays in
            // world space.
            if (!bitingRaft || bitingBait) // If biting bait, do non-local raft position
                transform.position = Vector3.Lerp(transform.position, networkPosition, networkMovementLerpSpeed * Time.deltaTime);
            else
                transform.localPosition = Vector3.Lerp(transform.localPosition, networkPosition, networkMovementLerpSpeed * Time.deltaTime);

            // Rotate if networkRotation is not zero
            if (networkRotation != Vector3.zero)
                transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(networkRotation), networkRotationLerpSpeed * Time.deltaTime);

            // Calculate turning after the shift
            CalculateTurning(previousY, transform.eulerAngles.y,
                             previousX, transform.eulerAngles.x);
        }
        else
        {
            // Loops from 0 to animationCurveTime and then wraps back to 0.
            swimcurveTimer += Time.deltaTime;
            if (swimcurveTimer > animationCurveTime)
                swimcurveTimer = 0f;

            animator.SetFloat("SwimSpeed", swimSpeedCurve.Evaluate(swimcurveTimer / animationCurveTime));

            // Lerping with Time.deltaTime closes a small fraction of the gap each frame, so a
            // lunge boost fades out over a few seconds.
            if (swimSpeed > originalSwimSpeed)
                swimSpeed = Mathf.Lerp(swimSpeed, originalSwimSpeed, Time.deltaTime);

            // With DebugTransform assigned, the shark only follows it, and targeting, the state
            // machine and BaitUpdate are all skipped.
            if (DebugTransform != null)
            {
                DebugUpdate();
                return;
            }

            // Set target to attack based in actually the nearest relevant player
            SetTargetToAttack();

            // Always passive surface if creative but player is in vision
            // Will still bite bait
            // Excludes Ocean state
            if (GameManager.GameMode == GameMode.Creative && targetToAttack != null)
            {
                // Creative mode keeps the shark passive near players, but PassiveWater, Ocean, a dive
                // and a dead or sinking shark are left as they are.
                if (state != SharkState.PassiveWater && state != SharkState.NoTarget && state != SharkState.Dive
                    && state != SharkState.Dead && state != SharkState.DeadSink)
                    ChangeState(SharkState.PassiveSurface);
            }

            // If targetToAttack (playerToAttack) doesn't exists, swim without a target; a dead shark stays dead
            if (targetToAttack == null && state != SharkState.NoTarget && state != SharkState.Dead && state != SharkState.DeadSink)
                ChangeState(SharkState.NoTarget);

            // A state update that calls ChangeState only affects which branch runs on the next
            // frame; BaitUpdate below runs in every state.
            switch (state)
            {
                case SharkState.NoTarget:
                    OceanUpdate();
                    break;
                case SharkState.PassiveSurface:
                    PassiveSurfaceUpdate();
                    break;
                case SharkState.PassiveWater:
                    PassiveWaterUpdate();
                    break;
                case SharkState.AttackPlayer:
                    AttackPlayerUpdate();
                    break;
                case SharkState.AttackRaft:
                    AttackRaftUpdate();
                    break;
                case SharkState.Dive:
                    DiveUpdate();
                    break;
                case SharkState.DeadSink:
                    DeadSinkUpdate();
                    break;
                case SharkState.Dead:
                    DeadUpdate();
                    break;
            }

            BaitUpdate();
        }
    }

    private void OnDestroy()
    {
        // Removes the entity from the host's registry and detaches the world-shift handler so a
        // destroyed shark is no longer called.
        Network_Host_Entities.RemoveNetworkEntity(entityComponent);
        WorldManager.OnWorldOriginShiftEvent -= OnWorldShift;

        // The bite sound may already be invalid, so it is only stopped and released when the
        // handle is still valid.
        if (eventInstance_biteRaft.isValid())
            eventInstance_biteRaft.stopReleaseClear(STOP_MODE.ALLOWFADEOUT);

        soundemitter_idle.Stop();
        soundemitter_bitePlayer.Stop();
        soundemitter_splash.Stop();
        soundemitter_takeDamage.Stop();
    }

    public void OnDamageTaken(float damage, Vector3 hitPoint, Vector3 hitNormal, EntityType damageType)
    {
        // Blood and the health shader are updated even for a sinking shark; only the state logic
        // below is skipped for DeadSink.
        ParticleManager.PlaySystem("Blood_Spear", hitPoint, Quaternion.LookRotation(hitNormal), true);
        sharkMaterial.SetFloat("_SharkHP", entityComponent.stat_health.NormalValue);

        if (soundemitter_takeDamage != null)
            soundemitter_takeDamage.Play();

        if (state == SharkState.DeadSink)
            return;

        // If isHost, is dead and isnt already in a dead state, change state to dead (dead here meaning for the player)
        if (entityComponent.stat_health.IsDead() && state != SharkState.Dead)
        {
            // Analytics are sent by the host only, while the achievement counter below is raised
            // on every peer that runs this handler.
            if (Dravelin_Network.IsHost)
                AnalyticsHelper.CustomEvent(AnalyticsEvent.SHARK_DEATH);
            AchievementHandler.SetStat(StatType.stat_player_sharkKills, ++AchievementHandler.Stat_player_sharkKills);
            ChangeState(SharkState.Dead);
        }
        else if (state != SharkState.Dead)
        {
            // Also recorded in networkAnimTriggers, so peers receive the Damaged trigger.
            TriggerAnimation("Damaged");

            // Mid-lunge means the lunge has started but the bite has not landed; marking hasBitten
            // makes Attack deal no damage and sends the shark to a retreat point around the
            // player.
            if (!canAttack && !hasBitten)
            {
                TriggerAnimation("Damaged");
                canAttack = false;
                hasBitten = true;
                targetPoint = GetRandomWaterPoint(driveByDistance, driveByDistance, targetToAttack.transform);
            }

            // If attacking a raft (non-bait) and got damaged increase player hit amount
            if (state == SharkState.AttackRaft)
            {
                // A hit while biting bait starts the bait cooldown and dives, and
                // damagedDuringBait then makes the dive end in AttackPlayer.
                if (targetBlock is SharkBait)
                {
                    damagedDuringBait = true; // used back in the Dive state
                    biteBaitTimer = biteBaitCooldown;
                    lastKnownPlayerPosition = targetToAttack.transform.position;
                    ChangeState(SharkState.Dive);
                }
                else
                {
                    // For example, with a threshold of 15, three hits of 6 sum to 18 and the third
                    // hit triggers the dive.
                    hitByPlayerDamage += damage;
                    if (hitByPlayerDamage >= damageTakenUntilDive)
                        ChangeState(SharkState.Dive);
                }
            }
            // if dmg is taken while swimming, change state to passive water
            else if (state == SharkState.NoTarget && !hitWhileSwimming)
            {
                // Opens a 20 second window in which later hits do not repeat this switch and
                // surface points are picked deeper.
                hitWhileSwimming = true;
                StopCoroutine("ResetHitWhileSwimming");
                StartCoroutine(ResetHitWhileSwimming(20));
                ChangeState(SharkState.PassiveWater);
            }
        }
    }

    /// <summary>
    /// Same-state calls return at once, so a state is never re-entered and its target point is not
    /// re-rolled; each case prepares fields before state is assigned at the end.
    /// </summary>
    public void ChangeState(SharkState newState)
    {
        if (newState == state)
            return;

        ATTRIBUTES_3D attributes;
        switch (newState)
        {
            case SharkState.NoTarget:
                // Both NoTarget and PassiveWater start from a point below the water around the
                // raft pivot.
                targetPoint = GetRandomWaterPoint(newPointMinRadius, newPointMaxRadius, globalBuoyancyParent);
                break;
            case SharkState.PassiveSurface:
                targetPoint = GetRandomSurfacePoint(newPointMinRadius, newPointMaxRadius);
                break;
            case SharkState.PassiveWater:
                targetPoint = GetRandomWaterPoint(newPointMinRadius, newPointMaxRadius, globalBuoyancyParent);
                break;
            case SharkState.AttackPlayer:
                // Starts a fresh bite cycle every time the shark begins hunting a player.
                canAttack = true;
                hasBitten = false;
                break;
            case SharkState.AttackRaft:
                // Clears the search and bite progress but leaves targetBlock alone, so a bait the
                // caller assigned just before this call is kept.
                initialRaftMaxHealth = initialRaftHealth = 0;
                foundBlockToAttack = false;
                biteRaftTimer = 0f;
                bitingRaft = false;
                animator.SetBool("BitingRaft", false);
                targetPoint = GetRandomSurfacePoint(newPointMinRadius, newPointMaxRadius);
                break;
            case SharkState.Dead:
                bitingRaft = false;
                // Detaching stops a dead shark from riding the raft; stopping WoodParticles ends
                // the repeating invoke that Deserialize may have started on a peer.
                transform.SetParent(null);
                TriggerAnimation("Dead");
                deadTimer = 0f;
                if (waterSplash != null)
                    waterSplash.StopParticles();
                CancelInvoke("WoodParticles");
                soundemitter_idle.Stop();
                eventInstance_biteRaft.stop(STOP_MODE.IMMEDIATE);
                break;
            case SharkState.Dive:
                // Dive ends any bite: it releases the bait flag, drops the target block, detaches
                // from the raft and clears the accumulated damage.
                if (currentSharkBait != null)
                {
                    currentSharkBait.isAttacked = false;
                    currentSharkBait = null;
                }
                targetBlock = null;
                transform.SetParent(null);
                biteRaftTimer = 0f;
                hitByPlayerDamage = 0;
                bitingRaft = false;
                animator.SetBool("BitingRaft", false);

                // Change eventInstance_biteRaft position to last shark position while still biting raft and play splash sound
                eventInstance_biteRaft.get3DAttributes(out attributes);
                // Converted to an offset from the raft pivot so the sound's cue plays where the
                // bite happened, even as the raft moves.
                Vector3 soundPos = new Vector3(attributes.position.x, attributes.position.y, attributes.position.z) - globalBuoyancyParent.position;
                RuntimeManager.AttachInstanceToGameObject(eventInstance_biteRaft, globalBuoyancyParent, soundPos); // Just parent it and not use Play_Cue because we need the localPosition
                eventInstance_biteRaft.triggerCue();
                soundemitter_idle.Play();

                if (waterSplash != null)
                    waterSplash.StopParticles();

                // Detect if there is an obstruction below the shark and if so, set targetpoint
                RaycastHit colliderHit;
                // Dives onto the first obstruction below the shark; otherwise it heads 10 units
                // down and 5 forward, so a shark at (0,-1,0) facing +z aims at (0,-11,5).
                if (Physics.Raycast(transform.position, Vector3.down, out colliderHit, Mathf.Infinity, obstructionMask))
                    targetPoint = colliderHit.point;
                else
                    targetPoint = transform.position + (Vector3.down * 10f) + (transform.forward * 5);

                break;
            case SharkState.DeadSink:
                TriggerAnimation("Dead");
                break;
        }

        state = newState;
    }

    /// <summary>
    /// Returns false for a missing player, an empty yield or a null first item; the item is only
    /// added to a local player's inventory, but the yield is consumed on every peer that runs this.
    /// </summary>
    public bool CollectYield(Network_Player yieldingPlayer)
    {
        if (yieldingPlayer == null || yield == null || yield.Count <= 0)
            return false;

        Item_Base yieldAsset = yield[0];
        if (yieldAsset == null)
            return false;

        if (yieldingPlayer.IsLocalPlayer)
            yieldingPlayer.Inventory.AddItem(yieldAsset.UniqueName, 1);

        RemoveYield();
        return true;
    }

    /// <summary>
    /// Popping the last item moves the shark to DeadSink, so with two items the second collection
    /// starts the sinking.
    /// </summary>
    public void RemoveYield()
    {
        if (yield.Count > 0)
            yield.RemoveAt(0);

        if (yield.Count <= 0 && state != SharkState.DeadSink)
            ChangeState(SharkState.DeadSink);
    }

    private void DebugUpdate()
    {
        if (DebugTransform != null)
            MoveTowards(DebugTransform.position, 1f);
    }

    /// <summary>
    /// Skipped while bitingRaft, when the shark is normally parented to what it bites;
    /// networkPosition is reset so a non-host does not lerp back across the shift.
    /// </summary>
    private void OnWorldShift(Vector3 shift)
    {
        if (!bitingRaft)
        {
            transform.position -= shift;
            networkPosition = transform.position;
            targetPoint -= shift;
            lastKnownPlayerPosition -= shift;
        }
    }

    /// <summary>
    /// When assigned, Update hands movement to DebugUpdate instead of the state machine.
    /// </summary>
    public Transform DebugTransform;
    /// <summary>
    /// Default radius range for the wander and surface points chosen around the raft pivot or the
    /// player.
    /// </summary>
    [SerializeField] private float newPointMinRadius = 10f;
    [SerializeField] private float newPointMaxRadius = 15f;

    /// <summary>
    /// Wanders near the raft surface and changes to PassiveSurface as soon as any target player
    /// exists.
    /// </summary>
    private void OceanUpdate()
    {
        if (MoveTowards(targetPoint))
            targetPoint = GetRandomSurfacePoint(newPointMinRadius, newPointMaxRadius);

        // if there's a target player, check if it's valid and react to him
        if (targetToAttack != null)
            ChangeState(SharkState.PassiveSurface);
    }

    /// <summary>
    /// targetToAttack is non-null here because Update switches to NoTarget first; controller types
    /// other than Ground and Water do nothing in this state.
    /// </summary>
    private void PassiveSurfaceUpdate()
    {
        if (targetToAttack.Controller.controllerType == ControllerType.Ground)
        {
            if (MoveTowards(targetPoint))
                targetPoint = GetRandomSurfacePoint(newPointMinRadius, newPointMaxRadius);

            if (GameManager.GameMode != GameMode.Creative)
            {
                // Bait takes priority over the raft, and it is only looked for once the bait
                // cooldown has run out and outside Creative mode.
                if (CanSearchForBait())
                {
                    SharkBait bait = GetBaitInRange();
                    if (bait != null)
                    {
                        targetBlock = bait;
                        ChangeState(SharkState.AttackRaft);
                        return;
                    }
                }

                // Bite closest raft
                searchBlockTimer += Time.deltaTime;
                // After searchBlockInterval seconds spent circling, the shark switches to
                // AttackRaft with no preset block, so it then searches for the nearest one.
                if (searchBlockTimer >= searchBlockInterval)
                {
                    searchBlockTimer = 0f;
                    ChangeState(SharkState.AttackRaft);
                }
            }
        }
        else if (targetToAttack.Controller.controllerType == ControllerType.Water)
            ChangeState(SharkState.PassiveWater);
    }

    private void PassiveWaterUpdate()
    {
        // Circles below the water around a swimming player and attacks when the player is visible,
        // alive and not sleeping; otherwise it checks for bait.
        if (targetToAttack.Controller.controllerType == ControllerType.Water)
        {
            // Movement
            if (MoveTowards(targetPoint))
                targetPoint = GetRandomWaterPoint(newPointMinRadius, newPointMaxRadius, targetToAttack.transform);

            if (GameManager.GameMode != GameMode.Creative)
            {
                // Player detection (inside ocean)
                bool playerInVision = Helper.HasClearVisionAndWithinRange(transform.position, targetToAttack.transform.position, obstructionMask, playerVisionRange, playerVisionRange);
                if (playerInVision && !targetToAttack.PlayerScript.IsDead && !targetToAttack.BedComponent.Sleeping)
                {
                    ChangeState(SharkState.AttackPlayer);
                    return;
                }
                else if (CanSearchForBait())
                {
                    SharkBait bait = GetBaitInRange();
                    if (bait != null)
                    {
                        targetBlock = bait;
                        ChangeState(SharkState.AttackRaft);
                        return;
                    }
                }
            }
        }
        else if (targetToAttack.Controller.controllerType == ControllerType.Ground)
            ChangeState(SharkState.PassiveSurface);
    }

    /// <summary>
    /// Has three paths: following the player's last known position when sight is lost before a
    /// bite, giving up when the target is invalid, and the lunge and retreat cycle otherwise.
    /// </summary>
    private void AttackPlayerUpdate()
    {
        Debug.DrawLine(transform.position, targetToAttack.transform.position + targetToAttack.transform.up, Color.green);
        Debug.DrawLine(transform.position, lastKnownPlayerPosition, Color.yellow);
        Debug.DrawLine(transform.position, targetPoint, Color.magenta);

        // The fifth argument here is the current distance to the player, unlike the passive check
        // that passes playerVisionRange twice.
        bool canSeePlayer = Helper.HasClearVisionAndWithinRange(transform.position, targetToAttack.transform.position,
                                                                obstructionMask, playerVisionRange, Vector3.Distance(transform.position, targetToAttack.transform.position));

        // Can't see player and hasn't bitten yet
        if (!canSeePlayer && !hasBitten)
        {
            // The last known position is only chased while it is itself in clear view; otherwise
            // the shark goes back to PassiveWater.
            bool lineOfSightKnownPos = Helper.HasClearVision(transform.position, lastKnownPlayerPosition, obstructionMask, Vector3.Distance(transform.position, lastKnownPlayerPosition));
            if (!lineOfSightKnownPos)
            {
                ChangeState(SharkState.PassiveWater);
                return;
            }
            else
            {
                // Arrival counts within 1 unit, and then the shark checks again whether the player
                // is in view.
                bool reachedTargetPoint = MoveTowards(lastKnownPlayerPosition, 1f);
                // If still no line of sight. return passive water state
                if (reachedTargetPoint)
                {
                    // Check again to make sure
                    canSeePlayer = Helper.HasClearVisionAndWithinRange(transform.position, targetToAttack.transform.position, obstructionMask, playerVisionRange, playerVisionRange);
                    // If not still not seeing player, change to passive water sarch state
                    if (!canSeePlayer)
                    {
                        ChangeState(SharkState.PassiveWater);
                        return;
                    }
                }
                // Invalid means the player is dead, on the raft, or grounded on land, so the shark
                // goes back to circling.
                if (!IsValidTarget(targetToAttack))
                {
                    ChangeState(SharkState.PassiveSurface);
                    return;
                }
            }
        }
        else if (!IsValidTarget(targetToAttack))
        {
            ChangeState(SharkState.PassiveSurface);
            return;
        }
        else
        {
            // In Range, at hit position
            if (canAttack && !hasBitten)
            {
                // Rapidly move towards player. Target the middle of the player, instead of their feet, to look more natural
                // Target point updates
                Vector3 playerMiddlePoint = targetToAttack.transform.position + targetToAttack.transform.up;
                // Aiming 5 units past the player keeps the shark swimming through the player
                // rather than stopping at them: a shark at (0,0,0) with the player's middle at
                // (0,0,10) targets (0,0,15).
                Vector3 dir = playerMiddlePoint - transform.position;
                Debug.DrawRay(transform.position, dir, Color.white);
                targetPoint = playerMiddlePoint + (dir.normalized * 5f);  // Keep updating the target position 
                if (MoveTowards(targetPoint, triggerAttackRange))
                {
                    // The boosted speed decays back toward originalSwimSpeed in Update on the
                    // host.
                    swimSpeed = originalSwimSpeed * attackSwimSpeedMultiplier;
                    canAttack = false;
                    // The Attack animation event then applies the bite and sets hasBitten.
                    TriggerAnimation("Attack");
                }

                lastKnownPlayerPosition = playerMiddlePoint;
            }
            // Attacked in range, but now the player is far away so we go back to normal state
            else
            {
                // Swims to the retreat point set by Attack or OnDamageTaken, and reaching it
                // re-arms the bite cycle.
                bool reached = MoveTowards(targetPoint);
                if (reached)
                {
                    hasBitten = false;
                    canAttack = true;
                }
            }
        }
    }

    /// <summary>
    /// Has three phases: searching while foundBlockToAttack is false, approaching the block, and
    /// biting once bitingRaft is set; the first check ends the state whenever a found block is gone
    /// or destroyed.
    /// </summary>
    private void AttackRaftUpdate()
    {
        Debug.DrawLine(transform.position, targetPoint, Color.red);

        // Dive when there is no raft or any other thing
        if (foundBlockToAttack)
        {
            if (targetBlock == null || targetBlock.Health <= 0 ||
                (targetBlock is SharkBait && targetBlock.Health <= 0))
            {
                bitingRaft = false; // in case we get here after starting to bite
                animator.SetBool("BitingRaft", bitingRaft);
                if (waterSplash != null)
                    waterSplash.StopParticles();
                ChangeState(SharkState.Dive);
                return;
            }
        }

        if (!bitingRaft)
        {
            if (!foundBlockToAttack) // we haven't found raft to attack
            {
                // Swim randomly
                if (MoveTowards(targetPoint))
                    targetPoint = GetRandomSurfacePoint(newPointMinRadius, newPointMaxRadius);

                // Searching only happens within 3 units of the water height: with the surface at
                // 0, a shark at -2.5 searches while one at -4 does not.
                float highestPoint = waterPoint.GetWaterPoint(transform.position);
                if (Mathf.Abs(highestPoint - transform.position.y) < 3f) // don't look for targets while underwater
                {
                    // A bait preset by the passive states is kept; otherwise the nearest raft or
                    // bait block is chosen.
                    if (targetBlock == null)
                        targetBlock = FindBlockToAttack();
                    foundBlockToAttack = targetBlock != null;
                    if (foundBlockToAttack)
                    {
                        initialRaftMaxHealth = targetBlock.MaxHealth;
                        initialRaftHealth = targetBlock.Health;

                        // We just found a bait, set it as attacked by shark
                        if (targetBlock is SharkBait)
                        {
                            // Flagging the bait as attacked lasts until Dive clears it.
                            currentSharkBait = targetBlock as SharkBait;
                            currentSharkBait.isAttacked = true;
                        }
                    }
                }
            }
            else
            {
                // We found the player's raft, or just found a bait, so we can approach and bite it
                targetPoint = targetBlock.transform.position;
                // On arrival the shark is parented to the bait itself, or to the raft pivot for
                // raft blocks, so it follows the moving target while biting.
                bool reachedTargetPoint = MoveTowards(targetPoint, biteRaftRange);
                if (reachedTargetPoint)
                {
                    if (targetBlock is SharkBait)
                        transform.SetParent(targetBlock.transform);
                    else
                        transform.SetParent(globalBuoyancyParent);

                    bitingRaft = true;

                    // playback state
                    PLAYBACK_STATE playbackState;
                    eventInstance_biteRaft.getPlaybackState(out playbackState);
                    // The bite sound is attached to the block and only started if it is not
                    // already playing; the idle sound is stopped in the same step.
                    if (playbackState != PLAYBACK_STATE.PLAYING)
                    {
                        RuntimeManager.AttachInstanceToGameObject(eventInstance_biteRaft, targetBlock.transform);
                        eventInstance_biteRaft.start();
                        soundemitter_idle.Stop();
                    }
                }
            }
        }
        else
        {
            Vector3 targetPos = targetBlock.transform.position;
            Vector3 sharkPos = transform.position;
            // Flattening to the block's height makes dir horizontal, so the z offset never pushes
            // the bite point up or down.
            sharkPos.y = targetPos.y;

            // Position of shark, above or below raft
            targetPoint = targetBlock.transform.position + new Vector3(0f, biteRaftOffset.y, 0f);

            Vector3 dir = targetPos - sharkPos;

            // Example: block at (0,0,0), shark at (3,-1,0), offset y -0.5 and z 1 gives dir
            // (-1,0,0) once normalized and a bite point of (1,-0.5,0), one unit back toward the
            // shark.
            targetPoint -= dir.normalized * biteRaftOffset.z;

            // Slides onto the bite point and levels pitch and roll; splash particles only start
            // once the shark has settled within 0.05 units.
            if (Vector3.Distance(transform.position, targetPoint) > 0.05f)
            {
                transform.position = Vector3.Lerp(transform.position, targetPoint, Time.deltaTime * swimSpeed);
                transform.rotation = Quaternion.Lerp(
                    transform.rotation,
                    Quaternion.Euler(0f, transform.eulerAngles.y, 0f),
                    Time.deltaTime * swimSpeed);
            }
            else if (waterSplash != null && !waterSplash.IsPlaying)
            {
                waterSplash.PlayParticles();
            }

            biteRaftTimer += Time.deltaTime;
            if (biteRaftTimer >= biteRaftInterval)
            {
                // Subtracting the interval keeps the overshoot: with an interval of 1, a timer at
                // 1.02 carries 0.02 into the next bite.
                biteRaftTimer -= biteRaftInterval;
                WoodParticles();

                bool sharkBaitBeingAttacked = targetBlock is SharkBait;

                // Predicted before any damage is applied, so the shark can unparent before a
                // destroyed block takes it along.
                bool atZeroHealth = targetBlock.Health - biteRaftDamage <= 0;

                // Unparent before the block gets destroyed
                if (atZeroHealth)
                {
                    transform.SetParent(null);
                }

                // SharkBait
                if (sharkBaitBeingAttacked)
                {
                    targetBlock.Damage(biteRaftDamage);

                    if (atZeroHealth) // dive when i have destroyed the raft
                    {
                        biteBaitTimer = biteBaitCooldown;
                        ChangeState(SharkState.Dive);
                    }
                }
                else
                {
                    targetBlock.Damage(biteRaftDamage);

                    // The shark leaves after removing 100 health: a snapshot of 250 dives at 150
                    // or less, which is 20 bites at 5 damage each.
                    int resetCondition = initialRaftHealth - 100;
                    // If the block's MaxHealth has grown beyond the snapshot, both snapshot values
                    // are retaken and the 100-health budget restarts from the current health.
                    if (targetBlock.MaxHealth > initialRaftMaxHealth)
                    {
                        initialRaftMaxHealth = targetBlock.MaxHealth;
                        initialRaftHealth = targetBlock.Health;
                        resetCondition = initialRaftHealth - 100;
                    }

                    if (targetBlock.Health <= resetCondition)
                    {
                        // The last bite's health is sent before Dive clears targetBlock.
                        if (targetBlock != null)
                            if (targetBlock.Health > 0 && !sharkBaitBeingAttacked)
                                BlockCreator.UpdateHealthNetwork(targetBlock);
                        ChangeState(SharkState.Dive);
                        return;
                    }
                }

                // Bait health is not sent, and neither is the health of a block that has reached
                // zero.
                if (targetBlock != null)
                    if (targetBlock.Health > 0 && !sharkBaitBeingAttacked)
                        BlockCreator.UpdateHealthNetwork(targetBlock);
            }
        }

        // Update animation
        animator.SetBool("BitingRaft", bitingRaft);
    }

    /// <summary>
    /// Runs every host frame in every state, so the bait cooldown expires even while the shark is
    /// busy; the timer can end slightly below zero.
    /// </summary>
    private void BaitUpdate()
    {
        if (biteBaitTimer > 0)
        {
            biteBaitTimer -= Time.deltaTime;
        }
    }

    /// <summary>
    /// Arrival counts within 1.5 units; after a bait interruption the shark attacks, otherwise it
    /// picks PassiveWater for a swimming player and PassiveSurface for any other.
    /// </summary>
    private void DiveUpdate()
    {
        Debug.DrawLine(transform.position, targetPoint, Color.magenta);

        if (MoveTowards(targetPoint, 1.5f))
        {
            if (damagedDuringBait)
            {
                damagedDuringBait = false;
                ChangeState(SharkState.AttackPlayer);
                return;
            }

            if (targetToAttack == null)
                SetTargetToAttack();

            // If we can attack player, passive water and get player, else passive surface and find bait
            if (targetToAttack.Controller.controllerType == ControllerType.Water)
                ChangeState(SharkState.PassiveWater);
            else
                ChangeState(SharkState.PassiveSurface);
        }
    }

    /// <summary>
    /// Example: with timeUntilSink at 60, the corpse floats for 60 seconds of host frames before it
    /// sinks.
    /// </summary>
    private void DeadUpdate()
    {
        deadTimer += Time.deltaTime;
        if (deadTimer >= timeUntilSink)
            ChangeState(SharkState.DeadSink);
    }

    private void DeadSinkUpdate()
    {
        // Sinks at one unit per second, with no state changes until it passes the ocean bottom.
        transform.position += Vector3.down * Time.deltaTime;
        // Remove shark when he reached the ocean bottom
        if (transform.position.y < GameManager.OceanBottom)
        {
            // None stops all further updates on this shark before the replacement is requested.
            ChangeState(SharkState.None);

            Network_Host_Entities entities = ComponentManager<Network_Host_Entities>.Value;
            // Asks the host entity manager to spawn a new shark with fresh unique object and
            // behaviour indices.
            entities.StartCoroutine(entities.CreateShark(60f, Vector3.zero, SaveAndLoad.GetUniqueObjectIndex(),
                SaveAndLoad.GetUniqueObjectIndex(), NetworkUpdateManager.GetUniqueBehaviourIndex()));

            NetworkUpdateManager.SetBehaviourDead(this);
        }
    }

    /// <summary>
    /// Moves towards point with/without parent raft
    /// </summary>
    /// <param name="point"></param>
    /// <param name="reachedPointDistance"></param>
    /// <returns>True if reached</returns>
    private bool MoveTowards(Vector3 point, float reachedPointDistance = 3f)
    {
        // The shark always moves along its current forward vector and turns gradually, so tight
        // targets can need several passes; within the reach distance it neither moves nor turns.
        // On the host, turning animation is derived here, while other peers derive it in Update.
        float dist = Vector3.Distance(point, transform.position);

        // Target reached when within reachedPointDistance
        if (dist <= reachedPointDistance)
            return true;

        // Look at under water point
        Vector3 dir = point - transform.position;
        Quaternion lookRotation = Quaternion.LookRotation(dir);

        float previousY = transform.eulerAngles.y;
        float previousX = transform.eulerAngles.x;

        // Movement
        transform.position += (transform.forward * swimSpeed * Time.deltaTime); // CharacterController didn't work too great
        // The turn rate scales with rotationSpeed and the frame time, so a larger rotationSpeed
        // snaps toward the target faster.
        transform.rotation = Quaternion.Lerp(transform.rotation, lookRotation, Time.deltaTime * rotationSpeed);

        if (Dravelin_Network.IsHost)
            CalculateTurning(previousY, transform.eulerAngles.y, previousX, transform.eulerAngles.x);

        return false;
    }

    /// <summary>
    /// Returns the raft or bait block nearest by horizontal distance, or null if none qualify; on
    /// equal distances the earlier block in the list wins.
    /// </summary>
    private Block FindBlockToAttack()
    {
        float nearestDistance = float.MaxValue;
        Block nearestBlock = null;

        // iterate through all networkblocks
        List<Block> networkObjectBlocks = BlockCreator.GetPlacedBlocks();

        for (int i = 0; i < networkObjectBlocks.Count; i++)
        {
            Block networkBlock = networkObjectBlocks[i];
            if (networkBlock == null)
                continue;

            var uniqueIndex = networkBlock.buildableItem.UniqueIndex;
            // Only the two buildable indices checked here can become a target; every other block
            // is skipped.
            bool isSharkBait = uniqueIndex == 8; // blueprint shark bait
            bool isRaft = uniqueIndex == 2; // Raft block
            if (!isRaft && !isSharkBait)
                continue;

            Vector3 blockPos = networkBlock.transform.position;
            // Ignoring height difference makes blocks above and below the shark compare by
            // horizontal distance alone.
            blockPos.y = transform.position.y; // We set the y position to the sharks pos

            if (nearestBlock == null) // nearestBlock is null so set networkblock
            {
                nearestBlock = networkBlock;
                nearestDistance = Vector3.Distance(blockPos, transform.position);
            }
            else // Otherwise check if current block that we are itterating trough is closer than the current nearest raft block
            {
                float newDistance = Vector3.Distance(blockPos, transform.position);
                if (newDistance < nearestDistance)
                {
                    nearestDistance = newDistance;
                    nearestBlock = networkBlock;
                }
            }
        }

        return nearestBlock;
    }

    // Returns a point at a specific range below the water surface around the raft
    private Vector3 GetRandomSurfacePoint(float minRadius, float maxRadius)
    {
        // The water height is sampled at the shark's position, not at the chosen point.
        if (waterPoint == null)
            waterPoint = GetComponent<WaterPointGetter>();
        float height = waterPoint.GetWaterPoint(transform.position);

        Vector3 point = GetRandomPointInVisionAroundTarget(globalBuoyancyParent.position, minRadius, maxRadius);

        // Hits while swimming push the band 8 units down, and rough weather above 0.6 pushes it 3
        // units down.
        if (hitWhileSwimming)
            height -= 8;
        else if (WeatherManager.WeatherRoughness > 0.6f)
            height -= 3f;

        // The final y lies between height - 2 and height: with height 0, a point at y 1 becomes
        // -1, one at -5 becomes -2, and -1.5 is kept.
        if (point.y > height)
            point.y = height - 1f;
        else if (point.y < height - 2f)
            point.y = height - 2f;

        return point;
    }

    // Returns a point that's under the specified target in view distance
    private Vector3 GetRandomWaterPoint(float minRadius, float maxRadius, Transform originTarget)
    {
        // The point is picked around originTarget but compared with the water height at the
        // shark's position.
        if (waterPoint == null)
            waterPoint = GetComponent<WaterPointGetter>();
        float height = waterPoint.GetWaterPoint(transform.position);

        Vector3 point = new Vector3(0, height, 0);

        // Retries up to 100 times for a point below that height; if all of them fail, the last
        // candidate is kept even if it is above water.
        int safetyBreak = 0;
        do
        {
            safetyBreak++;
            point = GetRandomPointInVisionAroundTarget(originTarget.position, minRadius, maxRadius);
            if (safetyBreak >= 100)
            {
                Debug.Log("SAFETY BREAK, SHARK GetRandomWaterPointInVision");
                break;
            }
        }
        while (point.y >= height);

        // Keeps points at least 10 units above the ocean bottom.
        if (point.y < GameManager.OceanBottom + 10f)
            point.y = GameManager.OceanBottom + 10f;

        return point;
    }

    // Takes in target, returns new point near target that the shark has clear vision to
    private Vector3 GetRandomPointInVisionAroundTarget(Vector3 target, float minRadius, float maxRadius)
    {
        // Tries up to 100 random points around the target for one the shark can see without
        // obstruction; after 100 failures the last candidate is returned anyway.
        Vector3 point = Vector3.zero;
        int safetyBreak = 0;
        do
        {
            safetyBreak++;
            point = Helper.GetRandomPointAroundOrigin(target, minRadius, maxRadius);
            if (safetyBreak >= 100)
            {
                Debug.Log("SAFETY BREAK, SHARK GetRandomPointInVisionAroundTarget");
                break;
            }
        }
        while (!Helper.HasClearVision(transform.position, point, obstructionMask,
                                    float.PositiveInfinity));

        return point;
    }

    /// <summary>
    /// Returns the first visible bait in list order, not the nearest one.
    /// </summary>
    private SharkBait GetBaitInRange()
    {
        for (int i = 0; i < sharkBaitInWorld.Count; i++)
        {
            SharkBait bait = sharkBaitInWorld[i];

            if (bait == null)
            {
                // Removing a destroyed bait shifts the list down, so i is stepped back to avoid
                // skipping the next entry.
                sharkBaitInWorld.RemoveAt(i);
                i--;
                continue;
            }

            bool hasVision = Helper.HasClearVisionAndWithinRange(transform.position, bait.transform.position,
                                obstructionMask,
                                baitVisionRange, baitVisionRange);

            if (hasVision)
                return bait;
        }

        return null;
    }

    private bool CanSearchForBait()
    {
        return biteBaitTimer <= 0f;
    }

    /// <summary>
    /// Picks a living player: a swimmer always wins over a player on the ground, and among players
    /// with the same controller type the nearest wins. Ground A at 5 and water B at 20 picks B;
    /// water C at 10 then replaces B. The result is null when nobody qualifies.
    /// </summary>
    private void SetTargetToAttack()
    {
        float nearestPControllerDist = float.MaxValue;
        Network_Player nearestPController = null;

        foreach (KeyValuePair<CSteamID, Network_Player> user in network.remoteUsers)
        {
            var controller = user.Value.Controller;

            // Filter out dead players
            if (user.Value.PlayerScript.IsDead)
                continue;

            if (nearestPController == null)
            {
                nearestPController = user.Value;
                nearestPControllerDist = Vector3.Distance(transform.position, nearestPController.transform.position);
            }
            else
            {
                float currenPlayerDist = Vector3.Distance(transform.position, controller.transform.position);

                // Account for player in water & player on raft/island
                // Sharks attack player in water Over player on land/raft

                // The player were reviewing is the one in the water, thus were more interested in that one
                if (controller.controllerType == ControllerType.Water && nearestPController.Controller.controllerType == ControllerType.Ground)
                {
                    nearestPController = user.Value;
                    nearestPControllerDist = currenPlayerDist;
                }
                else
                {
                    // Use a normal check otherwise, between players alike: one on land never replaces one in the water
                    if (currenPlayerDist < nearestPControllerDist && controller.controllerType == nearestPController.Controller.controllerType)
                    {
                        nearestPController = user.Value;
                        nearestPControllerDist = currenPlayerDist;
                    }
                }
            }
        }

        targetToAttack = nearestPController;
    }

    #region Network
    private void TriggerAnimation(string name)
    {
        animator.SetTrigger(name);

        // The trigger name is recorded at most once, however often it fires.
        if (!networkAnimTriggers.Contains(name))
            networkAnimTriggers.Add(name);
    }

    /// <summary>
    /// Sets the TurnRightLeft and TurnUpDown animator floats from the per-frame change in yaw and
    /// pitch, easing each toward -1, 0 or 1.
    /// </summary>
    private void CalculateTurning(float previousY, float currentY, float previousX, float currentX)
    {
        int value = 0;
        float angleDiff = Mathf.Abs(currentY - previousY);

        // Host network will turn the shark, in this case turning angle is too low
        if (angleDiff < (Dravelin_Network.IsHost ? 3f : networkTurnAngleLimit.y))
            value = 0;
        else
        {
            // Wrap-around inverts the sign: from 359 to 1 degrees the difference is 358, so the
            // raw value -1 is flipped to 1, a small right turn.
            if (currentY > previousY)
                value = 1;
            else
                value = -1;

            // If angle is over 180, we want to turn the other way to make more sense.
            if (angleDiff >= 180f)
                value *= -1;
        }

        // Turn left, right, or none
        float oldLR_Value = animator.GetFloat("TurnRightLeft");
        // Turning is judged from the value before this lerp, so it lags one frame behind.
        animator.SetFloat("TurnRightLeft", Mathf.Lerp(oldLR_Value, value, Time.deltaTime * rotationSpeed));
        animator.SetBool("Turning", (oldLR_Value > 0.05f || oldLR_Value < -0.05f));

        // ############################################################################

        angleDiff = Mathf.Abs(currentX - previousX);

        // Host network will turn the shark, in this case turning angle is too low
        if (angleDiff < (Dravelin_Network.IsHost ? 2.25f : networkTurnAngleLimit.x))
            value = 0;
        else
        {
            // Signs are reversed compared with yaw, since a rising eulerAngles.x pitches the nose
            // down in Unity.
            if (currentX > previousX)
                value = -1;
            else
                value = 1;

            // If angle is over 180, we want to turn the other way to make more sense.
            if (angleDiff >= 180f)
                value *= -1;
        }

        // Turn up, down, or none
        float oldUD_Value = animator.GetFloat("TurnUpDown");
        animator.SetFloat("TurnUpDown", Mathf.Lerp(oldUD_Value, value, Time.deltaTime * rotationSpeed * 1.5f));  // Increase speed slightly for more natural recovery
        // The pitch change only sets Turning when the yaw change has not already set it.
        if (!animator.GetBool("Turning"))
            animator.SetBool("Turning", (oldUD_Value > 0.05f || oldUD_Value < -0.05f));
    }
    #endregion

    private void WoodParticles()
    {
        if (woodParticles != null)
            woodParticles.PlayParticles();
    }

    /// <summary>
    /// A Ground player who is airborne still counts as valid, and so does any swimmer not on the
    /// raft.
    /// </summary>
    private bool IsValidTarget(Network_Player target)
    {
        if (target == null)
            return false;

        if (target.PlayerScript.IsDead)
            return false;

        if (target.Controller.HasRaftAsParent)
        {
            return false;
        }

        if (target.Controller.controllerType == ControllerType.Ground
            && target.Controller.controller.isGrounded)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Clears hitWhileSwimming after the given delay, which OnDamageTaken sets to 20 seconds.
    /// </summary>
    private IEnumerator ResetHitWhileSwimming(float timeDelay)
    {
        yield return new WaitForSeconds(timeDelay);
        hitWhileSwimming = false;
    }

    // Animation
    public void Attack()
    {
        // Called from the attack animation, so the bite sound plays on every peer; damage and the
        // retreat are host-only.
        if (soundemitter_bitePlayer != null)
            soundemitter_bitePlayer.Play();

        if (targetToAttack == null)
            return;

        if (!Dravelin_Network.IsHost) // Network attack will take care of it
            return;

        // Deal attackPlayerDamage to player
        if (!hasBitten && !targetToAttack.Controller.HasRaftAsParent)
        {
            // Damage needs the bite still unspent, the player not on the raft, and the player
            // within bitePlayerRange at the moment of the animation event.
            float distance = Vector3.Distance(transform.position, targetToAttack.transform.position);
            if (distance <= bitePlayerRange)
            {
                Network_Entity playerEntity = targetToAttack.GetComponent<Network_Entity>();
                network.hostNetwork.DamageEntity(playerEntity, null, attackPlayerDamage, Vector3.zero, Vector3.zero, EntityType.Shark);
                if (playerEntity.IsDead)
                    AnalyticsHelper.CustomEvent(AnalyticsEvent.SHARK_KILLPLAYER);
            }
        }

        // The retreat point and the spent bite are set even when the bite missed, so
        // AttackPlayerUpdate swims away next.
        targetPoint = GetRandomWaterPoint(driveByDistance, driveByDistance, targetToAttack.transform);
        animator.ResetTrigger("Attack");
        hasBitten = true;
        canAttack = false;
    }

    public void Animation_Splash()
    {
        soundemitter_splash.Play();
        Debug.Log("SPLASH");
    }

    #region Serialize Network Interface

    /// <summary>
    /// Save data is built from this shark's current fields.
    /// </summary>
    public override RGD Serialize_Save()
    {
        return new RGD_Shark(RGDType.Entity_Shark, this);
    }

    public override void Serialize_Update()
    {
        // Packs this shark's current state into a Shark_Update message handed to AddMessage.
        AddMessage(new Message_Shark(Messages.Shark_Update, this, this));
    }

    /// <summary>
    /// Handles three message types: shark updates, removal of the behaviour and yield collection;
    /// anything else returns false.
    /// </summary>
    public override bool Deserialize(Message_NetworkBehaviour msg, CSteamID remoteID)
    {
        switch (msg.type)
        {
            case Messages.Shark_Update:
                Message_Shark msgShark = msg as Message_Shark;
                if (this != null)
                {
                    // Position and facing are taken before the DeadSink return below, so a sinking
                    // shark still follows the host.
                    networkPosition = msgShark.Position;
                    networkRotation = msgShark.ForwardDirection;

                    if (state == SharkState.DeadSink)
                        return false;

                    bitingBait = msgShark.bitingBait;

                    // On the switch into biting, the peer rebuilds the host's bite effects:
                    // splash, wood particles every biteRaftInterval, and the bite sound on the
                    // shark.
                    if (!bitingRaft && msgShark.anim_BitingRaft)
                    {
                        if (waterSplash != null)
                            waterSplash.PlayParticles();

                        if (!IsInvoking("WoodParticles"))
                            InvokeRepeating("WoodParticles", biteRaftInterval, biteRaftInterval);

                        // Attach soundemitter_biteRaft and start playing sound
                        soundemitter_idle.Stop();

                        PLAYBACK_STATE playbackState;
                        eventInstance_biteRaft.getPlaybackState(out playbackState);
                        if (playbackState != PLAYBACK_STATE.PLAYING)
                        {
                            RuntimeManager.AttachInstanceToGameObject(eventInstance_biteRaft, transform);
                            eventInstance_biteRaft.start();
                        }
                    }
                    else if (bitingRaft && !msgShark.anim_BitingRaft)
                    {
                        if (waterSplash != null)
                            waterSplash.StopParticles();

                        CancelInvoke("WoodParticles");

                        // Change eventInstance_biteRaft position to last shark position while still biting raft and play splash sound
                        soundemitter_idle.Play();
                        if (!msgShark.bitingBait)
                        {
                            ATTRIBUTES_3D attributes;
                            eventInstance_biteRaft.get3DAttributes(out attributes);
                            Vector3 soundPos = new Vector3(attributes.position.x, attributes.position.y, attributes.position.z) - globalBuoyancyParent.position;
                            RuntimeManager.AttachInstanceToGameObject(eventInstance_biteRaft, globalBuoyancyParent, soundPos); // Just parent it and not use Play_Cue because we need the localPosition
                        }
                        else  // Just set it to current transform position if shark is biting bait. Otherwise we have to calculate the local position when the bait is moving/shifting along
                        {
                            eventInstance_biteRaft.set3DAttributes(RuntimeUtils.To3DAttributes(transform.position));
                        }

                        eventInstance_biteRaft.triggerCue();
                    }

                    bitingRaft = msgShark.anim_BitingRaft;
                    animator.SetBool("BitingRaft", msgShark.anim_BitingRaft);

                    foreach (string trigger in msgShark.anim_triggers)
                    {
                        // A Dead trigger switches to Dead and clears the trigger list, and the
                        // rest of this update, including the triggers after it and parenting, is
                        // skipped.
                        if (trigger.Equals("Dead"))
                        {
                            ChangeState(SharkState.Dead);
                            networkAnimTriggers.Clear();
                            return false;
                        }
                        animator.SetTrigger(trigger);
                    }

                    // Parenting matches how Update lerps: a bait bite stays unparented in world
                    // space, and a raft bite is a child of the raft pivot and uses local position.
                    if (msgShark.bitingBait)
                        transform.SetParent(null);
                    else if (bitingRaft && transform.parent != globalBuoyancyParent)
                        transform.SetParent(globalBuoyancyParent);
                    else if (!bitingRaft && transform.parent != null)
                        transform.SetParent(null);
                }
                return false;

            case Messages.RemoveNetworkBehaviour:
                Destroy(gameObject);
                return true;

            case Messages.Shark_Yield:
                Message_NetworkBehaviour_SteamID msgYield = msg as Message_NetworkBehaviour_SteamID;

                // The sender is looked up by SteamID, and CollectYield only adds the item to the
                // inventory when that player is the local one.
                Network_Player yieldingPlayer = network.GetPlayerFromID(msgYield.SteamID);
                if (yieldingPlayer == null)
                    return false; // Cant find yield from unknown player

                return CollectYield(yieldingPlayer);
        }

        return false;
    }
    #endregion
}
