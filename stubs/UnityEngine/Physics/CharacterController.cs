// Stand-in for UnityEngine.CharacterController: a capsule moved by Move that stops at solid colliders,
// climbs steps up to stepOffset and reports what it touched.
using System.Collections.Generic;

namespace UnityEngine
{
    public class CharacterController : Collider
    {
        public Vector3 center;
        public float height = 2f, radius = 0.5f, stepOffset = 0.3f;
        public bool isGrounded { get; private set; }

        internal override bool GetShape(out Shape s)
        {
            s = CapsuleCollider.MakeCapsule(transform, center, radius, height, 1);
            return true;
        }

        List<Shape> Obstacles(Shape me, Vector3 motion)
        {
            Bounds reach = me.bounds;
            reach.Encapsulate(me.Moved(motion).bounds);
            reach.extents += Vector3.one * (stepOffset + 0.1f);
            var list = new List<Shape>();
            foreach (var (c, s) in Physics.Colliders(Physics.AllLayers, QueryTriggerInteraction.Ignore))
                if (c != this && !c.transform.IsChildOf(transform) && reach.Intersects(s.bounds)) list.Add(s);
            return list;
        }

        static bool Blocked(List<Shape> obstacles, Shape me, Vector3 offset)
        {
            Shape m = me.Moved(offset);
            foreach (Shape s in obstacles)
                if (Shape.Separation(m, s) < -1e-4f) return true;
            return false;
        }

        // Moves from 'from' along d as far as it is free, looking every half width; true when something was in the way.
        // What it already overlaps at the start holds it only from going deeper (a stop at the contact tolerance is such an overlap).
        static bool Sweep(List<Shape> obstacles, Shape me, ref Vector3 from, Vector3 d)
        {
            Vector3 start = from;
            List<float> floor = obstacles.ConvertAll(s => System.Math.Min(0f, Shape.Separation(me.Moved(start), s)) - 1e-4f);
            bool Stopped(Vector3 at)
            {
                Shape m = me.Moved(at);
                for (int k = 0; k < obstacles.Count; k++)
                    if (Shape.Separation(m, obstacles[k]) < floor[k]) return true;
                return false;
            }
            if (d == Vector3.zero) return false;
            int n = System.Math.Min(64, System.Math.Max(1, (int)System.Math.Ceiling(d.magnitude / System.Math.Max(0.02f, me.rad))));
            for (int i = 1; i <= n; i++)
            {
                if (!Stopped(from + d * (i / (float)n))) continue;
                float lo = (i - 1) / (float)n, hi = i / (float)n;
                for (int it = 0; it < 14; it++)
                {
                    float mid = (lo + hi) * 0.5f;
                    if (Stopped(from + d * mid)) hi = mid; else lo = mid;
                }
                from += d * lo;
                return true;
            }
            from += d;
            return false;
        }

        /// <summary>
        /// Unlike Unity's CharacterController, Move here has no slopeLimit, skinWidth or
        /// minMoveDistance check and sends no OnControllerColliderHit message. Sideways motion is
        /// swept along x and then z separately, and a step is climbed whole in one call.
        /// </summary>
        public CollisionFlags Move(Vector3 motion)
        {
            if (!enabled || !gameObject.activeInHierarchy) return CollisionFlags.None;
            GetShape(out Shape me);
            List<Shape> obstacles = Obstacles(me, motion);
            CollisionFlags flags = CollisionFlags.None;
            Vector3 off = Vector3.zero, side = new Vector3(motion.x, 0, motion.z), up = Vector3.up * stepOffset;
            float climbed = 0;
            if (isGrounded && stepOffset > 0 && Blocked(obstacles, me, side) && !Blocked(obstacles, me, up) && !Blocked(obstacles, me, up + side))
            {
                off = up + side;
                climbed = stepOffset;
            }
            else if (Sweep(obstacles, me, ref off, new Vector3(side.x, 0, 0)) | Sweep(obstacles, me, ref off, new Vector3(0, 0, side.z)))
                flags |= CollisionFlags.Sides;
            float dy = motion.y - climbed, lift = Mathf.Max(stepOffset, 0.1f);
            if (dy <= 0 && Blocked(obstacles, me, off) && !Blocked(obstacles, me, off + Vector3.up * lift))
            {
                float lo = 0, hi = lift;
                for (int i = 0; i < 14; i++)
                {
                    float mid = (lo + hi) * 0.5f;
                    if (Blocked(obstacles, me, off + Vector3.up * mid)) lo = mid; else hi = mid;
                }
                off.y += hi;
                flags |= CollisionFlags.Below;
            }
            else if (Sweep(obstacles, me, ref off, Vector3.up * dy))
                flags |= dy > 0 ? CollisionFlags.Above : CollisionFlags.Below;
            transform.position += off;
            isGrounded = (flags & CollisionFlags.Below) != 0;
            return flags;
        }
    }
}
