// Stand-in for UnityEngine's joints: the settings are held; the spring joint keeps its body within
// maxDistance of the anchor point in the physics step.
namespace UnityEngine
{
    public class Joint : Component
    {
        public Rigidbody connectedBody;
        public Vector3 anchor, connectedAnchor, axis = Vector3.right;
        public bool autoConfigureConnectedAnchor = true, enableCollision;
        public float breakForce = float.PositiveInfinity, breakTorque = float.PositiveInfinity;
    }

    public class SpringJoint : Joint
    {
        public float spring = 10f, damper = 0.2f, minDistance, maxDistance, tolerance = 0.025f;
    }

    public class FixedJoint : Joint { }
}
