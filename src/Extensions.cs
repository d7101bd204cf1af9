using UnityEngine;

/// <summary>
/// Small geometry, transform, number and string helpers.
/// </summary>
public static class Extensions
{
    /// <summary>
    /// Distance from p to the nearest point of the segment a-b.
    /// </summary>
    public static float GetDistanceToLineSegment(Vector3 p, Vector3 a, Vector3 b)
    {
        Vector3 ab = b - a;
        float lengthSq = ab.sqrMagnitude;
        float t = lengthSq > 0f ? Mathf.Clamp01(Vector3.Dot(p - a, ab) / lengthSq) : 0f;
        return (p - (a + ab * t)).magnitude;
    }

    /// <summary>
    /// Where the ray (from its origin forward) crosses the segment p1-p2; false when it misses or
    /// runs parallel to it.
    /// </summary>
    public static bool IntersectWithLineSegment(this Ray2D ray, Vector2 p1, Vector2 p2, out Vector2 intersection)
    {
        intersection = Vector2.zero;
        Vector2 d = ray.direction;
        Vector2 e = p2 - p1;
        float denominator = d.x * e.y - d.y * e.x;
        if (Mathf.Abs(denominator) < 1e-8f)
            return false;

        Vector2 w = p1 - ray.origin;
        float t = (w.x * e.y - w.y * e.x) / denominator;   // along the ray
        float u = (w.x * d.y - w.y * d.x) / denominator;   // along the segment
        if (t < 0f || u < 0f || u > 1f)
            return false;

        intersection = ray.origin + d * t;
        return true;
    }

    /// <summary>
    /// The component T on the child at the given path or, failing that, on the first descendant
    /// with that name; null when there is none.
    /// </summary>
    public static T Find<T>(this Transform transform, string name) where T : Component
    {
        Transform child = transform.Find(name);
        if (child == null)
            child = transform.FindInChildrens(name);
        return child != null ? child.GetComponent<T>() : null;
    }

    /// <summary>
    /// Remainder that is never negative: -1.Mod(3) is 2.
    /// </summary>
    public static int Mod(this int value, int divisor)
    {
        int r = value % divisor;
        return r < 0 ? r + divisor : r;
    }

    /// <summary>
    /// A hash of the characters (32-bit FNV-1a) that is the same on every run and machine, unlike
    /// string.GetHashCode.
    /// </summary>
    public static int GetStableHashCode(this string text)
    {
        unchecked
        {
            uint hash = 2166136261;
            foreach (char c in text)
            {
                hash ^= c;
                hash *= 16777619;
            }
            return (int)hash;
        }
    }
}
