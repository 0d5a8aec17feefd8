/*
 * Moves a player through a CharacterController. For the local player it reads input each frame,
 * runs either the ground or the water routine, applies moveDirection and then snaps down slopes.
 * For remote players it lerps position and rotation toward the values stored by
 * SetNetworkProperties and derives the moving flag and footstep and swim sounds from that motion.
 * Camera height compared with the float component's previous Y sets the submersion state, which
 * can switch the controller to water mode. SwitchControllerType plays the transition effects, and
 * raft parenting makes positions relative to the raft pivot. Dead players are handled separately
 * through a short ground raycast.
 */
using FMODUnity;
using Sirenix.OdinInspector;
using System;
using UltimateWater;
using UnityEngine;


[RequireComponent(typeof(CharacterController))]
public class PersonController : MonoBehaviour
{
    /// <summary>
    /// Invoked when the local camera's submersion state changes, with Partial already turned into
    /// Full.
    /// </summary>
    public static Action<UltimateWater.SubmersionState> CameraSubmersionAction;
    SubmersionState submersionState;


    [TitleAttribute("Flags")]

    [Space(10)]
    public ControllerType controllerType;
    public bool moving;
    public bool sprinting;

    /// <summary>
    /// Length of the downward ray in SetGroundMaterial that picks the footstep material.
    /// </summary>
    [MinValue(0.01f)]
    public float groundRayLength;
    /// <summary>
    /// Length of the ray HandleSlopes casts down from half the controller height below the
    /// transform.
    /// </summary>
    public float downwardSlopeRayLength;

    public float submersionCameraOffset;

    /// <summary>
    /// Set when a grounded frame follows a fall faster than 4 units per second.
    /// </summary>
    [HideInInspector]
    public bool justLanded;


    [TitleAttribute("FMOD")]
    [EventRef][SerializeField] string eventRef_Jump = string.Empty;
    [EventRef][SerializeField] string eventRef_LandGround = string.Empty;
    [EventRef][SerializeField] string eventRef_LandWater = string.Empty;

    [SerializeField] StudioEventEmitter eventEmitter_footstep = null;
    [SerializeField] StudioEventEmitter eventEmitter_swim = null;

    [SerializeField] float stepDistance = 0.25f;
    [SerializeField] float swimStepDistance = 0.25f;

    /// <summary>
    /// Created from the event refs in Start and attached to the player, so the same jump and land
    /// instances are restarted each time.
    /// </summary>
    FMOD.Studio.EventInstance eventInstance_jump = default(FMOD.Studio.EventInstance);
    FMOD.Studio.EventInstance eventInstance_land = default(FMOD.Studio.EventInstance);

    /// <summary>
    /// Shared anchor for footstep and swim sounds. Footsteps store it in raft-local space while on
    /// the raft.
    /// </summary>
    Vector3 lastPlayedFootstepPos = new Vector3();

    UltimateWater.WaterCamera waterCamera;

    [HideInInspector]
    public CharacterController controller;

    [TitleAttribute("Movement settings")]

    [ReadOnly]
    public float yVelocity;
    /// <summary>
    /// True from a jump until ResetJump runs after jumpCooldown. It keeps HandleSlopes from pulling
    /// a rising player back down.
    /// </summary>
    [SerializeField] [ReadOnly]
    bool recentlyJumped = false;
    public float normalSpeed = 3.0F;
    public float sprintSpeed = 6.0F;
    public float swimSpeed = 2f;
    public float jumpSpeed = 8.0F;
    public float gravity = 20.0F;
    /// <summary>
    /// Rate at which leftover vertical velocity lerps toward zero in water.
    /// </summary>
    public float stopGravitySpeed = 5f; //when in water
    [SerializeField] float jumpCooldown = 0.3f;
    //the shortest distance until the player will go to the ground when using a downward raycast to detect a slope
    public float slopeMinDistance = 0.05f;

    /// <summary>
    /// Velocity in units per second, built by GroundControll or WaterControll and applied in Update
    /// scaled by deltaTime.
    /// </summary>
    Vector3 moveDirection = Vector3.zero;
    Transform camTransform;
    /// <summary>
    /// The GameManager's lockedPivot, used as the raft parent.
    /// </summary>
    Transform buoyancyTransform;

