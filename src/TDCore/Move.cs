/*
 * Drives a unit whose NavMeshAgent only plans paths: the code turns and moves the transform itself
 * each step and feeds the result back to the agent. The mode (stop, turn toward a point, go to a
 * point, follow a Path) picks what UpdateMovement does, and on the server UpdateTarget switches
 * modes as goals are reached. Clients run the same movement locally. The server marks mode,
 * destination, position and yaw as dirty and sends them in a compact custom format. Clients blend
 * small position errors in over the send interval and snap to large ones.
 */
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;
using UnityEngine.Networking;

namespace TDCore
{
    [
        RequireComponent(typeof (NavMeshAgent)),
        AddComponentMenu("TDCore/Unit/Move")
    ]
    public class Move : NetworkBehaviour, IUpgradableComponent
    {
        /// <summary>
        /// Agent speed per upgrade level, indexed by level and read through GetUpgrade.
        /// </summary>
        public float[] upgrades;

        public enum Mode
        {
            Stop,
            LookAtPoint,
            MoveToPoint,
            MoveByPath
        }

        /// <summary>
        /// Backing field; FollowPath writes it directly to switch to MoveByPath without going
        /// through the setter.
        /// </summary>
        private Mode _currentMode;

        /// <summary>
        /// Path used by MoveByPath; it can be preset in the inspector and is replaced by FollowPath
        /// or by a received mode update.
        /// </summary>
        [SerializeField] private Path pathToFollow;

        public readonly UnityEvent OnStart = new UnityEvent();
        public readonly UnityEvent OnStop = new UnityEvent();
        public readonly UnityEvent OnPathFinish = new UnityEvent();

        public Mode CurrentMode
        {
            get { return _currentMode; }
            // Repeats are ignored, so events fire only on a real change. Entering Stop pins the
            // agent's destination to the current position. Entering MoveByPath restarts the stored
            // path from its nearest segment. With no stored path, FollowPath turns the mode back
            // to Stop.
            set
            {
                if (_currentMode == value) return;

                SetDirtyBit(syncBitMode);
                switch (_currentMode = value)
                {
                    case Mode.Stop:
                        Destination = transform.position;
                        break;
                    case Mode.MoveByPath:
                        FollowPath(pathToFollow, true);
                        break;
                }

                // Reads the field after the switch, so a Stop set inside FollowPath chooses
                // OnStop.
                if (_currentMode == Mode.Stop)
                    OnStop.Invoke();
                else
                    OnStart.Invoke();
            }
        }

        public void ApplyLevel(int level)
        {
            navMeshAgent.speed = GetUpgrade(level);
        }

        /// <summary>
        /// Falls back to the current agent speed when upgrades is null or too short: with three
        /// entries, level 3 keeps the speed as it is.
        /// </summary>
        public float GetUpgrade(int level)
        {
            if (upgrades != null && upgrades.Length > level)
                return upgrades[level];
            return navMeshAgent.speed;
        }

        public Vector3 Destination
        {
            get { return navMeshAgent.destination; }
            // A destination the agent can't take (off the NavMesh, or rejected by SetDestination)
            // is dropped: the agent keeps its old one and nothing is marked for sync.
            private set
            {
                if (navMeshAgent.isOnNavMesh && navMeshAgent.SetDestination(value))
                    SetDirtyBit(syncBitDestination);
            }
        }

        public float StoppingDistance
        {
            get { return navMeshAgent.stoppingDistance; }
        }

        public bool IsDestinationReached
        {
            // pathPending is tested first because remainingDistance isn't final while a path is
            // still being computed.
            get { return !navMeshAgent.pathPending && navMeshAgent.remainingDistance <= navMeshAgent.stoppingDistance; }
        }

        public Vector3 TargetPosition
        {
            get { return navMeshAgent.destination; }
        }

        public float TargetAngleY
        {
            get
            {
                // Atan2(x, z) gives the yaw from +Z toward +X, as Unity's Y rotation does: a point
                // straight along +X gives 90. Within distanceEpsilonSq the current yaw is kept,
                // since a near-zero vector has no direction.
                Vector3 difference = navMeshAgent.destination - transform.position;
                return difference.sqrMagnitude > distanceEpsilonSq
                    ? Mathf.Atan2(difference.x, difference.z)*Mathf.Rad2Deg
                    : transform.eulerAngles.y;
            }
        }

        public Quaternion TargetRotation
        {
            get { return Quaternion.Euler(0f, TargetAngleY, 0f); }
        }

