/*
 * Drives the player raft. On the host, a rigidbody is pushed by open sails or pulled back toward
 * its anchors and capped in speed, and the visible transform eases after it. On other machines,
 * the transform eases toward position and yaw received from the network, with height taken from
 * Buoyancy. A list of anchor transforms decides between sailing and holding position. The raft
 * also registers itself as the shared instance and applies world-origin shifts to the raft, water
 * and follow parent. It feeds speed, roughness, raft size and listener placement to an idle sound
 * emitter.
 */
using System;
using System.Collections.Generic;
using FMODUnity;
using Sirenix.OdinInspector;
using UnityEngine;

public class Raft : MonoBehaviour
{
    #region PRIVATE_FIELDS
    
    [TitleAttribute("Rigidbody to move")] [UnityEngine.SerializeField]
    private Rigidbody body;

    [TitleAttribute("Buoyancy reference")] [UnityEngine.SerializeField]
    private Buoyancy buoyancy;
    
    
    
    [SerializeField]
    private StudioEventEmitter eventEmitter_idle;

    /// <summary>
    /// Force scale for sailing; eased by ControlSpeed in the host's Update and read in FixedUpdate.
    /// </summary>
    [ReadOnly] private float speed;

    #region NETWORK

    /// <summary>
    /// networkPosition, networkYRot and networkVelocity are written by SetNetworkProperties and
    /// read only on clients.
    /// </summary>
    private Dravelin_Network network;
    private Vector3 networkPosition;
    private float networkYRot;
    private float networkVelocity;
    private Network_Player localPlayer;
    /// <summary>
    /// Body position from the last step, used to derive the static direction.
    /// </summary>
    private Vector3 previousPosition;
    
    #endregion
    #endregion

    #region PUBLIC_FIELDS

    public Vector3 moveDirection;

    [TitleAttribute("Velocity limit to pass in order to count as moving")] public float velocityLimit = 1.5f;

    [Space(10)]
    public float maxVelocity = 5f;
    public float constantSpeed = 1.5f;
    public float accelerationSpeed = 2f;
    public float deAccelerationSpeed = 1f;

    

    [SerializeField] private float networkLerpSpeed = 5f;
    [SerializeField] private float maxDistanceFromAnchorPoint = 5f;

    //Sound
    [Title("FMOD")]
    [SerializeField] [EventRef]
    private string eventRef_anchored = String.Empty;
    
    #endregion

    #region PROPERTIES

    /// <summary>
    /// Any anchor, including the raft's own transform added in Creative mode, stops sail force and
    /// enables the pull toward the anchors.
    /// </summary>
    public bool IsAnchored => anchors.Count >= 1;
    public Vector3 Velocity => body.velocity;
    public Vector3 VelocityDirection => body.transform.InverseTransformDirection(Velocity);

    /// <summary>
    /// Average of all anchor positions with height dropped: anchors at (0,3,0) and (10,1,4) give
    /// (5,0,2). With no anchors it returns the raft position unflattened, but FixedUpdate reads it
    /// only while anchored.
    /// </summary>
    private Vector3 AnchorPosition
    {
        get
        {
            if (!IsAnchored)
                return transform.position;

            Vector3 added = Vector3.zero;

            foreach (Transform anchor in anchors)
            {
                Vector3 anchorPostion = anchor.transform.position;
                anchorPostion.y = 0;
                added += anchorPostion;
            }

            return added / anchors.Count;
        }
    }

    public bool Moving
    {
        get
        {
            // The host, or a raft with no network, compares the body's squared speed against
            // velocityLimit; clients use the velocity value from the last raft message.
            if (network == null || Dravelin_Network.IsHost)
            {
                return Velocity.sqrMagnitude > velocityLimit;
            }

            return networkVelocity > velocityLimit;
        }
    }

    /// <summary>
    /// Flat movement direction shared statically and refreshed each Update.
    /// </summary>
    public static Vector3 direction = new Vector3(0, 0, 1);

    #endregion

    #region MONOBEHAVIOUR

    #region 1. AWAKE

    private void Awake()
    {
        // Registers this raft as the shared instance that others fetch through ComponentManager.
        ComponentManager<Raft>.Value = this;
    }

    #endregion

    #region 2. START

    private void Start()
    {
        WorldManager.OnWorldOriginShiftEvent += OnWorldShift;
        network = ComponentManager<Dravelin_Network>.Value;
        // This may be null this early; Update retries until the local player exists.
        localPlayer = network.GetLocalPlayer();

        BlockCreator.PlaceBlockCallStack += BlockCreator_PlaceBlockCallStack;
        
        eventEmitter_idle.Play();

        if (GameManager.GameMode == GameMode.Creative)
            AddAnchor(transform, false);
    }
    
    /// <summary>
    /// The raft size parameter grows with foundations: 125 foundations give 0.5, 250 give 1, and
    /// larger rafts go above 1.
    /// </summary>
    private void BlockCreator_PlaceBlockCallStack(Block block, Network_Player playerNetwork, bool replicating)
    {
        //idleloop size
        eventEmitter_idle.SetParameter("size", ((float) BlockCreator.FoundationCount)/250);
    }
    
    