    [HideInInspector]
    public WaterFloatDravelin2 waterFloatDravelin;

    [TitleAttribute("Network settings")]

    public float network_movementLerpSpeed = 8f;
    public float network_rotationLerpSpeed = 10f;
    [LabelText("Min magnitute limit for moving flag")]
    public float moveMagLimit = 0.1f;
    /// <summary>
    /// Target for remote lerping. It is used as a local position while parented to the raft and as
    /// a world position otherwise.
    /// </summary>
    Vector3 networkPosition;
    float networkRotationY;
    float networkRotationX;
    Network_Player playerNetwork;

    /// <summary>
    /// True only when the direct parent is buoyancyTransform. A null parent returns false before
    /// any comparison.
    /// </summary>
    public bool HasRaftAsParent
    {
        get
        {
            if (transform == null || transform.parent == null)
            {
                return false;
            }
            return transform.parent == buoyancyTransform;
        }
    }

    // platforming

    public bool climbing = false;
    public bool crouching = false;
    public Transform ladder;

    public SubmersionState SubmersionState
    {
        get
        {
            return submersionState;
        }
    }

    /// <summary>
    /// Caches sibling components and the collider height before any Start runs. The
    /// CharacterController is guaranteed by RequireComponent.
    /// </summary>
    void Awake()
    {
        playerNetwork = GetComponent<Network_Player>();
        waterFloatDravelin = GetComponent<WaterFloatDravelin2>();
        controller = GetComponent<CharacterController>();
        originalControllerColliderHeight = controller.height;
    }

    void Start()
    {
        camTransform = playerNetwork.CameraTransform;

        // lockedPivot stays null without a GameManager. SetCorrectGroundParent retries the lookup
        // later.
        if (SingletonGeneric<GameManager>.Singleton != null)
            buoyancyTransform = SingletonGeneric<GameManager>.Singleton.lockedPivot;
        
        waterCamera = playerNetwork.CameraTransform.GetComponent<UltimateWater.WaterCamera>();

        // Only the local player hides and locks the cursor.
        if (playerNetwork.IsLocalPlayer)
            Helper.SetCursorVisibleAndLockState(false, CursorLockMode.Locked);

        eventInstance_jump = RuntimeManager.CreateInstance(eventRef_Jump);
        eventInstance_land = RuntimeManager.CreateInstance(eventRef_LandGround);
        // Attaching the sounds with an offset of -up makes the 3D sounds follow the player's feet.
        RuntimeManager.AttachInstanceToGameObject(eventInstance_land, transform, -Vector3.up,false);
        RuntimeManager.AttachInstanceToGameObject(eventInstance_jump, transform, -Vector3.up,false);

        // Seeds the footstep anchor so the first step is measured from the spawn point.
        lastPlayedFootstepPos = transform.position;
    }