        public float Speed
        {
            get { return navMeshAgent.speed; }
            set { navMeshAgent.speed = value; }
        }

        /// <summary>
        /// A target within distanceEpsilonSq of the unit counts as already reached and stops it
        /// instead of starting a zero-length move.
        /// </summary>
        public void MoveTo(Vector3 destination)
        {
            if ((transform.position - destination).sqrMagnitude > distanceEpsilonSq)
            {
                CurrentMode = Mode.MoveToPoint;
                Destination = destination;
            }
            else
                CurrentMode = Mode.Stop;
        }

        /// <summary>
        /// The agent still plans a path to the point, but in LookAtPoint mode UpdateMovement only
        /// turns the unit. UpdateTarget stops it once it faces the point within 1 degree.
        /// </summary>
        public void LookAt(Vector3 destination)
        {
            CurrentMode = Mode.LookAtPoint;
            Destination = destination;
        }

        private int pathToFollowIndex;

        /// <summary>
        /// Setting the index also sends the agent to that path point, so advancing and retargeting
        /// happen together.
        /// </summary>
        private int PathToFollowIndex
        {
            get { return pathToFollowIndex; }
            set { Destination = pathToFollow[pathToFollowIndex = value]; }
        }

        /// <summary>
        /// Squared straight-line distance from the unit to its path's finish, or 0 with no path;
        /// Sight reads 0 as "no path" and falls back to plain distance.
        /// </summary>
        public float SqrDistanceToPathFinish
        {
            get
            {
                return pathToFollow
                    ? (pathToFollow.Finish - transform.position).sqrMagnitude
                    : 0;
            }
        }

        /// <summary>
        /// Null stops the unit. Otherwise the mode field is set directly, which bypasses the
        /// setter, so the switch neither re-enters FollowPath nor fires OnStart. With
        /// continueFromNearest, a nearest-line result of 2 sends the unit to point 3, ahead of
        /// where it already is; otherwise it starts at point 0.
        /// </summary>
        public void FollowPath(Path path, bool continueFromNearest)
        {
            if (path == null)
            {
                CurrentMode = Mode.Stop;
                return;
            }

            SetDirtyBit(syncBitMode);
            _currentMode = Mode.MoveByPath;
            pathToFollow = path;
            PathToFollowIndex = continueFromNearest
                ? pathToFollow.GetNearestLineFirstIndex(transform.position, float.MaxValue) + 1
                : 0;
        }

        protected void Awake()
        {
            navMeshAgent = GetComponent<NavMeshAgent>();
            // With these off the agent no longer moves or turns the transform; MoveToTarget and
            // LookAtTarget do that instead.
            navMeshAgent.updateRotation = navMeshAgent.updatePosition = navMeshAgent.updateUpAxis = false;

            // A unit with Health disables this component while dead, which halts both update
            // loops.
            var health = GetComponent<Health>();
            if (health)
                health.onHealthChange.AddListener((a, h, c) => enabled = h.IsAlive);

            // On the server a stop forces position and yaw into the next update, so clients end on
            // the server's resting pose rather than on the last thresholded sample.
            OnStop.AddListener(() => { if (isServer) SetDirtyBit(syncBitPosition | syncBitRotation); });
        }

        #region Sync

        /// <summary>
        /// Time already moved by Update on a host that is both server and client; FixedUpdate
        /// subtracts it so the unit isn't moved twice.
        /// </summary>
        private float framesDuration;
        /// <summary>
        /// Bit flags in the header byte written by OnSerialize; each set bit means its section
        /// follows.
        /// </summary>
        private const uint syncBitMode = 1;
        private const uint syncBitDestination = 2;
        private const uint syncBitPosition = 4;
        private const uint syncBitRotation = 8;

        #region Utils

        /// <summary>
        /// Maps 0–360 degrees onto a byte: 90 gives 64.25, stored as 64 and read back as about
        /// 90.35; 360 wraps to 0.
        /// </summary>
        private static byte AngleToByte(float degrees)
        {
            return (byte) Mathf.Repeat(255f*degrees/360f + 0.5f, 255);
        }

        private static float ByteToAngle(byte scaled)
        {
            return 360f*scaled/255;
        }

        private const float maxAxisPosition = 10f;

        /// <summary>
        /// Clamps to ±maxAxisPosition and maps onto 0–255, about 0.078 units per step: 5 gives
        /// 191.25, rounded to 191 and read back as about 4.98. Anything beyond 10 arrives as 10.
        /// </summary>
        private static byte AxisToByte(float position)
        {
            return (byte) Mathf.RoundToInt(Mathf.Clamp01(0.5f + 0.5f*position/maxAxisPosition)*255);
        }

