/*
 * Paddles the raft. OnPaddle runs for the local player only, and it checks that the player is on
 * the raft, low enough and not looking up before building a Message_Paddle. The host relays that
 * message and runs PaddlePaddle, where only the host pushes the raft with an impulse. Wherever
 * PaddlePaddle runs it plays the splash and the sound, and the owner's paddle loses durability.
 */
using UnityEngine;
using Steamworks;
using FMODUnity;

public class Paddle : UsableTool
{
    [SerializeField] private float paddleForce = 5f;
    [SerializeField] private Transform particleTransform = null;

    [FMODUnity.EventRef][SerializeField] private string eventRef_Paddle;

    private Raft raft = null;

    protected override void Start()
    {
        base.Start();
        raft = ComponentManager<Raft>.Value;
    }

    public void OnPaddle()
    {
        if (!playerNetwork.IsLocalPlayer)
            return;

        /// Can only paddle when standing on the raft
        if (!playerNetwork.Controller.HasRaftAsParent)
            return;

        // Rejected when the player's world height is above 2.5.
        if (playerNetwork.transform.position.y > 2.5f)
            return;

        // Euler angles read 0–360, so pitch above 100 means a wrapped upward look (for example 340
        // when tilted 20 degrees up), while looking down stays below 90.
        if (playerNetwork.playerPivot.localEulerAngles.x > 100f)
        {
            return;
        }

        Vector3 dir = playerNetwork.transform.forward;
        var msg = new Message_Paddle(Messages.Paddle, playerNetwork, particleTransform.position, dir, paddleForce);
        if (Dravelin_Network.IsHost)
        {
            playerNetwork.Network.RPC(msg, Target.Other, EP2PSend.k_EP2PSendReliableWithBuffering, NetworkChannel.Channel_Game);
            PaddlePaddle(particleTransform.position, dir, paddleForce);
        }
        else
            playerNetwork.SendP2P(msg, EP2PSend.k_EP2PSendReliableWithBuffering, NetworkChannel.Channel_Game);
    }
    public void PaddlePaddle(Vector3 position, Vector3 direction, float force)
    {
        // Height is set to zero for the splash and sound only; the force uses just the direction.
        position.y = 0f;

        /// Only apply force if we are host
        if (Dravelin_Network.IsHost)
            raft.AddForce(direction, force, ForceMode.Impulse);

        // Create ripples
        var instance = ParticleManager.PlaySystem("WaterSplash_Paddle", position, true);

        // Parented to the raft so the ripples move along with it.
        if (instance != null)
            instance.transform.SetParent(raft.transform);

        RuntimeManager.PlayOneShot(eventRef_Paddle, position);

        if (playerNetwork.IsLocalPlayer)
            playerNetwork.Inventory.RemoveDurabillityFromHotSlot(1);
    }
}
[System.Serializable]
public class Message_Paddle : Message_NetworkBehaviour
{
    /// <summary>
    /// The vectors are kept as six plain floats, and the Position and Direction properties rebuild
    /// and split them.
    /// </summary>
    float xPos, yPos, zPos;
    float xDir, yDir, zDir;
    public float paddleForce;

    public Message_Paddle(Messages type, MonoBehaviour_Network behaviour, Vector3 position, Vector3 direction, float paddleForce) : base(type, behaviour)
    {
        Position = position;
        Direction = direction;
        this.paddleForce = paddleForce;
    }

    public Vector3 Position
    {
        get
        {
            return new Vector3(xPos, yPos, zPos);
        }
        set
        {
            xPos = value.x;
            yPos = value.y;
            zPos = value.z;
        }
    }
    public Vector3 Direction
    {
        get
        {
            return new Vector3(xDir, yDir, zDir);
        }
        set
        {
            xDir = value.x;
            yDir = value.y;
            zDir = value.z;
        }
    }
}
