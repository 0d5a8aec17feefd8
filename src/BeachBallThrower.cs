/*
 * Lets the local player charge and throw a beach ball, then spawns that ball with matching indices
 * on the host and on peers. Update charges a meter while LMB is held. On release with some charge,
 * it builds a force from the camera axes scaled by the charge, plus a spawn position that is
 * raft-local when the player stands on the raft. The host spawns the ball at once through Throw
 * and relays the initialize message to the others, while a client only sends the message. The
 * message overload of Throw unpacks the same fields, so each copy gets the same position, force
 * and indices.
 */
using UnityEngine;
using UnityEngine.UI;
using Steamworks;

public class BeachBallThrower : MonoBehaviour
{
    /// <summary>
    /// References
    /// </summary>
    [SerializeField] private ChargeMeter chargeMeter = null;
    [SerializeField] private MonoBehaviour_NetworkTick_Physics beachBallPrefab = null;
    private Network_Player playerNetwork = null;
    private CanvasHelper canvas = null;
    /// <summary>
    /// Per-axis scale on the throw: x along camera right, y along world up and z along camera
    /// forward, each multiplied by the charge.
    /// </summary>
    [SerializeField]
    private Vector3 throwForceMultiplier = Vector3.one;

    private void Awake()
    {
        // Found in the parents during Awake because Update reads IsLocalPlayer from the first
        // frame, so this component needs a Network_Player above it.
        playerNetwork = GetComponentInParent<Network_Player>();
    }
    private void Start()
    {
        canvas = ComponentManager<CanvasHelper>.Value;
    }
    private void Update()
    {
        if (playerNetwork.IsLocalPlayer)
        {
            // No charging or throwing while any menu is open or another item action has the player
            // busy.
            if (CanvasHelper.ActiveMenu != MenuType.None || PlayerItemManager.IsBusy)
                return;

            if (MyInput.GetButton("LMB"))
            {
                chargeMeter.Charge();
                canvas.SetLoadCircle(chargeMeter.ChargeNormal);
            }
            else if (MyInput.GetButtonUp("LMB") && chargeMeter.ChargeNormal > 0f)
            {
                // Example: with charge 0.5 and multiplier (0, 2, 10) the force is forward*5 +
                // up*1, and the right term adds nothing because x is 0.
                Vector3 dir = (playerNetwork.Camera.transform.forward * (chargeMeter.ChargeNormal * throwForceMultiplier.z)) + (playerNetwork.Camera.transform.right * (chargeMeter.ChargeNormal * throwForceMultiplier.x)) + (Vector3.up * (chargeMeter.ChargeNormal * throwForceMultiplier.y));
                bool parentedToRaft = playerNetwork.Controller.HasRaftAsParent;
                // On the raft the point is converted into the space of the player's parent, and
                // Throw later applies it as a local position under the raft pivot.
                Vector3 pos = parentedToRaft ? playerNetwork.transform.parent.InverseTransformPoint(transform.position) : transform.position;

                // The thrower draws both indices here, so the local spawn and the message carry
                // the same values.
                var msg = new Message_NetworkBehaviour_Physics_Initialize(Messages.BeachBall_Initialize, playerNetwork, pos, dir, parentedToRaft, SaveAndLoad.GetUniqueObjectIndex(), NetworkUpdateManager.GetUniqueBehaviourIndex());
                if (Dravelin_Network.IsHost)
                {
                    Throw(pos, dir, parentedToRaft, msg.physicsObjectIndex, msg.physicsBehaviourIndex);
                    playerNetwork.Network.RPC(msg, Target.Other, EP2PSend.k_EP2PSendReliableWithBuffering, NetworkChannel.Channel_Game);
                }
                else
                    playerNetwork.SendP2P(msg, EP2PSend.k_EP2PSendReliableWithBuffering, NetworkChannel.Channel_Game);

                // Cleared after sending, so the next press starts from zero and a release with no
                // charge throws nothing.
                chargeMeter.Reset();
                canvas.SetLoadCircle(false);
            }
        }
    }

    /// <summary>
    /// Message entry point, which returns true after spawning.
    /// </summary>
    public bool Throw(Message_NetworkBehaviour_Physics_Initialize msg)
    {
        Throw(msg.position.Value, msg.force.Value, msg.parentedToRaft, msg.physicsObjectIndex, msg.physicsBehaviourIndex);
        return true;
    }
    public void Throw(Vector3 position, Vector3 force, bool parentedToRaft, uint objIndex, uint behaviourIndex)
    {
        NetworkUI.Singleton.Console("Local: " + (playerNetwork.transform.parent != null) + "||" + position);
        var newBall = Instantiate(beachBallPrefab, position, Quaternion.identity);
        // Instantiate placed the ball at the point as if it were a world position, so for raft
        // throws it is re-parented and the point is reapplied as a local position.
        if (parentedToRaft)
        {
            newBall.transform.SetParent(SingletonGeneric<GameManager>.Singleton.lockedPivot);
            newBall.transform.localPosition = position;
        }
        else
        {
            newBall.transform.SetParent(null);
            newBall.transform.position = position;
        }
        newBall.ObjectIndex = objIndex;
        newBall.BehaviourIndex = behaviourIndex;
        // Force is applied once, with the default force mode, right after spawning.
        newBall.body.AddForce(force);
        // Registration comes only after both indices are assigned.
        NetworkUpdateManager.AddBehaviour(newBall);
    }
}
/// <summary>
/// Carries a physics object's spawn position, initial force, raft flag and two indices, with the
/// vectors wrapped in SerializableVector3 for sending.
/// </summary>
[System.Serializable]
public class Message_NetworkBehaviour_Physics_Initialize : Message_NetworkBehaviour
{
    public SerializableVector3 force, position;
    public uint physicsObjectIndex, physicsBehaviourIndex;
    public bool parentedToRaft;
    public Message_NetworkBehaviour_Physics_Initialize(Messages type, MonoBehaviour_Network behaviour, Vector3 position, Vector3 force, bool parentedToRaft, uint objIndex, uint behaviourIndex) : base(type, behaviour)
    {
        this.position = new SerializableVector3(position);
        this.force = new SerializableVector3(force);
        this.parentedToRaft = parentedToRaft;
        physicsObjectIndex = objIndex;
        physicsBehaviourIndex = behaviourIndex;
    }
}