        private static float ByteToAxis(byte position)
        {
            return (position/127.5f - 1)*maxAxisPosition;
        }

        /// <summary>
        /// Only x and z are sent; the reader returns y as 0.
        /// </summary>
        private static void WriteVectorAsBytes(NetworkWriter writer, Vector3 vector)
        {
            writer.Write(AxisToByte(vector.x));
            writer.Write(AxisToByte(vector.z));
        }

        private static Vector3 ReadVectorAsBytes(NetworkReader reader)
        {
            Vector3 vector = Vector3.zero;
            vector.x = ByteToAxis(reader.ReadByte());
            vector.z = ByteToAxis(reader.ReadByte());
            return vector;
        }

        #endregion

        /// <summary>
        /// Only the server changes modes here. timeCorrection is the part of the fixed step that
        /// Update hasn't already moved. With a 0.02 s step and 0.016 s already moved, it moves
        /// 0.004 s. If Update moved 0.05 s, nothing moves and the 0.03 s surplus carries to the
        /// next step. On a server with no client, framesDuration stays 0, so each step moves the
        /// full fixedDeltaTime.
        /// </summary>
        [ServerCallback]
        protected void FixedUpdate()
        {
            if (!NetworkServer.active)
                return;

            UpdateTarget();
            var timeCorrection = Time.fixedDeltaTime - framesDuration;
            if (timeCorrection > 0f)
            {
                UpdateMovement(timeCorrection);
                framesDuration = 0f;
            }
            else
                framesDuration -= Time.fixedDeltaTime;
        }

        /// <summary>
        /// Every client, the host included, moves the unit each frame and records the time moved
        /// for FixedUpdate.
        /// </summary>
        [ClientCallback]
        protected void Update()
        {
            if (!NetworkClient.active)
                return;

            framesDuration += Time.deltaTime;
            UpdateMovement(Time.deltaTime);
        }