    void Update()
    {
        if (playerNetwork.IsLocalPlayer)
        {
            // Camera Y above the float script's PrevYPos means None, and at or below means Full.
            // Because the two tests are complementary, exactly one call happens per frame.
            float prevYPos = waterFloatDravelin.PrevYPos;
            float curPos = playerNetwork.Camera.transform.position.y;

            if (curPos > prevYPos)
            {
                // Switching the controller type is allowed unless cheats are on and the flight
                // camera is enabled.
                CameraSubmersionChanged(SubmersionState.None, !GameManager.UseCheats || !playerNetwork.flightCamera.enabled);
            }
            if (curPos <= prevYPos)
            {
                CameraSubmersionChanged(SubmersionState.Full, !GameManager.UseCheats || !playerNetwork.flightCamera.enabled);
            }
            if(!playerNetwork.PlayerScript.IsDead)
            {
                if (controllerType == ControllerType.Ground)
                    GroundControll();
                else if (controllerType == ControllerType.Water)
                    WaterControll();

                // moveDirection is per second, so it is scaled by deltaTime. HandleSlopes runs
                // after the move so it sees this frame's isGrounded.
                controller.Move(moveDirection * Time.deltaTime);
                HandleSlopes();
            }
        }
        else
        {
            // Remembers the position so the movement this frame can be measured after lerping.
            Vector3 lastPosition = transform.position;
            // Lerps only while awake, alive and not seated, and only when a bed component exists.
            if (playerNetwork.BedComponent != null && !playerNetwork.BedComponent.Sleeping && !playerNetwork.PlayerScript.IsDead && playerNetwork.PlayerNetworkManager.currentChair == null)
            {
                // LerpAngle takes the short way around 360 degrees, so 350 toward 10 passes
                // through 0.
                float fixedRotation = Mathf.LerpAngle(transform.eulerAngles.y, networkRotationY, Time.deltaTime * network_rotationLerpSpeed);
                transform.eulerAngles = new Vector3(transform.eulerAngles.x, fixedRotation, transform.eulerAngles.z);

                // Pivot pitch is followed only while swimming, where movement follows the camera's
                // pitch.
                if (this.controllerType == ControllerType.Water)
                {
                    Vector3 euler = playerNetwork.playerPivot.eulerAngles;
                    euler.x = Mathf.LerpAngle(euler.x, networkRotationX, Time.deltaTime * network_rotationLerpSpeed);
                    playerNetwork.playerPivot.eulerAngles = euler;
                }

                //fixes rubberbanding by if you are on a raft lerp against its position instead of the world position
                if (HasRaftAsParent)
                {
                    // Lerping in raft-local space keeps a remote player riding a moving raft from
                    // lagging behind it.
                    transform.localPosition = Vector3.Lerp(transform.localPosition, networkPosition, Time.deltaTime * network_movementLerpSpeed);
                }
                else
                    transform.position = Vector3.Lerp(transform.position, networkPosition, Time.deltaTime * network_movementLerpSpeed);
            }

            // Clears vertical animation velocity whenever the remote controller is grounded.
            if (controller.isGrounded)
            {
                this.playerNetwork.Animator.animTargetVelocity.y = 0;
                this.playerNetwork.Animator.anim.SetFloat("VelocityY", 0f);
            }

            float distanceCoveredSinceLastFrame = (transform.position - lastPosition).magnitude;

            // Uses per-frame distance. At 60 frames per second with moveMagLimit 0.1, more than 6
            // units per second counts as moving.
            moving = (distanceCoveredSinceLastFrame > moveMagLimit);

            SetGroundMaterial();

            HandleFootstepSound();
            HandleSwimSound();
        }

        // disable controller and floatScript if dead
        if(playerNetwork.PlayerScript.IsDead)
        {
            // Runs for local and remote players alike. The ray reaches only 1 unit down.
            RaycastHit hit;
            bool groundCheckBool = UnityEngine.Physics.Raycast(transform.position, UnityEngine.Vector3.down, out hit, 1f, LayerMasks.MASK_GroundMask, QueryTriggerInteraction.Ignore);
            if (groundCheckBool)
            {
                // Dead on ground: floating stops, the player is parented to buoyancyTransform
                // whatever was hit, and the controller is disabled.
                waterFloatDravelin.setToSurface = false;
                if (!HasRaftAsParent)
                {
                    transform.SetParent(buoyancyTransform);
                }
                controller.enabled = false;
                yVelocity = 0;
            }
            else
            {
                // With no ground below, the player is unparented and floats up only when in water
                // mode and not killed under water.
                if (transform.parent != null)
                {
                    transform.SetParent(null);
                }
                waterFloatDravelin.setToSurface = controllerType == ControllerType.Water && !playerNetwork.PlayerScript.diedUnderWater;
                // Otherwise a dead player falls under gravity, unless they died under water, in
                // which case they are frozen.
                if (!waterFloatDravelin.setToSurface && !playerNetwork.PlayerScript.diedUnderWater)
                {
                    controller.enabled = true;
                    yVelocity -= gravity * Time.deltaTime;
                    controller.Move(Vector3.up * yVelocity * Time.deltaTime);
                }
                else
                {
                    controller.enabled = false;
                    yVelocity = 0;
                }
            }
            playerNetwork.Animator.anim.SetBool("InWater", controllerType == ControllerType.Water);
            playerNetwork.Animator.anim.SetBool("InAir", !groundCheckBool);
        }

        // Runs every frame for local and remote players.
        HandleRotationOfPlayer();
    }

