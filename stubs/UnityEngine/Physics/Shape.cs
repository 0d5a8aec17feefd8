// Stand-in for the engine's collision geometry: the world shape of a collider (oriented box, sphere or
// capsule) with ray, closest-point and separation tests used by Physics and CharacterController.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Only boxes, spheres and capsules exist as kinds here, so Unity's mesh, terrain and wheel
    /// colliders have no shape.
    /// </summary>
    internal struct Shape
    {
        public const int Box = 0, Sphere = 1, Capsule = 2;
        public int kind;
        public Vector3 c, h, a, b; // box: center c, rotation r, half extents h; sphere: c; capsule: segment a-b
        public Quaternion r;
        public float rad;
        public Bounds bounds; // world box around the shape

        public static Shape MakeBox(Vector3 c, Quaternion r, Vector3 h) =>
            new Shape { kind = Box, c = c, r = r, h = new Vector3(Math.Abs(h.x), Math.Abs(h.y), Math.Abs(h.z)) }.Boxed();
        public static Shape MakeSphere(Vector3 c, float rad) => new Shape { kind = Sphere, c = c, a = c, b = c, rad = rad, r = Quaternion.identity }.Boxed();
        public static Shape MakeCapsule(Vector3 a, Vector3 b, float rad) =>
            new Shape { kind = Capsule, a = a, b = b, c = (a + b) * 0.5f, rad = rad, r = Quaternion.identity }.Boxed();

        public Shape Moved(Vector3 d) { Shape s = this; s.c += d; s.a += d; s.b += d; s.bounds.center += d; return s; }

        public Shape Inflated(float e)
        {
            Shape s = this;
            if (kind == Box) s.h += new Vector3(e, e, e); else s.rad += e;
            return s.Boxed();
        }

        Shape Boxed() { bounds = ComputeBounds(); return this; }

        Bounds ComputeBounds()
        {
            if (kind == Box)
            {
                Vector3 ax = r * new Vector3(h.x, 0, 0), ay = r * new Vector3(0, h.y, 0), az = r * new Vector3(0, 0, h.z);
                Vector3 e = new Vector3(Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x),
                    Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y), Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
                return new Bounds(c, e * 2f);
            }
            Bounds bb = new Bounds(a, Vector3.zero);
            bb.Encapsulate(b);
            bb.extents += new Vector3(rad, rad, rad);
            return bb;
        }

        public static Vector3 ClosestOnSegment(Vector3 a, Vector3 b, Vector3 p)
        {
            Vector3 ab = b - a;
            float l = Vector3.Dot(ab, ab);
            return l < 1e-12f ? a : a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / l);
        }

        public Vector3 ClosestPoint(Vector3 p)
        {
            if (kind == Box)
            {
                Vector3 l = Quaternion.Inverse(r) * (p - c);
                l = new Vector3(Mathf.Clamp(l.x, -h.x, h.x), Mathf.Clamp(l.y, -h.y, h.y), Mathf.Clamp(l.z, -h.z, h.z));
                return c + r * l;
            }
            Vector3 q = ClosestOnSegment(a, b, p);
            Vector3 d = p - q;
            return d.sqrMagnitude <= rad * rad ? p : q + d.normalized * rad;
        }

        // Distance between the shapes' surfaces; negative when they overlap (approximate depth).
        public static float Separation(Shape s, Shape t)
        {
            if (s.kind != Box && t.kind == Box) { Shape x = s; s = t; t = x; }
            if (s.kind == Box && t.kind == Box) return BoxBox(s, t);
            if (s.kind == Box)
            {
                Vector3 p = ClosestOnSegment(t.a, t.b, s.c), q = s.c;
                for (int i = 0; i < 24; i++)
                {
                    q = s.ClosestPoint(p);
                    Vector3 np = ClosestOnSegment(t.a, t.b, q);
                    if ((np - p).sqrMagnitude < 1e-12f) { p = np; break; }
                    p = np;
                }
                float d = (p - q).magnitude;
                return d < 1e-6f ? -t.rad - s.Depth(p) : d - t.rad;
            }
            SegmentSegment(s.a, s.b, t.a, t.b, out Vector3 p1, out Vector3 p2);
            return (p1 - p2).magnitude - s.rad - t.rad;
        }

        // Depth of an inside point below the box surface.
        float Depth(Vector3 p)
        {
            Vector3 l = Quaternion.Inverse(r) * (p - c);
            return Math.Max(0, Math.Min(h.x - Math.Abs(l.x), Math.Min(h.y - Math.Abs(l.y), h.z - Math.Abs(l.z))));
        }

        static float BoxBox(Shape s, Shape t)
        {
            Vector3[] A = { s.r * Vector3.right, s.r * Vector3.up, s.r * Vector3.forward };
            Vector3[] B = { t.r * Vector3.right, t.r * Vector3.up, t.r * Vector3.forward };
            Vector3 d = t.c - s.c;
            float best = float.NegativeInfinity;
            void Axis(Vector3 n)
            {
                float m = n.magnitude;
                if (m < 1e-4f) return;
                n /= m;
                float ra = s.h.x * Math.Abs(Vector3.Dot(A[0], n)) + s.h.y * Math.Abs(Vector3.Dot(A[1], n)) + s.h.z * Math.Abs(Vector3.Dot(A[2], n));
                float rb = t.h.x * Math.Abs(Vector3.Dot(B[0], n)) + t.h.y * Math.Abs(Vector3.Dot(B[1], n)) + t.h.z * Math.Abs(Vector3.Dot(B[2], n));
                best = Math.Max(best, Math.Abs(Vector3.Dot(d, n)) - ra - rb);
            }
            for (int i = 0; i < 3; i++) { Axis(A[i]); Axis(B[i]); }
            for (int i = 0; i < 3; i++) for (int j = 0; j < 3; j++) Axis(Vector3.Cross(A[i], B[j]));
            return best;
        }

        static void SegmentSegment(Vector3 p1, Vector3 q1, Vector3 p2, Vector3 q2, out Vector3 c1, out Vector3 c2)
        {
            Vector3 d1 = q1 - p1, d2 = q2 - p2, r = p1 - p2;
            float a = Vector3.Dot(d1, d1), e = Vector3.Dot(d2, d2), f = Vector3.Dot(d2, r), s, t;
            if (a < 1e-12f && e < 1e-12f) { c1 = p1; c2 = p2; return; }
            if (a < 1e-12f) { s = 0; t = Mathf.Clamp01(f / e); }
            else
            {
                float cc = Vector3.Dot(d1, r);
                if (e < 1e-12f) { t = 0; s = Mathf.Clamp01(-cc / a); }
                else
                {
                    float bb = Vector3.Dot(d1, d2), den = a * e - bb * bb;
                    s = den > 1e-12f ? Mathf.Clamp01((bb * f - cc * e) / den) : 0;
                    t = (bb * s + f) / e;
                    if (t < 0) { t = 0; s = Mathf.Clamp01(-cc / a); }
                    else if (t > 1) { t = 1; s = Mathf.Clamp01((bb - cc) / a); }
                }
            }
            c1 = p1 + d1 * s; c2 = p2 + d2 * t;
        }

        // Entry distance of a ray (unit dir) into the shape; no hit when the origin is inside.
        public bool Ray(Vector3 o, Vector3 dir, float max, out float dist, out Vector3 normal)
        {
            dist = 0; normal = Vector3.zero;
            if (kind == Box)
            {
                Quaternion inv = Quaternion.Inverse(r);
                Vector3 lo = inv * (o - c), ld = inv * dir;
                float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
                int axis = -1; float sign = 0;
                for (int i = 0; i < 3; i++)
                {
                    if (Math.Abs(ld[i]) < 1e-9f)
                    {
                        if (Math.Abs(lo[i]) > h[i]) return false;
                        continue;
                    }
                    float t1 = (-h[i] - lo[i]) / ld[i], t2 = (h[i] - lo[i]) / ld[i];
                    float s = -1;
                    if (t1 > t2) { float x = t1; t1 = t2; t2 = x; s = 1; }
                    if (t1 > tmin) { tmin = t1; axis = i; sign = s; }
                    tmax = Math.Min(tmax, t2);
                }
                if (axis < 0 || tmin > tmax || tmin < 0 || tmin > max) return false;
                Vector3 n = Vector3.zero; n[axis] = sign;
                dist = tmin; normal = r * n;
                return true;
            }
            if ((ClosestOnSegment(a, b, o) - o).sqrMagnitude <= rad * rad) return false;
            float best = float.PositiveInfinity;
            SphereRay(a, o, dir, ref best);
            if (kind == Capsule)
            {
                SphereRay(b, o, dir, ref best);
                Vector3 ax = b - a;
                float len = ax.magnitude;
                if (len > 1e-6f)
                {
                    ax /= len;
                    Vector3 po = o - a, dp = dir - ax * Vector3.Dot(dir, ax), op = po - ax * Vector3.Dot(po, ax);
                    float qa = Vector3.Dot(dp, dp), qb = 2 * Vector3.Dot(dp, op), qc = Vector3.Dot(op, op) - rad * rad;
                    float disc = qb * qb - 4 * qa * qc;
                    if (qa > 1e-12f && disc >= 0)
                    {
                        float t = (-qb - (float)Math.Sqrt(disc)) / (2 * qa);
                        float along = Vector3.Dot(po + dir * t, ax);
                        if (t >= 0 && along >= 0 && along <= len && t < best) best = t;
                    }
                }
            }
            if (best > max) return false;
            dist = best;
            Vector3 hp = o + dir * best;
            normal = (hp - ClosestOnSegment(a, b, hp)).normalized;
            return true;
        }

        void SphereRay(Vector3 center, Vector3 o, Vector3 dir, ref float best)
        {
            Vector3 m = o - center;
            float bq = Vector3.Dot(m, dir), cq = Vector3.Dot(m, m) - rad * rad, disc = bq * bq - cq;
            if (disc < 0) return;
            float t = -bq - (float)Math.Sqrt(disc);
            if (t >= 0 && t < best) best = t;
        }
    }
}