    #endregion


    #region 3. ON DESTROY

    private void OnDestroy()
    {
        eventEmitter_idle.Stop();
        WorldManager.OnWorldOriginShiftEvent -= OnWorldShift;
        BlockCreator.PlaceBlockCallStack -= BlockCreator_PlaceBlockCallStack;
    }

    #endregion

    #region 4. UPDATE

    private void Update()
    {
        
        // previousPosition is recorded at the end of the host's FixedUpdate, and on clients before
        // the body follows the network pose below.
        direction = ((body.transform.position - previousPosition)).normalized;
        // y is zeroed after normalizing, so vertical movement shortens the vector: a step of
        // (0,0.1,0.1) becomes (0,0,0.71).
        direction.y = 0;

        if (!Dravelin_Network.IsHost)
        {
            Vector3 networkPositionLerped =
                Vector3.Lerp(transform.position, networkPosition, Time.deltaTime * networkLerpSpeed);

            // The message carries no height, so the buoyancy center point supplies y.
            networkPositionLerped.y = buoyancy.CenterPointY;

            // LerpAngle takes the short way round, so going from 350 to 10 degrees passes through
            // 0 instead of back through 180.
            Vector3 homemadeRotation = new Vector3(0,
                Mathf.LerpAngle(transform.eulerAngles.y, networkYRot, Time.deltaTime * networkLerpSpeed), 0);

            transform.SetPositionAndRotation(networkPositionLerped,
                Quaternion.Euler(homemadeRotation));

            previousPosition = body.transform.position;
            // The body is snapped onto the eased transform; no forces are added to it on clients,
            // because FixedUpdate returns early.
            body.transform.SetPositionAndRotation(transform.position, transform.rotation);
        }
        else
        {
            // Speed is eased here per frame, although FixedUpdate is where it is applied.
            ControlSpeed();

            // The visible transform trails the body by a factor of 5 per second and takes only its
            // yaw, so physics tilt never shows on it.
            Vector3 newPosition = Vector3.Lerp(transform.position, body.transform.position, Time.deltaTime * 5);
            transform.SetPositionAndRotation(newPosition,
                Quaternion.Euler(0, body.transform.eulerAngles.y, 0));
        }

        
        #region FMOD

        //roughness
        eventEmitter_idle.SetParameter("roughness", WeatherManager.WeatherRoughness);

        //local player
        if (localPlayer == null)
            localPlayer = network.GetLocalPlayer();
        else if (localPlayer.Controller.HasRaftAsParent)
        {
            // While the local player stands on the raft, the emitter follows them at y 0, so the
            // idle sound centers on the listener.
            if (eventEmitter_idle.transform.parent != localPlayer.transform)
                eventEmitter_idle.transform.SetParent(localPlayer.transform);

            Vector3 newPos = localPlayer.transform.position;
            newPos.y = 0;
            eventEmitter_idle.transform.position = newPos;
        }
        else //closest block
        {
            if (eventEmitter_idle.transform.parent != transform)
                eventEmitter_idle.transform.SetParent(transform);

            // Otherwise the emitter sits on the foundation nearest the player, or at the raft's
            // origin if there is none.
            Block closest = BlockCreator.ClosestFoundationToPosition(localPlayer.transform.position, false);

            if (closest != null)
            {
                eventEmitter_idle.transform.position = closest.transform.position;
            }
            else
            {
                if(eventEmitter_idle.transform.localPosition != Vector3.zero)
                    eventEmitter_idle.transform.localPosition = Vector3.zero;
            }

        }
        #endregion
    }

    

    #endregion

    #region 4. FIXED UPDATE

