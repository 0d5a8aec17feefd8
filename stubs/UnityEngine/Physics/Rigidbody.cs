// Stand-in for UnityEngine.Rigidbody: velocity, forces and settings held per body and integrated by
// Physics in the fixed step.
namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity;
        public float mass = 1f, drag;
        public bool useGravity = true, isKinematic;
        internal Vector3 force, deltaV;

        /// <summary>
        /// Reads and writes go straight to the transform, so a new position or rotation shows at
        /// once; in Unity, setting Rigidbody.position or rotation moves the transform only after
        /// the next physics step.
        /// </summary>
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            switch (mode)
            {
                case ForceMode.Force: this.force += force; break;
                case ForceMode.Acceleration: this.force += force * mass; break;
                case ForceMode.Impulse: deltaV += force / mass; break;
                default: deltaV += force; break;
            }
        }
    }
}