    /// <summary>
    /// Stops and releases the FMOD instances created in Start.
    /// </summary>
    private void OnDestroy()
    {
        eventInstance_jump.stopReleaseClear(FMOD.Studio.STOP_MODE.IMMEDIATE);
        eventInstance_land.stopReleaseClear(FMOD.Studio.STOP_MODE.IMMEDIATE);
    }

    /// <summary>
    /// Fires every physics step inside a Ladder trigger. OnTriggerExit clears it.
    /// </summary>
    void OnTriggerStay(Collider other)
    {
        if (other.tag == "Ladder")
        {
            climbing = true;
            ladder = other.transform;
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.tag == "Ladder")
        {
            climbing = false;
            ladder = null;
        }
    }

    public void SubmersionChanged()
    {

    }
    /// <summary>
    /// Acts only for the local player. Partial is stored as Full, and the action fires only when
    /// the incoming state differs from the stored one. Nothing here switches back to ground;
    /// WaterControll does that.
    /// </summary>
    public void CameraSubmersionChanged(SubmersionState state, bool setControllerType)
    {
        if (!playerNetwork.IsLocalPlayer)
            return;
        if (submersionState != state)
        {
            if (state == SubmersionState.Partial)
            {
                state = SubmersionState.Full;
            }
            submersionState = state;
            if (CameraSubmersionAction != null)
            {
                CameraSubmersionAction(submersionState);
            }
        }

        if (!setControllerType)
            return;

        // Full requests water mode on every call. SwitchControllerType returns at once when the
        // type is already water.
        switch (submersionState)
        {
            case SubmersionState.None:
                break;
            case SubmersionState.Partial:
                break;
            case SubmersionState.Full:
                SwitchControllerType(ControllerType.Water);
                break;
        }
    }

    /// <summary>
    /// Applies a remote player's update: animation speed, lerp targets, controller type, raft
    /// parenting and jump or landing sounds.
    /// </summary>
    public void SetNetworkProperties(Message_Player_Update msg)
    {
        if (playerNetwork.Animator != null)
        {
            // MoveSpeed is set to either 1 or 0, never in between.
            if (msg.animVelocityX != 0 || msg.animVelocityZ != 0)
                playerNetwork.Animator.anim.SetFloat("MoveSpeed", 1f);
            else
                playerNetwork.Animator.anim.SetFloat("MoveSpeed", 0f);
        }

        networkPosition = new Vector3(msg.posX, msg.posY, msg.posZ);
        networkRotationX = msg.rotX;
        networkRotationY = msg.rotY;

        if (controllerType != msg.controllerType)
        {
            SwitchControllerType(msg.controllerType);
        }

        // Parenting mirrors the sender's raft flag unless the player is dead, since Update handles
        // parenting for dead players.
        if (!playerNetwork.PlayerScript.IsDead)
        {
            if (msg.raftAsParent && transform.parent != buoyancyTransform)
            {
                transform.SetParent(buoyancyTransform);
            }
            else if (!msg.raftAsParent && transform.parent == buoyancyTransform)
            {
                transform.SetParent(null);
            }
        }

        // A Jump trigger plays the jump sound only while this remote player is in ground mode.
        if (controllerType == ControllerType.Ground)
        {
            for (int i = 0; i < msg.anim_triggers.Length; i++)
            {
                if (msg.anim_triggers[i] == "Jump")
                {
                    // play jump sound
                    RuntimeManager.PlayOneShot(eventRef_Jump, transform.position);
                }
            }
        }


        if (msg.justLanded)
        {
            // play land sound
            eventInstance_land.start();
        }
    }

    /// <summary>
    /// Replaces only the lerp target. Update moves toward it gradually.
    /// </summary>
    public void SetNetworkPosition(Vector3 position)
    {
        networkPosition = position;
    }


