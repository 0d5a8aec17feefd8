/*
 * Runs a floating raft landmark that sinks after a player touches it, and keeps its motion in step
 * across the network. The first player contact sends a start-sinking message. The host broadcasts
 * it to everyone else and sinks at once, while a client sends it to the host instead. While
 * sinking, the host moves the raft through Sink and sends network update ticks. Clients store the
 * received position and rotation in Deserialize and ease toward them each frame. OnLandmarkReset
 * puts the raft back on the surface and allows sinking to trigger again.
 */
using Sirenix.OdinInspector;
using Steamworks;
using UnityEngine;

public class RaftLandmark : MonoBehaviour_NetworkTick
{
    [Title("Network settings")]
    [SerializeField] private float positionLerpSpeed = 5f;
    [SerializeField] private float rotationLerpSpeed = 10f;

    [SerializeField] private WaterFloatDravelin2 waterFloatScript;
    public Sink sinkScript;

    private Dravelin_Network network;

    private Vector3 networkPosition;
    private Quaternion networkRotation;

    private bool triggedSinking;

    public void OnSpawn()
    {
        if (network == null)
            network = FindObjectOfType<Dravelin_Network>();

        if (!Dravelin_Network.IsHost)
        {
            // Seeds the client's target with the current pose, so the easing does not pull the
            // raft toward a default zero position before the first update arrives.
            networkPosition = transform.position;
            networkRotation = transform.rotation;
        }
    }

    void OnTriggerEnter(Collider other)
    {
        // The flag makes only the first player contact count, until OnLandmarkReset clears it.
        if (triggedSinking)
            return;

        if (other.transform.tag == "Player")
        {
            triggedSinking = true;

            Message_NetworkBehaviour message = new Message_NetworkBehaviour(Messages.RaftLandmark_StartSinking, this);

            //Handle locally
            if (Dravelin_Network.IsHost)
            {
                // The host tells the other peers first and then starts sinking locally.
                network.RPC(message, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);

                StartSinking();
            }
            else
            {
                // A client only asks the host to start sinking. Its own sinking begins when a
                // RaftLandmark_StartSinking message reaches its Deserialize.
                network.SendP2P(network.HostID, message, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
            }
        }
    }

    void Update()
    {
        if (network == null)
            network = ComponentManager<Dravelin_Network>.Value;

        if (!Dravelin_Network.IsHost)
            UpdateRemoteClient();
        else
            UpdateLocalClient();
    }

    void UpdateRemoteClient()
    {
        if (sinkScript.Sinking && transform != null)
        {
            // Each frame covers a fraction of the remaining gap. With speed 5 at a deltaTime of
            // 0.016, that is 0.08 of the distance, so movement slows as the raft nears the target.
            transform.position = Vector3.Lerp(transform.position, networkPosition, positionLerpSpeed * Time.deltaTime);
            transform.rotation = Quaternion.Lerp(transform.rotation, networkRotation, rotationLerpSpeed * Time.deltaTime);
        }
    }

    void UpdateLocalClient()
    {
        if (sinkScript.Sinking)
        {
            // Update ticks are only sent while the raft is sinking, so a raft that is floating
            // still sends no pose traffic.
            UpdateNetworkTick();
        }
    }

    public void OnLandmarkReset()
    {
        waterFloatScript.setToSurface = true;
        sinkScript.Sinking = false;
        triggedSinking = false;
    }

    public void StartSinking(bool playParticles = true)
    {
        triggedSinking = true;
        sinkScript.Sinking = true;
        waterFloatScript.setToSurface = false;

        if (!Dravelin_Network.IsHost)
        {
            // The target is reset to the current pose when sinking starts, so a stale target from
            // an earlier sink is not used.
            networkPosition = transform.position;
            networkRotation = transform.rotation;
        }
    }

    public override void Serialize_Update()
    {
        AddMessage(new Message_RaftLandmark_Update(Messages.RaftLandmark_Update, this, this));
    }

    public override bool Deserialize(Message_NetworkBehaviour msg, CSteamID remoteID)
    {
        switch(msg.type)
        {
            case Messages.RaftLandmark_StartSinking:
                StartSinking();
                return true;

            case Messages.RaftLandmark_Update:
                Message_RaftLandmark_Update m = msg as Message_RaftLandmark_Update;
                networkPosition = m.Position.Value;
                // Rotation travels as Euler angles and is converted back to a quaternion here for
                // Quaternion.Lerp.
                networkRotation = Quaternion.Euler(m.Euler.Value);
                return true;
        }

        return false;
    }
}

[System.Serializable]
public class Message_RaftLandmark_Update : Message_NetworkBehaviour
{
    public SerializableVector3 Position;
    public SerializableVector3 Euler;

    public Message_RaftLandmark_Update(Messages type, MonoBehaviour_Network behaviour, RaftLandmark raftLandmark) : base(type, behaviour)
    {
        Position = new SerializableVector3(raftLandmark.transform.position);
        Euler = new SerializableVector3(raftLandmark.transform.eulerAngles);
    }
}
