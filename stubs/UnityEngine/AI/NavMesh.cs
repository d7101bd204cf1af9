// Stand-in for Unity's UnityEngine.AI navigation (NavMeshAgent, NavMesh, NavMeshHit, NavMeshPath): the whole world is walkable; an agent goes in a straight line to its destination at its speed.
using System;

namespace UnityEngine.AI
{
    public enum NavMeshPathStatus { PathComplete, PathPartial, PathInvalid }

    public sealed class NavMeshPath
    {
        internal Vector3[] m_Corners = new Vector3[0];
        public Vector3[] corners { get { return (Vector3[])m_Corners.Clone(); } }
        public NavMeshPathStatus status { get; internal set; } = NavMeshPathStatus.PathInvalid;
    }

    public struct NavMeshHit
    {
        public Vector3 position { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public int mask { get; set; }
        public bool hit { get; set; }
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;
        /// <summary>The point itself is on the mesh.</summary>
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit { position = sourcePosition, normal = Vector3.up, distance = 0f, mask = 1, hit = true };
            return true;
        }
        /// <summary>A straight path: the two end points.</summary>
        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
        {
            path.m_Corners = new[] { sourcePosition, targetPosition };
            path.status = NavMeshPathStatus.PathComplete;
            return true;
        }
    }

    /// <summary>
    /// With updatePosition the agent moves its transform in its Update; without it, the agent's position is
    /// nextPosition, which the caller moves (as the game's Move does each frame from velocity).
    /// velocity is the speed-limited step toward the destination (no overshoot); it is zero once within stoppingDistance.
    /// </summary>
    public class NavMeshAgent : Behaviour
    {
        /// <summary>
        /// Only speed, angularSpeed and stoppingDistance (with the update flags) shape movement
        /// here. Acceleration, braking, radius and avoidance are not modelled, so the agent is at
        /// full speed at once and passes through others, unlike Unity's.
        /// </summary>
        public float speed = 3.5f, angularSpeed = 120f, acceleration = 8f, stoppingDistance, radius = 0.5f, height = 2f, baseOffset;
        public bool autoBraking = true, autoRepath = true, autoTraverseOffMeshLink = true;
        public bool updatePosition = true, updateRotation = true, updateUpAxis = true;
        public int avoidancePriority = 50, areaMask = NavMesh.AllAreas, agentTypeID;
        [NonSerialized] Vector3 m_Destination;
        [NonSerialized] Vector3? m_Next;
        [NonSerialized] bool m_HasPath;
        public bool isStopped { get; set; }

        Vector3 Position { get { if (updatePosition) return transform.position; if (!m_Next.HasValue) m_Next = transform.position; return m_Next.Value; } }

        public bool isOnNavMesh { get { return enabled && gameObject.activeInHierarchy; } }
        /// <summary>
        /// Always false: here the path exists as soon as SetDestination returns, while Unity may
        /// leave it pending for some frames.
        /// </summary>
        public bool pathPending { get { return false; } }
        public Vector3 destination { get { return m_HasPath ? m_Destination : Position; } set { SetDestination(value); } }
        public Vector3 nextPosition
        {
            get { return Position; }
            set { m_Next = value; if (updatePosition) transform.position = value; }
        }
        public NavMeshPath path
        {
            get { var p = new NavMeshPath(); if (m_HasPath) NavMesh.CalculatePath(Position, m_Destination, areaMask, p); return p; }
            set { SetPath(value); }
        }
        public float remainingDistance { get { if (!m_HasPath) return 0f; float d = Vector3.Distance(Position, m_Destination); return d < 1e-4f ? 0f : d; } }

        Vector3 Velocity(bool limitToArrival)
        {
            if (!m_HasPath || isStopped || !isOnNavMesh) return Vector3.zero;
            var diff = m_Destination - Position;
            float d = diff.magnitude, dt = Time.deltaTime;
            if (d <= stoppingDistance || d <= 1e-4f) return Vector3.zero;
            return diff / d * (limitToArrival && dt > 0f ? Mathf.Min(speed, d / dt) : speed);
        }
        public Vector3 velocity { get { return Velocity(true); } }
        public Vector3 desiredVelocity { get { return Velocity(false); } }

        public bool SetDestination(Vector3 target)
        {
            if (!isOnNavMesh) { Debug.LogError("\"SetDestination\" can only be called on an active agent that has been placed on a NavMesh."); return false; }
            m_Destination = target; m_HasPath = true;
            return true;
        }
        public bool SetPath(NavMeshPath path)
        {
            if (path == null || path.m_Corners.Length == 0) { ResetPath(); return false; }
            return SetDestination(path.m_Corners[path.m_Corners.Length - 1]);
        }
        public bool CalculatePath(Vector3 targetPosition, NavMeshPath path) { return NavMesh.CalculatePath(Position, targetPosition, areaMask, path); }
        public void ResetPath() { m_HasPath = false; }
        public void Move(Vector3 offset) { nextPosition = Position + offset; }

        void Update()
        {
            var v = velocity;
            if (updatePosition) transform.position += v * Time.deltaTime;
            var flat = new Vector3(v.x, 0f, v.z);
            if (updateRotation && flat.sqrMagnitude > 1e-8f)
                transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(flat), angularSpeed * Time.deltaTime);
        }
    }
}