    /// <summary>
    /// Stepping onto a downward slope briefly ungrounds the controller. Snapping down by the ray's
    /// hit distance keeps the player on the slope instead of in the air.
    /// </summary>
    void HandleSlopes()
    {
        if(this.controllerType == ControllerType.Ground && !climbing && !controller.isGrounded && !recentlyJumped)
        {
            RaycastHit hit;
            Vector3 raystartPos = transform.position - Vector3.up * (controller.height / 2f);
            bool raycastBool = UnityEngine.Physics.Raycast(raystartPos, UnityEngine.Vector3.down, out hit, downwardSlopeRayLength, LayerMasks.MASK_GroundMask, QueryTriggerInteraction.Ignore);
            Debug.DrawRay(raystartPos, Vector3.down * downwardSlopeRayLength, !raycastBool ? Color.yellow : Color.red);
            // Example: with slopeMinDistance 0.05, a hit at 0.2 moves the player down 0.2, while a
            // hit at 0.03 does nothing.
            if (raycastBool && hit.distance >= slopeMinDistance)
            {
                controller.Move(Vector3.down * hit.distance);
            }
        }
    }


    // SETUP / LOGIC

    void HandleRotationOfPlayer()
    {
        // Remote players keep only yaw, with local pitch and roll zeroed.
        if (!playerNetwork.IsLocalPlayer)
        {
            this.transform.localEulerAngles = new Vector3(0, transform.localEulerAngles.y, 0);
        }
        else
        {
            if (controllerType == ControllerType.Ground)
            {
                // Aiming a placeable flattens the local angles. Otherwise the world angles are
                // flattened unless the player is being carried or the local player is dead.
                if (playerNetwork.BlockCreator.aimingWithPlaceable)
                    this.transform.localEulerAngles = new Vector3(0, transform.localEulerAngles.y, 0);
                else
                {
                    if (!playerNetwork.RessurectComponent.BeingCarried && !Player.LocalPlayerIsDead)
                        this.transform.eulerAngles = new Vector3(0, transform.eulerAngles.y, 0);
                }
            }
        }
    }


