// Stand-in for UnityEngine.Physics queries: rays, sphere and box casts, overlaps and checks computed
// against the shapes of all enabled colliders on active objects, with layer masks and trigger handling.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static partial class Physics
    {
        public const int IgnoreRaycastLayer = 4, DefaultRaycastLayers = ~IgnoreRaycastLayer, AllLayers = ~0;
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        public static bool queriesHitTriggers = true;

        internal static List<(Collider col, Shape shape)> Colliders(int layerMask, QueryTriggerInteraction q)
        {
            bool triggers = q == QueryTriggerInteraction.Collide || (q == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);
            var list = new List<(Collider, Shape)>();
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (!c.Live || (c.isTrigger && !triggers) || ((1 << c.gameObject.layer) & layerMask) == 0) continue;
                if (c.GetShape(out Shape s)) list.Add((c, s));
            }
            return list;
        }

        // kind 0: ray, 1: sphere of radius size.x, 2: box of half extents size turned by rot.
        static List<RaycastHit> Cast(int kind, Vector3 origin, Vector3 size, Quaternion rot, Vector3 direction, float maxDistance, int layerMask, QueryTriggerInteraction q)
        {
            var hits = new List<RaycastHit>();
            Vector3 dir = direction.normalized;
            if (dir == Vector3.zero) return hits;
            Vector3[] ax = { rot * Vector3.right, rot * Vector3.up, rot * Vector3.forward };
            foreach (var (c, s) in Colliders(layerMask, q))
            {
                Shape x = s;
                if (kind == 1) x = s.Inflated(size.x);
                else if (kind == 2)
                {
                    // Box casts are approximated here, unlike Unity's exact BoxCast. A box target
                    // grows by the cast box's extent projected on the target's own three axes
                    // only. Any other target is swapped for a box around it, turned like the cast
                    // box. So hits can come sooner than in Unity, or where Unity would miss.
                    if (s.kind == Shape.Box)
                        for (int i = 0; i < 3; i++)
                        {
                            Vector3 n = s.r * (i == 0 ? Vector3.right : i == 1 ? Vector3.up : Vector3.forward);
                            float e = 0;
                            for (int j = 0; j < 3; j++) e += Math.Abs(Vector3.Dot(n, ax[j])) * Math.Abs(size[j]);
                            x.h[i] += e;
                        }
                    else
                    {
                        Vector3 seg = (s.b - s.a) * 0.5f, h = Vector3.zero;
                        for (int j = 0; j < 3; j++) h[j] = Math.Abs(size[j]) + s.rad + Math.Abs(Vector3.Dot(seg, ax[j]));
                        x = Shape.MakeBox(s.c, rot, h);
                    }
                }
                if (!x.Ray(origin, dir, maxDistance, out float d, out Vector3 normal)) continue;
                Vector3 at = origin + dir * d;
                // For box casts, this is the target's point nearest the cast center at the hit.
                // That need not be the contact point Unity reports.
                hits.Add(new RaycastHit { m_Collider = c, distance = d, normal = normal, point = kind == 0 ? at : s.ClosestPoint(at) });
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits;
        }

        static bool First(List<RaycastHit> hits, out RaycastHit hit)
        {
            hit = hits.Count > 0 ? hits[0] : default;
            return hits.Count > 0;
        }

        static List<Collider> Overlap(Shape query, int layerMask, QueryTriggerInteraction q)
        {
            var found = new List<Collider>();
            Bounds qb = query.bounds;
            foreach (var (c, s) in Colliders(layerMask, q))
                if (qb.Intersects(s.bounds) && Shape.Separation(query, s) < -1e-5f) found.Add(c);
            return found;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            Cast(0, origin, Vector3.zero, Quaternion.identity, direction, maxDistance, layerMask, queryTriggerInteraction).Count > 0;
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            First(Cast(0, origin, Vector3.zero, Quaternion.identity, direction, maxDistance, layerMask, queryTriggerInteraction), out hitInfo);
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);

        /// <summary>
        /// Hits come sorted nearest first here. Unity's RaycastAll does not promise any order.
        /// </summary>
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            Cast(0, origin, Vector3.zero, Quaternion.identity, direction, maxDistance, layerMask, queryTriggerInteraction).ToArray();


        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            First(Cast(1, origin, new Vector3(radius, 0, 0), Quaternion.identity, direction, maxDistance, layerMask, queryTriggerInteraction), out hitInfo);

        public static bool BoxCast(Vector3 center, Vector3 halfExtents, Vector3 direction, out RaycastHit hitInfo, Quaternion orientation, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            First(Cast(2, center, halfExtents, orientation, direction, maxDistance, layerMask, queryTriggerInteraction), out hitInfo);

        static Quaternion Id(Quaternion q) => q.x == 0 && q.y == 0 && q.z == 0 && q.w == 0 ? Quaternion.identity : q;

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            Overlap(Shape.MakeSphere(position, radius), layerMask, queryTriggerInteraction).ToArray();
        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation = default, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            Overlap(Shape.MakeBox(center, Id(orientation), halfExtents), layerMask, queryTriggerInteraction).ToArray();
        public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            Overlap(Shape.MakeSphere(position, radius), layerMask, queryTriggerInteraction).Count > 0;
        public static bool CheckBox(Vector3 center, Vector3 halfExtents, Quaternion orientation = default, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            Overlap(Shape.MakeBox(center, Id(orientation), halfExtents), layerMask, queryTriggerInteraction).Count > 0;
    }
}
