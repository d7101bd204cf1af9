/*
 * Finds where a ray meets a plane by moving along the ray by the ratio of the two dot products
 * against the plane normal.
 */
using UnityEngine;

namespace TDCore {
    public static class Geometry {
        public static Vector3 IntersectRayWithPlane(
            Ray ray, Vector3 planeOrigin, Vector3 planeNormal) =>
                ray.origin +
                ray.direction *
                Vector3.Dot(planeOrigin - ray.origin, planeNormal) /
                Vector3.Dot(ray.direction, planeNormal);
    }
}
