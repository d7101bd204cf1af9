/*
 * Stores a unit path as a polyline of world points and answers geometric queries on it: length,
 * nearest vertex or segment, distance, segment direction, an XZ-plane ray hit and the base icon
 * position. Editing helpers move, insert or remove points. Path.Id names a path by its container's
 * name and sibling index and resolves it back through PathsContainer.Instances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TDCore
{
    [AddComponentMenu("TDCore/Path")]
    public partial class Path : MonoBehaviour
    {
        [Serializable]
        public class Id
        {
            public string containerName;
            public int index;

            public Id(string pathContainerName, int pathIndex)
            {
                containerName = pathContainerName;
                index = pathIndex;
            }

            /// <summary>
            /// "Lanes/2" gives ("Lanes", 2); a string without '/' or with a non-numeric tail gets
            /// index 0.
            /// </summary>
            public Id(string pathContainerNameAndIndex)
            {
                var tokens = pathContainerNameAndIndex.Split('/');
                containerName = tokens[0];
                if (!int.TryParse(tokens[tokens.Length - 1], out index))
                    index = 0;
            }

            /// <summary>
            /// With null, the fields keep their defaults: null name and index 0.
            /// </summary>
            public Id(Path path = null)
            {
                if (path != null)
                {
                    containerName = path.transform.parent.name;
                    index = path.transform.GetSiblingIndex();
                }
            }

            public static implicit operator Id(Path path)
            {
                return new Id(path);
            }

            /// <summary>
            /// Returns null when the container isn't registered or the index is outside its
            /// children.
            /// </summary>
            public Path GetPath()
            {
                PathsContainer container;
                if (PathsContainer.Instances.TryGetValue(containerName, out container))
                {
                    if (0 <= index && index < container.transform.childCount)
                        return container.transform.GetChild(index).GetComponent<Path>();
                }
                return null;
            }
        }

        [SerializeField, Range(0, 1)]
        private float baseIconDistance;
        [SerializeField]
        private bool showBaseIcon = true;

        public bool ShowBaseIcon { get { return showBaseIcon; } }
        public float BaseIconDistance { get { return baseIconDistance; } }

        /// <summary>
        /// A null or one-point list is replaced by a segment from Vector3.left to Vector3.right, so
        /// callers can always index the first and last points.
        /// </summary>
        public List<Vector3> Points
        {
            get
            {
                if (points == null || points.Count < 2)
                {
                    points = new List<Vector3> { Vector3.left, Vector3.right };
                }
                return points;
            }
        }

        public Vector3 Start
        {
            get { return Points[0]; }
        }

        public Vector3 Finish
        {
            get { return Points[Points.Count - 1]; }
        }

        public Vector3 this[int i]
        {
            // Out-of-range indices are clamped: -1 gives the start, any too-large index the
            // finish.
            get { return Points[Mathf.Clamp(i, 0, Points.Count - 1)]; }
        }

        /// <summary>
        /// Points (0,0,0), (3,0,0), (3,0,4) give 3 + 4 = 7.
        /// </summary>
        public float Length
        {
            get
            {
                var length = 0.0f;
                for (int i = 1; i < Points.Count; i++)
                {
                    length += Vector3.Distance(points[i], points[i - 1]);
                }
                return length;
            }
        }

        /// <summary>
        /// Compares squared distances, so threshold is in squared units: 4 accepts vertices within
        /// 2 units. Returns -1 when none is closer.
        /// </summary>
        public int GetNearestIndex(Vector3 pos, float threshold = float.MaxValue)
        {
            var distance = threshold;
            var index = -1;
            for (int i = 0; i < Points.Count; i++)
            {
                var d = (points[i] - pos).sqrMagnitude;
                if (d < distance)
                {
                    distance = d;
                    index = i;
                }
            }
            return index;
        }

        public Vector3 this[Vector3 pos]
        {
            set
            {
                var index = GetNearestIndex(pos);
                if (index >= 0)
                    points[index] = value;
            }
        }

        public bool RemoveNearest(Vector3 pos, float threshold = float.MaxValue)
        {
            // Never drops below two points; nothing is removed then, yet true is returned.
            if (points.Count <= 2)
                return true;

            var index = GetNearestIndex(pos, threshold);
            if (index < 0)
                return false;

            points.RemoveAt(index);
            return true;
        }

        public int CreateNearest(Vector3 pos, float threshold = float.MaxValue)
        {
            var index = GetNearestLineFirstIndex(pos, threshold);
            if (index < 0)
                return -1;

            // Inserts between the nearest segment's endpoints: for A, B, C with pos nearest BC the
            // first index is 1, so pos lands at index 2, which is returned.
            points.Insert(++index, pos);
            return index;
        }

        public int GetNearestLineFirstIndex(Vector3 pos, float threshold = float.MaxValue)
        {
            var distance = threshold;
            var index = -1;
            for (int i = 1; i < points.Count; i++)
            {
                var d = Extensions.GetDistanceToLineSegment(pos, points[i - 1], points[i]);
                if (d < distance)
                {
                    distance = d;
                    index = i - 1;
                }
            }
            return index;
        }

        public float GetDistance(Vector3 pos)
        {
            var distance = float.MaxValue;
            for (int i = 1; i < points.Count; i++)
            {
                var d = Extensions.GetDistanceToLineSegment(pos, points[i - 1], points[i]);
                if (d < distance)
                {
                    distance = d;
                }
            }
            return distance;
        }

        /// <summary>
        /// Checks vertices only, so the result is never below GetDistance; the square root is taken
        /// once.
        /// </summary>
        public float GetDistanceFast(Vector3 pos)
        {
            var distance = float.MaxValue;
            for (int i = 0; i < Points.Count; i++)
            {
                var d = (points[i] - pos).sqrMagnitude;
                if (d < distance)
                {
                    distance = d;
                }
            }
            return Mathf.Sqrt(distance);
        }

        public Vector3 GetDirection(int index)
        {
            // Clamped to the last segment, so index 5 on three points gives points[2] - points[1];
            // the vector is not normalized.
            index = Mathf.Clamp(index, 0, points.Count - 2);
            return points[index + 1] - points[index];
        }

        public int Raycast(Ray ray, out float distance)
        {
            // Height is ignored; the hit nearest the ray origin wins, and distance stays
            // float.MaxValue with -1 returned on a miss.
            var ray2 = new Ray2D(new Vector2(ray.origin.x, ray.origin.z), new Vector2(ray.direction.x, ray.direction.z));

            distance = float.MaxValue;
            var index = -1;
            for (int i = 1; i < Points.Count; i++)
            {
                Vector2 p1 = new Vector2(Points[i - 1].x, Points[i - 1].z);
                Vector2 p2 = new Vector2(Points[i].x, Points[i].z);

                Vector2 intersection;
                if (ray2.IntersectWithLineSegment(p1, p2, out intersection))
                {
                    var thisDistance = (ray2.origin - intersection).sqrMagnitude;
                    if (thisDistance < distance)
                    {
                        distance = thisDistance;
                        index = i - 1;
                    }
                }
            }
            if (index >= 0)
                distance = Mathf.Sqrt(distance);

            return index;
        }

        public Vector3 GetBaseIconPosition()
        {
            var count = Points.Count;
            if (count == 0)
                return Vector3.zero;
            if (count == 1)
                return Points[0];
            else
                return Vector3.Lerp(Points[count - 1], Points[count - 2], baseIconDistance);
        }

        public override string ToString()
        {
            // Length uses four significant digits, e.g. 12.3456 as 12.35.
            return string.Format("'{0}/{1}' Verts={2} Length={3}", transform.parent.name, name, Points.Count, Length.ToString("g4"));
        }

        public float GizmoColorHue
        {
            get
            {
                // Spreads hues over [0, 1): the third of four paths gives 2/4 = 0.5.
                return (float)transform.GetSiblingIndex() / (float)transform.parent.childCount;
            }
        }
    }
}