        protected void UpdateTarget()
        {
            switch (CurrentMode)
            {
                case Mode.LookAtPoint:
                    float difference = Mathf.DeltaAngle(transform.eulerAngles.y, TargetAngleY);
                    if (Mathf.Abs(difference) < 1f)
                        CurrentMode = Mode.Stop;
                    break;
                case Mode.MoveToPoint:
                    if (IsDestinationReached)
                        CurrentMode = Mode.Stop;
                    break;
                case Mode.MoveByPath:
                    if (pathToFollow)
                    {
                        if (PathToFollowIndex < pathToFollow.Points.Count)
                        {
                            // A destination more than 0.1 units from the current point (for
                            // example after a rejected SetDestination) is issued again. The index
                            // advances only once the agent has really been sent to that point and
                            // has reached it.
                            if ((Destination - pathToFollow[PathToFollowIndex]).sqrMagnitude > 0.01f)
                                Destination = pathToFollow[PathToFollowIndex];
                            else if (IsDestinationReached)
                                PathToFollowIndex++;
                        }
                        else
                        {
                            // OnPathFinish fires before the switch to Stop, so listeners still see
                            // MoveByPath.
                            OnPathFinish.Invoke();
                            CurrentMode = Mode.Stop;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Writes a dirty byte, then only the flagged sections in a fixed order: mode (plus the
        /// path's container name and index when following a path), destination, position, yaw.
        /// OnDeserialize must read them in the same order. forceAll sets every bit, so a full state
        /// sends all four sections. The return value reports whether anything was written.
        /// </summary>
        public override bool OnSerialize(NetworkWriter writer, bool forceAll)
        {
            byte dirty = forceAll ? byte.MaxValue : (byte) syncVarDirtyBits;
            writer.Write(dirty);
            if ((dirty & syncBitMode) != 0)
            {
                writer.Write((byte) CurrentMode);
                if (CurrentMode == Mode.MoveByPath)
                {
                    var pathId = (Path.Id) pathToFollow;
                    writer.Write(pathId.containerName);
                    writer.Write(pathId.index);
                }
            }

            if ((dirty & syncBitDestination) != 0)
            {
                WriteVectorAsBytes(writer, Destination);
            }

            if ((dirty & syncBitPosition) != 0)
            {
                WriteVectorAsBytes(writer, transform.position);
            }

            if ((dirty & syncBitRotation) != 0)
            {
                writer.Write(AngleToByte(transform.eulerAngles.y));
            }

            return dirty != 0;
        }

        /// <summary>
        /// Offset between the last received position and the local one, shrunk each step by
        /// UpdateMovement; the two fields below hold the last position and rotation marked for
        /// sync.
        /// </summary>
        private Vector3 syncPositionError;
        private Vector3 syncOldPosition;
        private Quaternion syncOldRotation;

        public override void OnDeserialize(NetworkReader reader, bool initialState)
        {
            byte dirty = reader.ReadByte();

            if ((dirty & syncBitMode) != 0)
            {
                var mode = (Mode) reader.ReadByte();
                // The path is resolved before the mode is set, so the setter's MoveByPath branch
                // follows the received path.
                if (mode == Mode.MoveByPath)
                {
                    var containerName = reader.ReadString();
                    var index = reader.ReadInt32();
                    pathToFollow = new Path.Id(containerName, index).GetPath();
                }

                CurrentMode = mode;
            }

            if ((dirty & syncBitDestination) != 0)
            {
                Destination = ReadVectorAsBytes(reader);
            }

            if ((dirty & syncBitPosition) != 0)
            {
                var position = ReadVectorAsBytes(reader);
                syncPositionError = position - transform.position;
                // Errors up to 1 unit are kept and blended in by UpdateMovement; larger ones snap
                // the transform and clear the error.
                if (syncPositionError.sqrMagnitude > 1f)
                {
                    syncPositionError = Vector3.zero;
                    transform.position = position;
                }
            }

            if ((dirty & syncBitRotation) != 0)
            {
                transform.eulerAngles = new Vector3(0f, ByteToAngle(reader.ReadByte()), 0f);
            }
        }

        private void UpdateMovement(float dt)
        {
            // Each call removes the share dt divided by the send interval: with 0.4 left and dt
            // 0.1 it moves 0.08, leaving 0.32. The error keeps shrinking by the same share each
            // step.
            var positionCorrection = syncPositionError*dt/GetNetworkSendInterval();
            transform.position += positionCorrection;
            syncPositionError -= positionCorrection;

            switch (CurrentMode)
            {
                case Mode.LookAtPoint:
                    LookAtTarget(dt);
                    break;
                case Mode.MoveToPoint:
                case Mode.MoveByPath:
                    MoveToTarget(dt);
                    break;
            }

            // Position is marked dirty after moving more than 0.25 units from the last marked one,
            // and rotation after turning more than 5 degrees, which limits how often small changes
            // are sent.
            if ((transform.position - syncOldPosition).sqrMagnitude > 0.0625f)
            {
                syncOldPosition = transform.position;
                SetDirtyBit(syncBitPosition);
            }

            if (Quaternion.Angle(transform.rotation, syncOldRotation) > 5f)
            {
                syncOldRotation = transform.rotation;
                SetDirtyBit(syncBitRotation);
            }
        }

        /// <summary>
        /// Also used as the blending time for received position errors.
        /// </summary>
        public override float GetNetworkSendInterval()
        {
            return 0.5f;
        }

        #endregion

        protected NavMeshAgent navMeshAgent;
        /// <summary>
        /// Squared distance below which two points count as the same and a vector has no usable
        /// direction.
        /// </summary>
        protected const float distanceEpsilonSq = 0.0000152587890625f;

        protected virtual void LookAtTarget(float dt)
        {
            transform.rotation = Quaternion.RotateTowards(transform.rotation, TargetRotation, navMeshAgent.angularSpeed*dt);
        }

        protected virtual void MoveToTarget(float dt)
        {
            LookAtTarget(dt);
            // The transform moves by the agent's planned velocity, then is written back as
            // nextPosition so the agent's simulation follows the unit.
            transform.position += navMeshAgent.velocity*dt;
            navMeshAgent.nextPosition = transform.position;
        }

        protected virtual void OnDrawGizmosSelected()
        {
            // Reads the agent here because Awake hasn't run in edit mode. Blue goes to the
            // stopping point, faint blue covers the rest of the way to the destination, and
            // magenta shows one second of velocity.
            var agent = GetComponent<NavMeshAgent>();
            var stopPoint = transform.position +
                            (agent.destination - transform.position).normalized*agent.stoppingDistance;
            Gizmos.color = Color.blue;
            Gizmos.DrawLine(transform.position, stopPoint);
            Gizmos.color = new Color(0, 0, 1, 0.3f);
            Gizmos.DrawLine(stopPoint, agent.destination);
            Gizmos.color = Color.magenta;
            Gizmos.DrawLine(transform.position, transform.position + agent.velocity);
        }
    }
}
