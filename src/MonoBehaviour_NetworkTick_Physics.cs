/*
 * Keeps a rigidbody-driven object matched between host and clients. The host simulates the body
 * and sends its position, rotation and velocities on each tick. Clients snap the body to each
 * received state and let the separate renderer transform catch up. On the host the renderer is
 * parented to the body, so it follows the body directly. On clients, Update moves the renderer
 * forward by velocity, and HandleDirtyPhysics blends away the jump that each correction causes.
 */
using System.Collections;
using UnityEngine;

public class MonoBehaviour_NetworkTick_Physics : MonoBehaviour_NetworkTick
{
    public Transform renderer;
    public Rigidbody body;

    /// <summary>
    /// Seconds a correction blend lasts. HandleDirtyPhysics divides by this value, so 0.5 spreads
    /// the blend over half a second.
    /// </summary>
    public float dirtyPhysicsTime;

    Dravelin_Network network;

    void Start()
    {
        if (network == null)
        {
            network = ComponentManager<Dravelin_Network>.Value;
        }

        if (Dravelin_Network.IsHost)
        {
            renderer.SetParent(body.transform);
        }
    }

    private Vector3 rendererOffset;
    /// <summary>
    /// True while the blend coroutine runs. Update then stops velocity extrapolation, so only one
    /// of the two moves the renderer at a time.
    /// </summary>
    private bool handlingDirtyPhysics;

    public virtual void Update()
    {
        if (network == null)
        {
            network = ComponentManager<Dravelin_Network>.Value;
        }
        if (network == null)
        {
            return;
        }

        if (!Dravelin_Network.IsHost)
        {
            if (!handlingDirtyPhysics)
            {
                renderer.position += body.velocity * Time.deltaTime;
            }
            // Rotation is eased toward the body at a rate of 5 per second rather than snapped.
            renderer.rotation = Quaternion.Lerp(renderer.rotation, body.rotation, Time.deltaTime * 5f);
        }
        else
        {
            UpdateNetworkTick();
        }
    }

    private IEnumerator HandleDirtyPhysics()
    {
        handlingDirtyPhysics = true;
        float time = 0f;
        while (time < 1f)
        {
            // Example: with dirtyPhysicsTime 0.5 at 60 frames per second, time grows by about
            // 0.033 per frame, so the offset shrinks to zero in about 30 frames. Vector3.Lerp
            // clamps time, so overshooting 1 on the last frame lands exactly on the body.
            time += Time.deltaTime / dirtyPhysicsTime;
            renderer.localPosition = body.transform.localPosition + Vector3.Lerp(rendererOffset, Vector3.zero, time);
            yield return null;
        }
        handlingDirtyPhysics = false;
    }

    public override void Serialize_Update()
    {
        base.Serialize_Update();

        AddMessage(new Message_NetworkBehaviour_Physics(Messages.NetworkBehaviour_Physics, this));
    }

    public override bool Deserialize(Message_NetworkBehaviour msg, Steamworks.CSteamID remoteID)
    {
        if (msg.type == Messages.NetworkBehaviour_Physics)
        {
            Message_NetworkBehaviour_Physics physicsMsg = msg as Message_NetworkBehaviour_Physics;

            body.transform.localPosition = physicsMsg.bodyLocalPos.Value;
            // Rotation travels as Euler angles and is rebuilt here with Quaternion.Euler.
            body.transform.rotation = Quaternion.Euler(physicsMsg.bodyRot.Value);
            body.velocity = physicsMsg.bodyVelocity.Value;
            body.angularVelocity = physicsMsg.bodyAngVelocity.Value;

            // Offset of the renderer from the freshly snapped body. HandleDirtyPhysics then lerps
            // this offset to zero.
            rendererOffset = renderer.transform.localPosition - body.transform.localPosition;

            // Stopping any running blend first keeps a single coroutine writing the renderer
            // position, measured from the newest offset.
            StopAllCoroutines();
            StartCoroutine(HandleDirtyPhysics());
        }

        return false;
    }
}

[System.Serializable]
public class Message_NetworkBehaviour_Physics : Message_NetworkBehaviour
{
    public SerializableVector3 bodyLocalPos;
    public SerializableVector3 bodyRot;
    public SerializableVector3 bodyVelocity;
    public SerializableVector3 bodyAngVelocity;

    public Message_NetworkBehaviour_Physics(Messages type, MonoBehaviour_NetworkTick_Physics physicsObj) : base(type, physicsObj)
    {
        this.bodyLocalPos = new SerializableVector3(physicsObj.body.transform.localPosition);
        this.bodyRot = new SerializableVector3(physicsObj.body.transform.rotation.eulerAngles);
        this.bodyVelocity = new SerializableVector3(physicsObj.body.velocity);
        this.bodyAngVelocity = new SerializableVector3(physicsObj.body.angularVelocity);
    }
}
