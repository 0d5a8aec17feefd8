// Stand-in for UnityEngine.Collider and its box, sphere, capsule and mesh kinds: the shape in world
// space computed from the transform, used by the Physics queries and the physics step.
using System;

namespace UnityEngine
{
    public abstract class Collider : Component
    {
        /// <summary>
        /// This is fixed at Unity's default of 0.01. Unity lets each collider set its own
        /// contactOffset.
        /// </summary>
        internal const float contactOffset = 0.01f;
        public bool isTrigger;
        public bool enabled { get; set; } = true;
        // A character controller is its own body, never part of a parent's.
        public Rigidbody attachedRigidbody => this is CharacterController ? null : GetComponentInParent<Rigidbody>();
        public Bounds bounds => GetShape(out Shape s) ? s.bounds : new Bounds(transform.position, Vector3.zero);

        internal abstract bool GetShape(out Shape s);
        internal bool Live => this != null && enabled && gameObject.activeInHierarchy;

        public Vector3 ClosestPoint(Vector3 position) => GetShape(out Shape s) ? s.ClosestPoint(position) : position;

        internal static float MaxAbs(float a, float b) => Math.Max(Math.Abs(a), Math.Abs(b));
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal override bool GetShape(out Shape s)
        {
            Transform t = transform;
            s = Shape.MakeBox(t.TransformPoint(center), t.rotation, Vector3.Scale(size * 0.5f, t.lossyScale));
            return true;
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        internal override bool GetShape(out Shape s)
        {
            Transform t = transform;
            Vector3 sc = t.lossyScale;
            s = Shape.MakeSphere(t.TransformPoint(center), radius * MaxAbs(sc.x, MaxAbs(sc.y, sc.z)));
            return true;
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f, height = 2f;
        public int direction = 1;

        internal override bool GetShape(out Shape s)
        {
            s = MakeCapsule(transform, center, radius, height, direction);
            return true;
        }

        internal static Shape MakeCapsule(Transform t, Vector3 center, float radius, float height, int direction)
        {
            Vector3 sc = t.lossyScale;
            float r = radius * MaxAbs(sc[(direction + 1) % 3], sc[(direction + 2) % 3]);
            float half = Math.Max(height * Math.Abs(sc[direction]) * 0.5f - r, 0);
            Vector3 axis = Vector3.zero;
            axis[direction] = 1;
            axis = t.rotation * axis;
            Vector3 c = t.TransformPoint(center);
            return Shape.MakeCapsule(c + axis * half, c - axis * half, r);
        }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;

        /// <summary>
        /// A mesh is treated as a box here, not as its triangles as in Unity. With sharedMesh it is
        /// the mesh's bounds box, turned and scaled with the transform. Without sharedMesh it is
        /// the renderer's world bounds.
        /// </summary>
        internal override bool GetShape(out Shape s)
        {
            Transform t = transform;
            if (sharedMesh != null)
            {
                Bounds b = sharedMesh.bounds;
                s = Shape.MakeBox(t.TransformPoint(b.center), t.rotation, Vector3.Scale(b.extents, t.lossyScale));
                return true;
            }
            Renderer r = GetComponent<Renderer>();
            if (r != null)
            {
                Bounds b = r.bounds;
                s = Shape.MakeBox(b.center, Quaternion.identity, b.extents);
                return true;
            }
            s = default;
            return false;
        }
    }
}
