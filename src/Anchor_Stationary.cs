/*
 * Runs an anchor that is lowered from the raft and raised again on a spring joint, and keeps its
 * use in step across the network. A player using it either sends a request to the host or, as
 * host, broadcasts it and calls Use, which picks DropAnchor or WeighAnchor from atBottom. Update
 * then moves the active phase along by growing or shrinking the joint's minDistance, and redraws
 * the rope every frame. A drop ends in OnAnchorHit once the body sinks below the ocean bottom. The
 * host then broadcasts the resting pose, which other peers apply in Deserialize.
 */
using UnityEngine;
using Steamworks;
using Sirenix.OdinInspector;
using FMODUnity;

public class Anchor_Stationary : MonoBehaviour_Network 
{
    /// <summary>
    /// Units per second added to the joint's minDistance while dropping.
    /// </summary>
    [SerializeField] private float dropSpeed = 1f;
    /// <summary>
    /// Units per second taken off the joint's minDistance while weighing, until it reaches zero.
    /// </summary>
    [SerializeField] private float weighSpeed = 1f;
    [SerializeField] private Anchor anchor;
    [SerializeField] private Rigidbody anchorBody;
    /// <summary>
    /// The joint's minDistance is the working rope length: dropping lengthens it and weighing
    /// shortens it.
    /// </summary>
    [SerializeField] private SpringJoint joint;
    [SerializeField] private Rope rope;
    [SerializeField] private Animator anim;
    [SerializeField] private Transform ropeConnectionPoint;
    [SerializeField] private Transform usePoint;
    [Title( "FMOD", null, TitleAlignments.Left, true, true )]
    [SerializeField] private StudioEventEmitter eventEmitter_WeighLoop;
    /// <summary>
    /// Cleared by Use and set again only when a drop settles or a weigh finishes. While it is false
    /// the host ignores use requests.
    /// </summary>
    private bool canUse = true;
    private DisplayTextManager displayTextManager;
    private Raft raft;
    /// <summary>
    /// atBottom chooses which action Use performs. droppingAnchor and weighingAnchor choose which
    /// per-frame update runs.
    /// </summary>
    private bool atBottom;
    private bool droppingAnchor;
    private bool weighingAnchor;
    private Dravelin_Network network;

    public bool AtBottom { get { return atBottom; } set { atBottom = value; } }
    public bool CanUse { get { return canUse; } set { canUse = value; } }
    public bool DroppingAnchor { get { return droppingAnchor; } set { droppingAnchor = value; } }
    public float JointDistance { get { return joint.minDistance; } set { joint.minDistance = value; } }
    public Rope Rope { get { return rope; } }
    public Transform RopeConnectionPoint { get { return ropeConnectionPoint; } }