    private void FixedUpdate()
    {
        // Only the host applies forces; clients take their pose from network messages.
        if (!Dravelin_Network.IsHost)
            return;

        if (!IsAnchored)
        {
            // Nothing is pushed until ControlSpeed has raised speed above zero.
            if (speed != 0)
            {
                // Add direction flat modifier
                moveDirection = Vector3.forward;

                // Sails
                List<Sail> allSails = Sail.AllSails;
                Vector3 sailDirection = Vector3.zero;
                // Open sails are counted first so that each contributes an equal share; the
                // division below runs only for open sails, so a count of zero is never divided by.
                int unClosedSails = 0;

                for (int i = 0; i < allSails.Count; i++)
                {
                    if (allSails[i].open)
                        unClosedSails++;
                }

                for (int i = 0; i < allSails.Count; i++)
                {
                    Sail sail = allSails[i];

                    if (!sail.open)
                        continue;

                    sailDirection += sail.GetNormalizedDirection() / unClosedSails;
                }

                // Backward sail pull is reshaped. Mostly sideways sails (|x| over 0.7) remove all
                // forward and backward push; otherwise z becomes a fixed -0.8. For example, sails
                // at (1,0,0) and (0,0,-1) average to (0.5,0,-0.5); |x| is 0.5, so z becomes -0.8
                // and the move direction is (0.5,0,0.2).
                if (sailDirection.z < 0f)
                {
                    if (Mathf.Abs(sailDirection.x) > 0.7f)
                    {
                        sailDirection.z = moveDirection.z = 0f;
                    }
                    else
                    {
                        sailDirection.z = -0.8f;
                    }
                }

                moveDirection += sailDirection;

                // Caps forward push; a sail pulling straight forward would otherwise give a z of
                // 2.
                if (moveDirection.z > 1.5f)
                    moveDirection.z = 1.5f;
                
                body.AddForce(moveDirection * speed);
            }
        }
        else
        {
            // Move raft back,, since it is anchored! 
            Vector3 horizontalPosition = new Vector3(transform.position.x, 0f, transform.position.z);
            Vector3 anchorPositionFlat = AnchorPosition;

            float distance = Vector3.Distance(anchorPositionFlat, horizontalPosition);

            // Within maxDistanceFromAnchorPoint the raft drifts freely; beyond it, a constant
            // force of 2 pulls it toward the anchor center.
            if (distance > maxDistanceFromAnchorPoint)
            {
                Vector3 directionToAchor = (anchorPositionFlat - horizontalPosition);
                body.AddForce(directionToAchor.normalized * 2);
            }
        }

        // The test compares squared speed with maxVelocity, while the clamp limits the speed
        // itself to maxVelocity.
        if (body.velocity.sqrMagnitude > maxVelocity)
        {
            body.velocity = Vector3.ClampMagnitude(body.velocity, maxVelocity);
        }

        // Change idle sound after velocity set by physics
        eventEmitter_idle.SetParameter("velocity", body.velocity.sqrMagnitude / maxVelocity);
        
        // Stored last so that the next Update measures the movement made by this physics step.
        previousPosition = body.transform.position;
        
    }

    #endregion

    #region DRAWING

    private void OnDrawGizmos()
    {
    }

    private void OnDrawGizmosSelected()
    {
    }

    #endregion
    #endregion

    /// <summary>
    /// Duplicates are kept, so adding one transform twice weights it twice in AnchorPosition and
    /// needs two removals. The anchored sound plays only for the first anchor, on soundParent or
    /// else on the raft.
    /// </summary>
    public void AddAnchor(Transform anchor, bool playSound, GameObject soundParent = null)
    {
        anchors.Add(anchor);

        if (playSound)
            if (anchors.Count == 1)
                RuntimeManager.PlayOneShotAttached(eventRef_anchored, soundParent == null ? gameObject : soundParent);
    }

    public void RemoveAnchor(Transform anchor)
    {
        // Removes one occurrence; unknown transforms are ignored.
        if (anchors.Contains(anchor))
            anchors.Remove(anchor);
    }

    public void AddForce(Vector3 direction, float force, ForceMode forceMode)
    {
        if (Dravelin_Network.IsHost)
        {
            // The vertical part is dropped so callers cannot lift or sink the raft; the call does
            // nothing on clients.
            direction.y = 0;
            body.AddForce(direction * force, forceMode);
        }
    }

    #region PRIVATE

    private void OnWorldShift(Vector3 shift)
    {
        // Every world-space object tied to the raft moves by the same shift, so their relative
        // positions hold.
        body.transform.position -= shift;
        transform.position -= shift;
        SingletonGeneric<GameManager>.Singleton.raftFollowParent.position -= shift;
        Transform water = SingletonGeneric<GameManager>.Singleton.water.transform;
        water.position -= shift;

        if (!Dravelin_Network.IsHost)
        {
            // Resets the client target to the shifted position so Update does not ease back toward
            // pre-shift coordinates.
            networkPosition = transform.position;
        }
    }

    private void ControlSpeed()
    {
        if (IsAnchored)
        {
            // MoveTowards changes speed linearly without overshoot. With accelerationSpeed 2 and
            // constantSpeed 1.5, a raft sailing from rest reaches full speed after 0.75 seconds;
            // with deAccelerationSpeed 1, stopping from 1.5 takes 1.5 seconds.
            speed = Mathf.MoveTowards(speed, 0, Time.deltaTime * deAccelerationSpeed);
        }
        else
        {
            speed = Mathf.MoveTowards(speed, constantSpeed, Time.deltaTime * accelerationSpeed);
        }
    }

    #endregion

    #region NETWORK

    public void SetNetworkProperties(Message_Raft msg)
    {
        if (transform != null)
        {
            // Height is left at zero because Update replaces it with the buoyancy center point.
            networkPosition = new Vector3(msg.xPos, 0, msg.zPos);
            networkYRot = msg.yRot;
            networkVelocity = msg.velocity;

            eventEmitter_idle.SetParameter("velocity", msg.velocity/maxVelocity);
        }
    }

    #endregion

    #region FIELDS

    /// <summary>
    /// Anchor transforms in insertion order; their count decides IsAnchored.
    /// </summary>
    private List<Transform> anchors = new List<Transform>();

    #endregion
}
