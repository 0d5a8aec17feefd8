// Stand-in for the engine's physics step: integrates rigidbodies (gravity, drag, forces), stops them at
// solid colliders, holds spring joints to their length and sends OnTrigger*/OnCollision* messages.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static partial class Physics
    {
        readonly struct Pair : IEquatable<Pair>
        {
            public readonly Collider a, b;
            public readonly bool trigger;
            public Pair(Collider a, Collider b, bool trigger) { this.a = a; this.b = b; this.trigger = trigger; }
            public bool Equals(Pair o) => (ReferenceEquals(a, o.a) && ReferenceEquals(b, o.b)) || (ReferenceEquals(a, o.b) && ReferenceEquals(b, o.a));
            public override bool Equals(object o) => o is Pair p && Equals(p);
            public override int GetHashCode() => RuntimeHelpers.GetHashCode(a) ^ RuntimeHelpers.GetHashCode(b);
        }

        static HashSet<Pair> touching = new HashSet<Pair>();
        static readonly int[] ignoredLayers = new int[32];

        // The project's layer collision matrix: bodies pass through, and get no contact messages from, ignored layer pairs.
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            if (ignore) { ignoredLayers[layer1] |= 1 << layer2; ignoredLayers[layer2] |= 1 << layer1; }
            else { ignoredLayers[layer1] &= ~(1 << layer2); ignoredLayers[layer2] &= ~(1 << layer1); }
        }
        public static bool GetIgnoreLayerCollision(int layer1, int layer2) => (ignoredLayers[layer1] & (1 << layer2)) != 0;
        static bool Ignored(Collider a, Collider b) => GetIgnoreLayerCollision(a.gameObject.layer, b.gameObject.layer);

        static Physics() { Engine.Resetting += () => touching.Clear(); }

        static partial void StepWorld(float dt)
        {
            var all = Colliders(AllLayers, QueryTriggerInteraction.Collide);
            var bodies = all.ConvertAll(e => e.col.attachedRigidbody);
            foreach (Rigidbody rb in Object.FindObjectsOfType<Rigidbody>())
                if (rb.gameObject.activeInHierarchy) Integrate(rb, dt, all, bodies);
            foreach (SpringJoint j in Object.FindObjectsOfType<SpringJoint>())
                if (j.gameObject.activeInHierarchy) Hold(j);
            Contacts();
        }

        static void Integrate(Rigidbody rb, float dt, List<(Collider col, Shape shape)> all, List<Rigidbody> bodies)
        {
            Vector3 v = rb.velocity + rb.deltaV, f = rb.force, w = rb.angularVelocity;
            rb.deltaV = rb.force = Vector3.zero;
            // A kinematic body holds no velocity: made dynamic again, it starts from rest.
            if (rb.isKinematic) { rb.velocity = rb.angularVelocity = Vector3.zero; return; }
            if (rb.useGravity) v += gravity * dt;
            v = (v + f / rb.mass * dt) * Mathf.Clamp01(1f - rb.drag * dt);
            // Angular velocity always decays at a fixed rate of 0.05 per second here; Unity uses
            // each body's own angularDrag instead.
            w *= Mathf.Clamp01(1f - 0.05f * dt);
            Vector3 d = v * dt, off = Vector3.zero;
            const float lift = 0.25f;
            var own = new List<(Shape s, Bounds b, Collider c)>();
            Bounds reach = default;
            for (int e = 0; e < all.Count; e++)
                if (!all[e].col.isTrigger && bodies[e] == rb)
                {
                    Bounds b = all[e].shape.bounds;
                    b.extents += Vector3.one * (d.magnitude + lift);
                    if (own.Count == 0) reach = b; else reach.Encapsulate(b);
                    own.Add((all[e].shape, b, all[e].col));
                }
            var pairs = new List<(Shape own, Shape other)>();
            for (int e = 0; e < all.Count; e++)
            {
                var (c, s) = all[e];
                Rigidbody other = bodies[e];
                // A dynamic body lighter than rb never blocks rb and is passed through. Unity's
                // solver instead pushes both bodies apart whatever their masses.
                if (c.isTrigger || c is CharacterController || other == rb || (other != null && !other.isKinematic && other.mass < rb.mass)
                    || c.transform.IsChildOf(rb.transform)) continue;
                Bounds ob = s.bounds;
                if (reach.Intersects(ob)) foreach (var o in own) if (o.b.Intersects(ob) && !Ignored(o.c, c)) pairs.Add((o.s, s));
            }
            if (pairs.Count > 0)
            {
                if (Blocked(pairs, off))
                {
                    // An overlapping body is only lifted straight up, by at most lift, to get
                    // free. PhysX instead depenetrates along the contact normal.
                    if (!Blocked(pairs, Vector3.up * lift))
                    {
                        float lo = 0, hi = lift;
                        for (int i = 0; i < 12; i++) { float m = (lo + hi) * 0.5f; if (Blocked(pairs, Vector3.up * m)) lo = m; else hi = m; }
                        off.y = hi;
                        if (v.y < 0) v.y = 0;
                    }
                    pairs.RemoveAll(p => Shape.Separation(p.own.Moved(off), p.other) < -1e-4f);
                }
                float minSize = float.PositiveInfinity;
                foreach (var o in own) { Vector3 z = o.s.bounds.size; minSize = Math.Min(minSize, Math.Min(z.x, Math.Min(z.y, z.z))); }
                float stride = Math.Max(0.02f, minSize * 0.5f), t = Free(pairs, off, d, stride);
                Vector3 rest = d * (1 - t);
                off += d * t;
                if (t < 1)
                    for (int i = 0; i < 3; i++)
                    {
                        Vector3 part = Vector3.zero;
                        part[i] = rest[i];
                        if (part == Vector3.zero) continue;
                        float free = Free(pairs, off, part, stride);
                        off += part * free;
                        if (free < 1) v[i] = 0;
                    }
            }
            else off = d;
            rb.transform.position += off;
            float ang = w.magnitude * dt;
            if (ang > 1e-7f) rb.transform.rotation = Quaternion.AngleAxis(ang * Mathf.Rad2Deg, w.normalized) * rb.transform.rotation;
            rb.velocity = v;
            rb.angularVelocity = w;
        }

        // The share of the move d (from offset 'from') that is free, checked every stride along the way.
        static float Free(List<(Shape own, Shape other)> pairs, Vector3 from, Vector3 d, float stride)
        {
            int n = Math.Min(64, Math.Max(1, (int)Math.Ceiling(d.magnitude / stride)));
            for (int i = 1; i <= n; i++)
            {
                if (!Blocked(pairs, from + d * (i / (float)n))) continue;
                float lo = (i - 1) / (float)n, hi = i / (float)n;
                for (int it = 0; it < 12; it++) { float m = (lo + hi) * 0.5f; if (Blocked(pairs, from + d * m)) hi = m; else lo = m; }
                return lo;
            }
            return 1;
        }

        static bool Blocked(List<(Shape own, Shape other)> pairs, Vector3 offset)
        {
            foreach (var (o, x) in pairs)
                if (Shape.Separation(o.Moved(offset), x) < -1e-4f) return true;
            return false;
        }

        /// <summary>
        /// The joint acts as a rigid rope of length max(minDistance, maxDistance) that only snaps
        /// the body back inside. It ignores spring and damper, whereas Unity's SpringJoint applies
        /// a spring force.
        /// </summary>
        static void Hold(SpringJoint j)
        {
            Rigidbody rb = j.GetComponent<Rigidbody>();
            if (rb == null || rb.isKinematic) return;
            Vector3 target = j.connectedBody != null ? j.connectedBody.transform.TransformPoint(j.connectedAnchor) : j.connectedAnchor;
            Vector3 d = j.transform.TransformPoint(j.anchor) - target;
            float len = Math.Max(j.minDistance, j.maxDistance), m = d.magnitude;
            if (m <= len || m < 1e-6f) return;
            Vector3 n = d / m;
            rb.transform.position -= n * (m - len);
            float outward = Vector3.Dot(rb.velocity, n);
            if (outward > 0) rb.velocity -= n * outward;
        }

        static void Contacts()
        {
            var all = Colliders(AllLayers, QueryTriggerInteraction.Collide);
            var bodies = all.ConvertAll(e => e.col.attachedRigidbody);
            var bounds = all.ConvertAll(e => { Bounds b = e.shape.bounds; b.extents += Vector3.one * Collider.contactOffset; return b; });
            var order = new List<int>();
            for (int i = 0; i < all.Count; i++) order.Add(i);
            order.Sort((x, y) => bounds[x].min.x.CompareTo(bounds[y].min.x));
            var now = new HashSet<Pair>();
            for (int oi = 0; oi < order.Count; oi++)
            {
                int i = order[oi];
                var (d, ds) = all[i];
                Rigidbody rd = bodies[i];
                float maxX = bounds[i].max.x;
                for (int ok = oi + 1; ok < order.Count && bounds[order[ok]].min.x <= maxX; ok++)
                {
                    int k = order[ok];
                    var (c, cs) = all[k];
                    Rigidbody rc = bodies[k];
                    if ((rd == null && rc == null && !(d is CharacterController) && !(c is CharacterController)) || (rd != null && rd == rc) || Ignored(d, c)) continue;
                    bool trigger = d.isTrigger || c.isTrigger;
                    if (!trigger && !((rd != null && !rd.isKinematic) || (rc != null && !rc.isKinematic))) continue;
                    if (!bounds[i].Intersects(bounds[k])) continue;
                    if (Shape.Separation(ds, cs) < (trigger ? 0 : Collider.contactOffset)) now.Add(new Pair(d, c, trigger));
                }
            }
            var events = new List<(Pair, string)>();
            foreach (Pair p in now)
                if (touching.Contains(p)) { if (p.trigger) events.Add((p, "OnTriggerStay")); }
                else events.Add((p, p.trigger ? "OnTriggerEnter" : "OnCollisionEnter"));
            foreach (Pair p in touching)
                if (!now.Contains(p) && p.a != null && p.b != null && p.a.Live && p.b.Live)
                    events.Add((p, p.trigger ? "OnTriggerExit" : "OnCollisionExit"));
            touching = now;
            foreach (var (p, msg) in events)
            {
                Send(p.a, p.b, msg, p.trigger);
                Send(p.b, p.a, msg, p.trigger);
            }
        }

        static void Send(Collider self, Collider other, string msg, bool trigger)
        {
            if (self == null || other == null) return;
            object arg = other;
            if (!trigger)
            {
                // The Collision carries one contact: the closest point on the other collider to
                // self's bounds centre, with its normal pointing toward self. Unity reports the
                // solver's real contact points.
                Vector3 at = self.bounds.center, point = other.ClosestPoint(at), n = (at - point).normalized;
                if (n == Vector3.zero) n = Vector3.up;
                Rigidbody rs = self.attachedRigidbody, ro = other.attachedRigidbody;
                arg = new Collision
                {
                    m_Collider = other,
                    m_Contacts = new[] { new ContactPoint { point = point, normal = n } },
                    relativeVelocity = (rs != null ? rs.velocity : Vector3.zero) - (ro != null ? ro.velocity : Vector3.zero)
                };
            }
            GameObject go = self.gameObject;
            go.SendMessage(msg, arg, SendMessageOptions.DontRequireReceiver);
            Rigidbody rb = self.attachedRigidbody;
            if (rb != null && rb.gameObject != go && rb.gameObject != null) rb.gameObject.SendMessage(msg, arg, SendMessageOptions.DontRequireReceiver);
        }
    }
}