    /// <summary>
    /// Runs each local frame in ground mode. It fixes the parent and material, builds moveDirection
    /// from input, gravity and jumping, and then drives the animation, camera bob and footsteps.
    /// </summary>
    void GroundControll()
    {
        SetCorrectGroundParent();
        SetGroundMaterial();

        if(climbing)
        {
            // Unity reports a destroyed ladder object as null, so climbing is cleared here as
            // well.
            if(ladder == null)
            {
                climbing = false;
            }
        }

        sprinting = MyInput.GetButton("Sprint");
        Vector3 walkDir = new Vector3(MyInput.GetAxis("Strafe"), 0.0f, MyInput.GetAxis("Walk"));

        moving = walkDir != Vector3.zero;

        // Walking is relative to the body. Climbing is relative to the camera, so looking up or
        // down moves along the ladder.
        if (!climbing)
        {
            moveDirection = transform.right * walkDir.x + transform.forward * walkDir.z;
        }
        else
        {
            moveDirection = camTransform.forward.normalized * walkDir.z + camTransform.right * walkDir.x;
        }

        // A landing counts when the player falls faster than 4 units per second. With gravity 20
        // that takes 0.2 s of falling.
        if (controller.isGrounded && !climbing)
        {
            if(this.yVelocity < -4f)
            {
                // playing landing sound
                eventInstance_land.start();

                justLanded = true;
            }

            // Resetting every grounded frame keeps gravity from building up while standing.
            yVelocity = 0f;

            if (MyInput.GetButton("Jump"))
            {
                recentlyJumped = true;
                playerNetwork.Animator.SetAnimation(PlayerAnimation.Trigger_Jump);
                // Cancelling first restarts the cooldown timer, so only one ResetJump is pending.
                CancelInvoke("ResetJump");
                Invoke("ResetJump", jumpCooldown);
                yVelocity = jumpSpeed;
                eventInstance_jump.start();
            }
        }
        else
        {
            // With jumpSpeed 8 and gravity 20, a jump peaks after 0.4 s.
            yVelocity -=  gravity * Time.deltaTime;
        }

        if (climbing)
        {
            yVelocity = 0;
        }

        // Converts 0 to 360 degrees into a signed angle, so 350 becomes -10.
        float camYRot = camTransform.eulerAngles.x > 180 ? -(360f - camTransform.eulerAngles.x) : camTransform.eulerAngles.x;

        Vector4 animVel = Vector4.zero;
        // Strafe is mirrored while walking backwards for the animation blend.
        animVel.x = walkDir.z < 0f ? -walkDir.x : walkDir.x;
        animVel.y = yVelocity;
        animVel.z = walkDir.z;
        animVel.w = Helper.MapValue(playerNetwork.PlayerScript.mouseLookYScript.minimumY, playerNetwork.PlayerScript.mouseLookYScript.maximumY, camYRot, -1f, 1f);
        if(Stat_WellBeing.Factor == WellBeing.Bad)
        {
            // Bad well-being halves every animation velocity component.
            animVel *= 0.5f;
        }
        this.playerNetwork.Animator.anim.SetBool("InAir", !controller.isGrounded);
        this.playerNetwork.Animator.SetAnimVelocity(animVel);
        this.playerNetwork.Animator.anim.SetFloat("MoveSpeed", walkDir.x != 0f || walkDir.z != 0f ? 1f : 0f);
        float speed = sprinting ? sprintSpeed : normalSpeed;
        // Bad well-being replaces both walk and sprint speed with the reduced normal speed.
        if(Stat_WellBeing.Factor == WellBeing.Bad)
        {
            speed = this.normalSpeed * Stat_WellBeing.groundSpeedMultiplier;
        }

        // Forward or back input on a ladder sets y to 1, unless the camera-based direction already
        // points below -0.5. In that case the player moves down.
        if (climbing && moving)
        {
            if (moveDirection.y >= -0.5f)
            {
                if (walkDir.z != 0f)
                {
                    moveDirection.y = 1f;
                }
            }
        }

        // Normalising before scaling keeps diagonals from being faster: input (1,0,1) at
        // normalSpeed 3 gives 3 units per second. yVelocity is added afterwards so it is not
        // normalised.
        moveDirection.Normalize();
        moveDirection *= speed;

        float bobSpeed = 0f;
        // Idle bob speed is 0.15. Sprinting uses the speed ratio, which is 6/3 = 2 with the
        // defaults.
        if (walkDir == Vector3.zero)
        {
            bobSpeed = 0.15f;
        }
        else
        {
            bobSpeed = sprinting ? sprintSpeed / normalSpeed : 1f;
            if(Stat_WellBeing.Factor == WellBeing.Bad)
            {
                bobSpeed *= Stat_WellBeing.groundSpeedMultiplier;
            }
        }
        playerNetwork.cameraBobAnimator.SetFloat("Speed", bobSpeed);


        if (!climbing)
        {
            // While climbing, the normalised y from the ladder step is kept instead of gravity.
            moveDirection.y = yVelocity;
        }

        HandleFootstepSound();
    }


