// Stand-in for UnityEngine's physics result and option types: RaycastHit, Collision, ContactPoint and the
// physics enums.
using System;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }
    [Flags]
    public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

    public struct RaycastHit
    {
        internal Collider m_Collider;
        public Vector3 point, normal;
        public float distance;
        public Collider collider => m_Collider;
        public Transform transform => m_Collider != null ? m_Collider.transform : null;
        public Rigidbody rigidbody => m_Collider != null ? m_Collider.attachedRigidbody : null;
    }

    /// <summary>
    /// Unity's ContactPoint also reports thisCollider, otherCollider and separation; this one holds
    /// only point and normal.
    /// </summary>
    public struct ContactPoint
    {
        public Vector3 point, normal;
    }

    public class Collision
    {
        internal Collider m_Collider;
        internal ContactPoint[] m_Contacts;
        public Vector3 relativeVelocity { get; internal set; }
        public Collider collider => m_Collider;
        public Rigidbody rigidbody => m_Collider != null ? m_Collider.attachedRigidbody : null;
        public GameObject gameObject => m_Collider != null ? m_Collider.gameObject : null;
        public Transform transform => m_Collider != null ? m_Collider.transform : null;
        public ContactPoint[] contacts => m_Contacts;
    }
}
