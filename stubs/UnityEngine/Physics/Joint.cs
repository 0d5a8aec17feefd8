// Stand-in for UnityEngine.SpringJoint: in the physics step its body is kept within its distance
// (the larger of minDistance and maxDistance) of the connected anchor point.
namespace UnityEngine
{
    public class SpringJoint : Component
    {
        public Rigidbody connectedBody;
        public Vector3 anchor, connectedAnchor;
        public float minDistance, maxDistance;
    }
}