    /// <summary>
    /// Runs each local frame in water mode. Movement follows the camera, leftover vertical speed
    /// decays, Jump rises and LeftControl dives, and the routine switches back to ground when the
    /// head is out of the water.
    /// </summary>
    void WaterControll()
    {
        Vector3 walkDir = new Vector3(MyInput.GetAxis("Strafe"), 0.0f, MyInput.GetAxis("Walk"));

        moving = walkDir != Vector3.zero;

        moveDirection = camTransform.forward.normalized * walkDir.z + camTransform.right * walkDir.x;

        // Leftover speed, such as from falling into the water, decays. With stopGravitySpeed 5 at
        // 60 frames per second, about 92% remains each frame, and it snaps to zero under 0.1.
        // Rising with Jump waits until it reaches zero.
        if (yVelocity != 0)
        {
            yVelocity = Mathf.Lerp(yVelocity, 0f, Time.deltaTime * stopGravitySpeed);
            if (Mathf.Abs(yVelocity) <= 0.1f)
            {
                yVelocity = 0f;
            }
        }
        else if (MyInput.GetButton("Jump") && SubmersionState != SubmersionState.None)
        {
            moveDirection.y = 1f;
            moving = true;
        }

        if(MyInput.GetButton("LeftControl"))
        {
            moveDirection.y = -1f;
            moving = true;
        }

        // With the head above water, touching ground or pressing Jump this frame returns the
        // player to ground mode. The jump uses 1.25 times jumpSpeed, so 8 gives 10.
        if (this.SubmersionState == SubmersionState.None)
        {
            if (controller.isGrounded)
            {
                this.SwitchControllerType(ControllerType.Ground);
            }
            else
            if (MyInput.GetButtonDown("Jump"))
            {
                this.SwitchControllerType(ControllerType.Ground);
                yVelocity = jumpSpeed * 1.25f;
            }
            // At the surface, upward or slight downward y is flattened so only a real dive leaves
            // the surface.
            if (moveDirection.y > -0.5f)
            {
                moveDirection.y = 0;
            }
        }

        // Floats to the surface only in water mode, with the head out, not diving and with no
        // leftover vertical speed.
        waterFloatDravelin.setToSurface = controllerType == ControllerType.Water && SubmersionState == SubmersionState.None && moveDirection.y >= 0f && yVelocity == 0f;
        playerNetwork.Animator.SetAnimVelocity(new Vector3(walkDir.x, 0, walkDir.z));

        float speed = swimSpeed;
        if (Stat_WellBeing.Factor == WellBeing.Bad)
        {
            speed = this.swimSpeed * Stat_WellBeing.swimSpeedMultiplier;
        }

        moveDirection.Normalize();
        moveDirection *= speed;
        float bobSpeed = 0f;
        // Bob speed is 0.5 while moving and 1 while idle.
        if (moving)
        {
            bobSpeed = 0.5f;
        }
        else
        {
            bobSpeed = 1f;
            if (Stat_WellBeing.Factor == WellBeing.Bad)
            {
                bobSpeed *= Stat_WellBeing.swimSpeedMultiplier;
            }
        }

        playerNetwork.cameraBobAnimator.SetFloat("Speed", bobSpeed);

        // Leftover vertical speed overrides the normalised y. After a jump out of the water,
        // GroundControll keeps using the same yVelocity.
        if (yVelocity != 0f)
        {
            moveDirection.y = yVelocity;
        }

        HandleSwimSound();
    }

    /// <summary>
    /// A 0.5 radius sphere is cast far downward. Raft ground below parents the player to the raft
    /// pivot; non-raft ground, or nothing below while airborne, unparents them.
    /// </summary>
    public void SetCorrectGroundParent()
    {
        if (buoyancyTransform == null && SingletonGeneric<GameManager>.Singleton != null)
            buoyancyTransform = SingletonGeneric<GameManager>.Singleton.lockedPivot;
        
        RaycastHit hit;
        bool onNonRaftGround = false;
        bool groundCheckBool = UnityEngine.Physics.SphereCast(transform.position, 0.5f, UnityEngine.Vector3.down, out hit, 100f + BlockCreator.MaxHeight, LayerMasks.MASK_GroundMask, QueryTriggerInteraction.Ignore);
        if (groundCheckBool)
        {
            onNonRaftGround = Helper.ObjectIsOnLayer(hit.transform.gameObject, LayerMasks.MASK_GroundMask_NonRaft);
            if (!onNonRaftGround)
            {
                if (transform.parent == null || !HasRaftAsParent)
                {
                    transform.SetParent(buoyancyTransform);
                    return;
                }
            }

        }
        if ((!groundCheckBool && !controller.isGrounded && transform.parent != null) || groundCheckBool && onNonRaftGround)
        {
            transform.SetParent(null);

        }
    }

    /// <summary>
    /// Sets parameter 1 over raft ground and 2 over non-raft ground on the footstep emitter and the
    /// jump and land instances. No hit keeps the last value.
    /// </summary>
    void SetGroundMaterial()
    {
        RaycastHit hit;
        bool groundCheckBool = UnityEngine.Physics.Raycast(transform.position, UnityEngine.Vector3.down, out hit, groundRayLength, LayerMasks.MASK_GroundMask, QueryTriggerInteraction.Ignore);
        if (groundCheckBool)
        {
            var onNonRaftGround = Helper.ObjectIsOnLayer(hit.transform.gameObject, LayerMasks.MASK_GroundMask_NonRaft);
            var value = onNonRaftGround ? 2 : 1;
            eventEmitter_footstep.SetParameter("material", value);
            eventInstance_jump.setParameterValue("material", value);
            eventInstance_land.setParameterValue("material", value);
        }
    }

