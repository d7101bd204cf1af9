// Stand-in for Unity's 3D physics queries (UnityEngine.Collider, SphereCollider, BoxCollider, CapsuleCollider, Physics, RaycastHit): colliders as simple shapes in world space, overlap and ray queries filtered by layer mask; no simulation.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    public abstract class Collider : Component
    {
        bool m_Enabled = true;
        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public bool isTrigger;
        /// <summary>
        /// The box is computed from the shape even when the collider is disabled. Unity returns an
        /// empty box for a disabled collider or an inactive object.
        /// </summary>
        public Bounds bounds { get { var b = new Bounds(Corners()[0], Vector3.zero); foreach (var p in Corners()) b.Encapsulate(p); return b; } }
        /// <summary>The point of the shape nearest to p (p itself when inside).</summary>
        public Vector3 ClosestPoint(Vector3 p) { return Closest(p); }
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default(RaycastHit);
            if (!RayTest(ray.origin, ray.direction, out float t, out Vector3 n) || t > maxDistance) return false;
            hitInfo = new RaycastHit { point = ray.GetPoint(t), normal = n, distance = t, m_Collider = this };
            return true;
        }
        internal abstract Vector3 Closest(Vector3 p);
        /// <summary>First entry of the ray (unit direction) into the shape; a ray starting inside hits nothing, as in Unity.</summary>
        internal abstract bool RayTest(Vector3 o, Vector3 d, out float t, out Vector3 normal);
        internal abstract Vector3[] Corners();
        internal float MaxScale(int skipAxis = -1)
        {
            var s = transform.lossyScale; float m = 0f;
            for (int i = 0; i < 3; i++) if (i != skipAxis) m = Mathf.Max(m, Mathf.Abs(s[i]));
            return m;
        }
        internal static bool RaySphere(Vector3 o, Vector3 d, Vector3 c, float r, out float t)
        {
            var m = o - c; float b = Vector3.Dot(m, d), cc = Vector3.Dot(m, m) - r * r, disc = b * b - cc;
            t = disc < 0f ? -1f : -b - Mathf.Sqrt(disc);
            return cc > 0f && t >= 0f;
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        Vector3 C => transform.TransformPoint(center);
        float R => radius * MaxScale();
        internal override Vector3 Closest(Vector3 p) { var d = p - C; return d.magnitude <= R ? p : C + d.normalized * R; }
        internal override bool RayTest(Vector3 o, Vector3 d, out float t, out Vector3 n)
        {
            bool hit = RaySphere(o, d, C, R, out t);
            n = hit ? (o + d * t - C).normalized : Vector3.zero;
            return hit;
        }
        internal override Vector3[] Corners() { var e = Vector3.one * R; return new[] { C - e, C + e }; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        internal override Vector3 Closest(Vector3 p)
        {
            Vector3 lp = transform.InverseTransformPoint(p), lo = center - size * 0.5f, hi = center + size * 0.5f;
            var q = Vector3.Max(lo, Vector3.Min(hi, lp));
            return q == lp ? p : transform.TransformPoint(q);
        }
        internal override bool RayTest(Vector3 o, Vector3 d, out float t, out Vector3 n)
        {
            // In the box's own space the ray stays a line with the same parameter t (the map is affine).
            Vector3 lo = transform.InverseTransformPoint(o), ld = transform.InverseTransformVector(d), min = center - size * 0.5f, max = center + size * 0.5f;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity; int axis = 0;
            t = 0f; n = Vector3.zero;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(ld[i]) < 1e-9f) { if (lo[i] < min[i] || lo[i] > max[i]) return false; continue; }
                float t1 = (min[i] - lo[i]) / ld[i], t2 = (max[i] - lo[i]) / ld[i];
                if (t1 > t2) { var s = t1; t1 = t2; t2 = s; }
                if (t1 > tmin) { tmin = t1; axis = i; }
                tmax = Mathf.Min(tmax, t2);
                if (tmin > tmax) return false;
            }
            if (tmin < 0f) return false;
            var ln = Vector3.zero; ln[axis] = ld[axis] > 0 ? -1f : 1f;
            t = tmin; n = (transform.rotation * ln).normalized;
            return true;
        }
        internal override Vector3[] Corners()
        {
            var list = new Vector3[8];
            for (int i = 0; i < 8; i++)
                list[i] = transform.TransformPoint(center + Vector3.Scale(size * 0.5f, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1)));
            return list;
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f, height = 2f;
        /// <summary>0 = X, 1 = Y, 2 = Z axis of the object.</summary>
        public int direction = 1;
        float R => radius * MaxScale(direction);
        void Ends(out Vector3 a, out Vector3 b)
        {
            var axis = Vector3.zero; axis[direction] = 1f;
            float half = Mathf.Max(0f, height * 0.5f * Mathf.Abs(transform.lossyScale[direction]) - R);
            Vector3 c = transform.TransformPoint(center), w = (transform.rotation * axis) * half;
            a = c - w; b = c + w;
        }
        static Vector3 OnSegment(Vector3 a, Vector3 b, Vector3 p)
        {
            var ab = b - a; float len2 = ab.sqrMagnitude;
            return len2 < 1e-12f ? a : a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / len2);
        }
        internal override Vector3 Closest(Vector3 p)
        {
            Ends(out var a, out var b); var q = OnSegment(a, b, p); var d = p - q;
            return d.magnitude <= R ? p : q + d.normalized * R;
        }
        internal override bool RayTest(Vector3 o, Vector3 d, out float t, out Vector3 n)
        {
            Ends(out var a, out var b); float r = R; t = float.PositiveInfinity; n = Vector3.zero;
            if ((o - OnSegment(a, b, o)).sqrMagnitude <= r * r) return false;
            foreach (var c in new[] { a, b })
                if (RaySphere(o, d, c, r, out float ts) && ts < t) { t = ts; n = (o + d * ts - c).normalized; }
            float len = (b - a).magnitude;
            if (len > 1e-6f)
            {
                Vector3 u = (b - a) / len, m = o - a, dp = d - u * Vector3.Dot(d, u), mp = m - u * Vector3.Dot(m, u);
                float qa = Vector3.Dot(dp, dp), qb = Vector3.Dot(mp, dp), qc = Vector3.Dot(mp, mp) - r * r, disc = qb * qb - qa * qc;
                if (qa > 1e-12f && disc >= 0f)
                {
                    float tc = (-qb - Mathf.Sqrt(disc)) / qa, s = Vector3.Dot(m + d * tc, u);
                    if (tc >= 0f && s >= 0f && s <= len && tc < t) { t = tc; n = (mp + dp * tc).normalized; }
                }
            }
            return !float.IsPositiveInfinity(t);
        }
        internal override Vector3[] Corners() { Ends(out var a, out var b); var e = Vector3.one * R; return new[] { a - e, a + e, b - e, b + e }; }
    }

    public struct RaycastHit
    {
        internal Collider m_Collider;
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get { return m_Collider; } }
        /// <summary>
        /// This is always the collider's own transform. In Unity, a hit on a collider attached to a
        /// rigidbody gives the rigidbody's transform.
        /// </summary>
        public Transform transform { get { return m_Collider != null ? m_Collider.transform : null; } }
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2, DefaultRaycastLayers = ~IgnoreRaycastLayer, AllLayers = -1;
        public static bool queriesHitTriggers = true;
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

        static IEnumerable<Collider> Candidates(int mask, QueryTriggerInteraction q)
        {
            bool triggers = q == QueryTriggerInteraction.UseGlobal ? queriesHitTriggers : q == QueryTriggerInteraction.Collide;
            return Object.FindObjectsOfType<Collider>().Where(c => c.enabled && (mask & (1 << c.gameObject.layer)) != 0 && (triggers || !c.isTrigger));
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Candidates(layerMask, queryTriggerInteraction).Where(c => (c.Closest(position) - position).sqrMagnitude <= radius * radius).ToArray();
        }

        /// <summary>All hits along the ray, nearest first.</summary>
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            var hits = new List<RaycastHit>();
            var ray = new Ray(origin, direction);
            foreach (var c in Candidates(layerMask, queryTriggerInteraction))
                if (c.Raycast(ray, out var h, maxDistance)) hits.Add(h);
            // The stub sorts the hits by distance. Unity's RaycastAll returns them in no set
            // order.
            return hits.OrderBy(h => h.distance).ToArray();
        }
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return RaycastAll(ray.origin, ray.direction, maxDistance, layerMask, queryTriggerInteraction);
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            var hits = RaycastAll(origin, direction, maxDistance, layerMask, queryTriggerInteraction);
            hitInfo = hits.Length > 0 ? hits[0] : default(RaycastHit);
            return hits.Length > 0;
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Raycast(origin, direction, out _, maxDistance, layerMask, queryTriggerInteraction);
        }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        }
        public static bool Raycast(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Raycast(ray.origin, ray.direction, out _, maxDistance, layerMask, queryTriggerInteraction);
        }
    }
}