    private void Start()
    {
        displayTextManager = ComponentManager<DisplayTextManager>.Value;
        network = ComponentManager<Dravelin_Network>.Value;
        raft = ComponentManager<Raft>.Value;
        // Unsubscribed in OnDestroy so the static event does not keep calling a destroyed object.
        WorldManager.OnWorldOriginShiftEvent += OnWorldShift;
    }
    public void OnBlockPlaced()
    {
        // Moves the anchor body up to this object's parent, so it sits beside this component
        // instead of under it.
        anchorBody.transform.SetParent(transform.parent);
    }
    private void OnDestroy()
    {
        WorldManager.OnWorldOriginShiftEvent -= OnWorldShift;

        if (network == null)
            network = ComponentManager<Dravelin_Network>.Value;
        // Only an anchor that is down or on its way down is registered with the raft, so only that
        // case is removed here.
        if (Dravelin_Network.IsHost)
        {
            if (atBottom || droppingAnchor)
            {
                if (raft != null && anchor != null)
                    raft.RemoveAnchor(anchor.transform);
            }
        }

        // The anchor body is reparented to the raft, to the parent or to nothing, so it is not
        // destroyed with this object and must be destroyed here.
        if (anchorBody != null)
            Destroy(anchorBody.gameObject);
    }
    private void Update()
    {
        if(droppingAnchor)
        {
            DroppingUpdate();
        }
        if(weighingAnchor)
        {
            WeighUpdate();
        }

        // The rope is redrawn every frame, whatever the phase, so it tracks the moving body and
        // the raft.
        rope.SetPosition(0, anchorBody.transform);
        rope.SetPosition(1, ropeConnectionPoint);
    }
    private void OnMouseOver()
    {
        if (canUse && Helper.LocalPlayerIsWithinDistance(usePoint.position, Player.UseDistance))
        { 
            // When the anchor is resting, the prompt offers to weigh it; otherwise it offers to
            // drop it.
            string termKey = (atBottom ? "Game/WeighAnchor" : "Game/DropAnchor");
            displayTextManager.ShowText(Helper.GetTerm(termKey), MyInput.Keybinds[ "Interact" ].MainKey);
            if (MyInput.GetButtonDown("Interact"))
            {
                // The host broadcasts first and then applies the use itself. A client applies
                // nothing locally and waits for the host to run it through Deserialize.
                if(Dravelin_Network.IsHost)
                {
                    network.RPC(new Message_NetworkBehaviour(Messages.StationaryAnchorUse, this), Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                    Use();
                }
                else
                {
                    // Ask host.
                    network.SendP2P(network.HostID, new Message_NetworkBehaviour(Messages.StationaryAnchorUse, this), EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                }
            }
        }
        else
        {
            displayTextManager.HideDisplayTexts();
        }
    }
    private void OnMouseExit()
    {
        displayTextManager.HideDisplayTexts();
    }
    public Transform GetAnchorTransform()
    {
        return anchorBody.transform;
    }
    public Rigidbody GetAnchorBody()
    {
        return anchorBody;
    }
    public Anchor GetAnchor()
    {
        return anchor;
    }
    private void Use()
    {
        // Blocks further use until DroppingUpdate reaches the bottom or WeighUpdate finishes.
        canUse = false;
        if (atBottom)
            WeighAnchor();
        else
            DropAnchor();
    }
    private void DroppingUpdate()
    {
        // Animation and sound speed follow how far the anchor hangs below the connection point. At
        // 10 units the speed is 1 and the sound 0.5; at 30 units it clamps to 2 and the sound to
        // 1.
        float dist = Vector3.Distance(ropeConnectionPoint.position, anchorBody.position);
        float maxDist = 2f;
        float speed = Mathf.Clamp(dist * 0.1f, 0, maxDist);
        SetAnimSpeed(speed, speed / maxDist);

        // The joint lengthens without limit; only the ocean-bottom check below ends the drop.
        joint.minDistance += dropSpeed * Time.deltaTime;
        if(anchorBody.position.y < GameManager.OceanBottom)
        {
            OnAnchorHit();
            return;
        }
    }
    private void WeighUpdate()
    {
        // Nothing happens once the length is already at or below zero.
        if (joint.minDistance > 0)
        {
            joint.minDistance -= weighSpeed * Time.deltaTime;
            // At 3 units and a weighSpeed of 1 this branch is reached after about 3 seconds.
            // minDistance may end slightly below zero.
            if (joint.minDistance <= 0)
            {
                weighingAnchor = false;
                canUse = true;
                atBottom = false;
                SetAnimSpeed(0f, 0f);
            }
        }
    }
    private void DropAnchor()
    {
        // Only the host registers the anchor with the raft, but every peer runs the state change
        // below.
        if (Dravelin_Network.IsHost)
            raft.AddAnchor(anchor.transform, true, gameObject);
        droppingAnchor = true;
        // Parented to the raft so the falling body travels with it until OnAnchorHit detaches it.
        anchorBody.transform.SetParent(raft.transform);
        SetAnimSpeed(0f, 0f);
    }
    private void WeighAnchor()
    {
        if (Dravelin_Network.IsHost)
            raft.RemoveAnchor(anchor.transform);
        weighingAnchor = true;
        // Cleared at once; canUse stays false until the weigh finishes.
        atBottom = false;
        // The body was made kinematic when it landed, so it has to move under physics again for
        // the shrinking joint to pull it up.
        anchorBody.isKinematic = false;
        anchorBody.transform.SetParent(transform.parent);
        // A negative animator speed with a sound velocity of 0.25 marks the raising phase.
        SetAnimSpeed(-.5f, .25f);
    }
    private void SetAnimSpeed(float animSpeed, float soundSpeed)
    {
        anim.SetFloat("Speed", animSpeed);
        eventEmitter_WeighLoop.SetParameter("velocity", soundSpeed);


        // The loop stops only when soundSpeed is exactly 0 and starts only when it is positive. A
        // negative value leaves playback as it is.
        if (soundSpeed == 0 && eventEmitter_WeighLoop.IsPlaying())
            eventEmitter_WeighLoop.Stop();
        else if (soundSpeed > 0 && !eventEmitter_WeighLoop.IsPlaying())
            eventEmitter_WeighLoop.Play();
    }
    public void OnAnchorHit()
    {
        // The state change runs only once per drop. The host still broadcasts on every call.
        if (!atBottom && droppingAnchor)
        {
            SetAnimSpeed(0f, 0f);
            droppingAnchor = false;
            anchorBody.isKinematic = true;
            // Unparented so the body stays fixed in the world while the raft drifts; OnWorldShift
            // then moves it by hand.
            anchorBody.transform.SetParent(null);
            canUse = true;
            atBottom = true;
        }

        if(network != null)
        {
            if(Dravelin_Network.IsHost)
            {
                // Sends position, rotation, the atBottom flag and the joint length, so other peers
                // can place the anchor and its rope to match.
                network.RPC(new Message_StationaryAnchorCreate(Messages.StationaryAnchorCreate,
                                                    this, anchorBody.transform, atBottom, joint.minDistance), Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
            }
        }
    }
    private void OnWorldShift(Vector3 shift)
    {
        // Only a resting, unparented body needs manual correction. A parented body moves with its
        // parent.
        if (anchorBody != null && anchorBody.transform.parent == null)
        {
            anchorBody.transform.position -= shift;
        }
    }

    public override RGD Serialize_Save()
    {
        return new RGD_AnchorStationary(RGDType.Block_AnchorStationary, GetComponent<Block>(), this);
    }
    public override void Serialize_Create()
    {
        // Only a resting anchor is described to newly joining peers; a drop or weigh in progress
        // is not sent.
        if (atBottom)
            AddMessage(new Message_StationaryAnchorCreate(Messages.StationaryAnchorCreate, this, anchorBody.transform, true, joint.minDistance));
    }
    public override bool Deserialize(Message_NetworkBehaviour msg, CSteamID remoteID)
    {
        switch (msg.type)
        {
            case Messages.StationaryAnchorCreate:
                Message_StationaryAnchorCreate msgCreate = (Message_StationaryAnchorCreate)msg;
                // Repeats OnAnchorHit's state change on this peer. It also applies the sent pose
                // and joint length and registers the anchor with the raft.
                if (msgCreate.atBottom)
                {
                    SetAnimSpeed(0f, 0f);
                    atBottom = true;
                    canUse = true;
                    droppingAnchor = false;
                    anchorBody.isKinematic = true;
                    anchorBody.transform.SetParent(null);
                    anchorBody.transform.position = msgCreate.Position;
                    anchorBody.transform.eulerAngles = msgCreate.Rotation;
                    rope.SetPosition(0, anchorBody.transform);
                    rope.SetPosition(1, ropeConnectionPoint);
                    joint.minDistance = msgCreate.jointDistance;
                    if (raft == null)
                        raft = ComponentManager<Raft>.Value;
                    if (raft != null)
                        raft.AddAnchor(anchor.transform, true, gameObject);
                    else
                        Debug.LogError("Null, Stationary anchor deserialize 'raft' reference is null");
                }
                return false;
            case Messages.StationaryAnchorUse:
                // The host turns down a use request while a drop or weigh is still running.
                // Non-host peers always run the host's broadcast.
                if (Dravelin_Network.IsHost && !canUse)
                    return false;
                Use();
                return true;
        }
        return false;
    }
}
/// <summary>
/// Carries a resting stationary anchor's pose, its atBottom flag and its joint length. Position and
/// euler rotation are held as six floats and rebuilt into Vector3s by the properties.
/// </summary>
[System.Serializable]
public class Message_StationaryAnchorCreate : Message_NetworkBehaviour
{
    // positional
    float xPos;
    float yPos;
    float zPos;
    // rotation
    float xRot;
    float yRot;
    float zRot;
    public bool atBottom;
    public float jointDistance;

    public Message_StationaryAnchorCreate(Messages type, MonoBehaviour_Network behaviour, Transform anchor, bool atBottom, float jointDistance) : base(type, behaviour)
    {
        Position = anchor.position;
        Rotation = anchor.eulerAngles;
        this.atBottom = atBottom;
        this.jointDistance = jointDistance;
    }
    public Vector3 Position { get => new Vector3(xPos, yPos, zPos); set { xPos = value.x; yPos = value.y; zPos = value.z; } }
    public Vector3 Rotation { get => new Vector3(xRot, yRot, zRot); set { xRot = value.x; yRot = value.y; zRot = value.z; } }
}
