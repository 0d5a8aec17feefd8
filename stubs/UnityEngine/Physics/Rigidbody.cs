// Stand-in for UnityEngine.Rigidbody: velocity, forces and settings held per body and integrated by
// Physics in the fixed step.
namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity, centerOfMass;
        public float mass = 1f, drag, angularDrag = 0.05f;
        public bool useGravity = true, isKinematic, detectCollisions = true;
        public RigidbodyConstraints constraints;
        public RigidbodyInterpolation interpolation;
        public CollisionDetectionMode collisionDetectionMode;
        internal Vector3 force, torque, deltaV, deltaW;
        internal bool sleeping;

        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }
        public Vector3 worldCenterOfMass => transform.TransformPoint(centerOfMass);

        public void MovePosition(Vector3 position) { transform.position = position; sleeping = false; }
        public void MoveRotation(Quaternion rot) { transform.rotation = rot; sleeping = false; }
        public void Sleep() { sleeping = true; velocity = angularVelocity = Vector3.zero; }
        public void WakeUp() => sleeping = false;
        public bool IsSleeping() => sleeping;

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            sleeping = false;
            switch (mode)
            {
                case ForceMode.Force: this.force += force; break;
                case ForceMode.Acceleration: this.force += force * mass; break;
                case ForceMode.Impulse: deltaV += force / mass; break;
                default: deltaV += force; break;
            }
        }

        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            sleeping = false;
            switch (mode)
            {
                case ForceMode.Force: this.torque += torque; break;
                case ForceMode.Acceleration: this.torque += torque * mass; break;
                case ForceMode.Impulse: deltaW += torque / mass; break;
                default: deltaW += torque; break;
            }
        }

        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
        {
            AddForce(force, mode);
            AddTorque(Vector3.Cross(position - worldCenterOfMass, force), mode);
        }
    }
}
