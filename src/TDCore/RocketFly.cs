/*
 * Steers a projectile toward target each frame, either by turning its own velocity (Free) or by
 * giving a NavMeshAgent the target as destination. Once close to the target, scaled by the Damage
 * component's sight radius, it acts on reachTargetAction. It dies on its own after maxLifetime
 * seconds. Without a target it waits until syncComplete is set before steering.
 */
using UnityEngine;
using UnityEngine.AI;

namespace TDCore
{
    [RequireComponent(typeof (Damage))]
    [AddComponentMenu("TDCore/Unit/Logic/RocketFly")]
    public partial class RocketFly : MonoBehaviour
    {
        public enum Mode
        {
            Free,
            NavMeshAgent
        }

        public enum SelectTargetAction
        {
            Nothing,
            Die
        }

        public enum ReachTargetAction
        {
            Attack,
            Nothing
        }

        [Range(0.1f, 20)] public float speed = 5;
        [Range(0.1f, 2)] public float aimingDuration = 1;
        public bool fixY;
        public Transform target;
        public bool syncComplete;
        /// <summary>
        /// Seconds before the rocket calls ServerDie on its own; the default is one day.
        /// </summary>
        public float maxLifetime = 86400;

        private Damage damage;
        private Death death;
        private NavMeshAgent agent;
        private float lifetime;

        public Mode mode;
        public SelectTargetAction noTargetAction;
        public ReachTargetAction reachTargetAction;

        protected virtual void Awake()
        {
            damage = GetComponent<Damage>();
            death = GetComponent<Death>();
            agent = GetComponent<NavMeshAgent>();
        }

        protected virtual void OnEnable()
        {
            // Each enable restarts the flight, so a re-enabled rocket leaves again along its
            // current forward axis at full speed.
            StartFly();
        }

        protected virtual void StartFly()
        {
            if (mode == Mode.Free)
                velocity = transform.forward*speed;
            else
            {
                if (mode == Mode.NavMeshAgent && agent != null)
                {
                    agent.speed = speed;
                }
            }
        }

        protected virtual void Update()
        {
            if (lifetime >= maxLifetime && death != null)
            {
                death.ServerDie();
            }

            lifetime += Time.deltaTime;

            // Until syncComplete is set, a missing target means it hasn't arrived yet, so the
            // rocket neither steers nor reacts.
            if (target == null && !syncComplete)
                return;

            // OnNoTarget returns false in every case here, so without a target the rocket keeps
            // heading for the last stored targetPosition.
            if (target != null || OnNoTarget())
            {
                targetPosition = target.position;
            }

            var toTarget = targetPosition - transform.position;

            if (mode == Mode.Free)
            {
                if (fixY)
                    toTarget.y = 0;
                // Turns at most π·dt/aimingDuration radians per frame, so a full reversal takes
                // aimingDuration seconds; the length stays speed.
                velocity = Vector3.RotateTowards(
                    velocity,
                    toTarget.normalized*speed,
                    Mathf.PI*Time.deltaTime/aimingDuration,
                    speed
                );
                if (fixY)
                    velocity.y = 0;
                transform.position += velocity*Time.deltaTime;
                transform.rotation = Quaternion.LookRotation(velocity);
            }
            else
            {
                if (mode == Mode.NavMeshAgent && agent != null)
                {
                    if (agent.isOnNavMesh)
                    {
                        agent.destination = targetPosition;
                    }
                }
            }

            // The reach distance is the sight radius times (1 − 0.618034): a radius of 5 gives
            // about 1.91.
            if (toTarget.magnitude < damage.GetSight().Radius*(1f - 0.618034f))
                OnReachTarget();
        }

        protected virtual bool OnNoTarget()
        {
            switch (noTargetAction)
            {
                case SelectTargetAction.Die:
                    // Disabled first so that Update stops steering after this frame.
                    enabled = false;
                    if (death != null)
                    {
                        death.ServerDie();
                    }
                    return false;
                default:
                    return false;
            }
        }

        protected virtual void OnReachTarget()
        {
            switch (reachTargetAction)
            {
                case ReachTargetAction.Attack:
                    enabled = false;
                    // With the target gone, missEffectPrefab replaces the death prefab before the
                    // damage runs.
                    if (target == null && death != null)
                    {
                        death.deathPrefab = missEffectPrefab;
                    }
                    damage.Execute();
                    break;
            }
        }

    }
}