    /// <summary>
    /// Called by name through Invoke in GroundControll.
    /// </summary>
    void ResetJump()
    {
        recentlyJumped = false;
    }

    /// <summary>
    /// Recorded in Awake from the controller's starting height.
    /// </summary>
    float originalControllerColliderHeight;
    /// <summary>
    /// Ignored when the type is unchanged or the player is being carried. The type is assigned
    /// last, so the early returns, including refusing water while on the raft, leave controllerType
    /// as it was.
    /// </summary>
    public void SwitchControllerType(ControllerType newType)
    {
        if (newType == controllerType)
            return;
        if (playerNetwork.RessurectComponent.BeingCarried)
            return;

        switch (newType)
        {
            case ControllerType.Ground:
                waterFloatDravelin.setToSurface = false;
                
                if (playerNetwork.IsLocalPlayer)
                {
                    playerNetwork.cameraBobAnimator.SetBool("InWater", false);
                }
                
                playerNetwork.Animator.anim.SetBool("InWater", false);
                
                if (!playerNetwork.IsLocalPlayer)
                {
                    Vector3 playerPivotEuler = playerNetwork.playerPivot.eulerAngles;
                    playerPivotEuler.x = 0;
                    playerNetwork.playerPivot.eulerAngles = playerPivotEuler;
                }
                RuntimeManager.PlayOneShot(eventRef_LandWater, transform.position);
                if (!playerNetwork.IsLocalPlayer) ParticleManager.PlaySystem("WaterSplash_Player", transform.position);
                break;
            case ControllerType.Water:
                if (HasRaftAsParent) return;

                if (playerNetwork.IsLocalPlayer)
                {
                    playerNetwork.cameraBobAnimator.SetBool("InWater", true);
                }
                playerNetwork.Animator.anim.SetBool("InWater", true);
                playerNetwork.Animator.anim.SetBool("InAir", false);
                RuntimeManager.PlayOneShot(eventRef_LandWater, transform.position);
                if (!playerNetwork.IsLocalPlayer) ParticleManager.PlaySystem("WaterSplash_Player", transform.position);
                break;
            default:
                break;
        }

        this.controllerType = newType;
    }
    
    // will play the sounds at certain distances walked
    private void HandleFootstepSound()
    {
        // Only grounded ground movement plays footsteps. While idle, the anchor follows the player
        // so the first step after stopping needs a full stepDistance.
        if (controllerType != ControllerType.Ground)
            return;

        if (!controller.isGrounded)
            return;

        // Raft-local positions keep raft drift from counting as steps.
        var usingLocalPosition = HasRaftAsParent;
        if (!moving)
        {
            lastPlayedFootstepPos = usingLocalPosition ? transform.localPosition : transform.position;
            return;
        }
        Vector3 pos = usingLocalPosition ? transform.localPosition : transform.position;
        // Copying the anchor's y makes the distance horizontal. At 3 units per second with
        // stepDistance 0.25, a step plays about every 0.083 s.
        pos.y = this.lastPlayedFootstepPos.y;
        float distanceCoveredSinceLastFrame = Vector3.Distance(lastPlayedFootstepPos, pos);
     
        if (distanceCoveredSinceLastFrame >= stepDistance)
        {
            lastPlayedFootstepPos = usingLocalPosition ? transform.localPosition : transform.position;
            eventEmitter_footstep.Play();
        }
    }

    /// <summary>
    /// Uses world positions and full 3D distance, including vertical swimming. It shares the anchor
    /// with footsteps.
    /// </summary>
    private void HandleSwimSound()
    {
        if (controllerType != ControllerType.Water)
            return;

        if(!moving)
        {
            lastPlayedFootstepPos = transform.position;
            return;
        }
        Vector3 pos = transform.position;
        float distanceCoveredSinceLastFrame = Vector3.Distance(lastPlayedFootstepPos, pos);

        if (distanceCoveredSinceLastFrame >= swimStepDistance)
        {
            lastPlayedFootstepPos = transform.position;
            eventEmitter_swim.Play();
        }
    }
}
