/*
 * Scans a sphere each physics step for colliders whose parents pass sightFilter, sorts them by
 * sightOrder and keeps the first MaxVisible in InSight. The first entry becomes the locked target
 * and stays locked while visible, which lets the Locked orders keep it first. Events report added
 * and removed units (when sightChangedEvent is on) and each switch between seeing something and
 * nothing. Radius, cone angle and count come from a grade picked by level, and the radius is also
 * scaled by InspirationFactor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static TDCore.Inspiration;
using UnityEngine;
using UnityEngine.Events;

namespace TDCore
{
    [AddComponentMenu("TDCore/Unit/Sight")]
    public class Sight : MonoBehaviour, IUpgradableComponent, IInspirable
    {
        [Serializable]
        private class Params
        {
            [Range(0f, 10f)] public float radius = 1f;
            /// <summary>
            /// Full cone width; FilterUnit compares twice the angle off forward against it.
            /// </summary>
            [Range(0f, 360f)] public float angle = 180f;
            [Range(0, 10)] public int maxVisible = 10;
        }

        public LayerMask layers;
        [SerializeField] [AlwaysFoldout] private Params[] grades;
        private Params currentGrade;

        public bool seeTeammates;
        public bool seeOpponents = true;

        public bool sightChangedEvent;

        public readonly UnityEventBool OnSee = new UnityEventBool();

        public class UnityEventTransformLists : UnityEvent<List<Transform>, List<Transform>> { }

        public readonly UnityEventTransformLists OnSightChanged = new UnityEventTransformLists();

        public float Radius
        {
            // Only the radius is scaled by inspiration; with no grade the getters fall back to 1,
            // 180 and 1.
            get { return currentGrade != null ? currentGrade.radius*InspirationFactor : 1f; }
        }

        public float Angle
        {
            get { return currentGrade != null ? currentGrade.angle : 180f; }
        }

        public int MaxVisible
        {
            get { return currentGrade != null ? currentGrade.maxVisible : 1; }
        }

        private float inspirationFactor = 1f;

        public float InspirationFactor
        {
            get { return inspirationFactor; }
            // Events fire only when crossing exactly 1: 1 to 1.5 sends true, 1.5 to 2 sends
            // nothing, 2 to 1 sends false.
            set
            {
                const float noInspiration = 1f;
                if (value != noInspiration && inspirationFactor == noInspiration)
                {
                    OnInspirationChanged.Invoke(true);
                }

                if (value == noInspiration && inspirationFactor != noInspiration)
                {
                    OnInspirationChanged.Invoke(false);
                }

                inspirationFactor = value;
            }
        }

        public readonly UnityEventBool OnInspirationChanged = new UnityEventBool();

        public Order order;

        /// <summary>
        /// Awake overwrites both delegates, so replacements must be set after it.
        /// </summary>
        [Tooltip("change fitering if you need")]
        public Func<Transform, bool> sightFilter;

        [Tooltip("change sorting if you need")]
        public Func<Transform, float> sightOrder;

        public List<Transform> InSight { get; private set; }

        public RangeFloat InSightAngleBounds
        {
            get
            {
                Vector3 position = transform.position;
                Vector3 forward = transform.forward;
                Vector3 up = transform.up;
                // An empty list leaves min above max, and the getter then returns the full range
                // −180 to 180.
                RangeFloat angleBounds = new RangeFloat(float.MaxValue, float.MinValue);
                foreach (Transform target in InSight)
                {
                    float angle = Vector3.SignedAngle(forward, target.position - position, up);
                    angleBounds.min = Mathf.Min(angleBounds.min, angle);
                    angleBounds.max = Mathf.Max(angleBounds.max, angle);
                }
                return angleBounds.min > angleBounds.max ? new RangeFloat(-180f, 180f) : angleBounds;
            }
        }

        private Transform _locked;

        private void Reset()
        {
            // Keeps at least one entry, because ApplyLevel indexes the array.
            if (grades == null || grades.Length == 0)
                grades = new Params[1];
        }

        protected virtual void Awake()
        {
            ApplyLevel(0);

            InSight = new List<Transform>();
            sightFilter = FilterUnit;

            // Order.No and any other value use plain nearest ordering.
            if (order == Order.NearestLocked)
            {
                sightOrder = OrderSelectorNearestLocked;
            }
            else if (order == Order.Nearest)
            {
                sightOrder = OrderSelectorNearest;
            }
            else if (order == Order.NearestToPathFinishLocked)
            {
                sightOrder = OrderSelectorNearestToPathFinishLocked;
            }
            else if (order == Order.NearestToPathFinish)
            {
                sightOrder = OrderSelectorNearestToPathFinish;
            }
            else
            {
                sightOrder = OrderSelectorNearest;
            }
        }

        public bool FilterUnit(Transform unit)
        {
            if (unit == null || unit == transform)
                return false;
            // A tag equal to this unit's tag counts as a teammate.
            if (unit.CompareTag(tag) ? !seeTeammates : !seeOpponents)
                return false;
            var trans = transform;
            // With Angle 90, units up to 45 degrees off forward pass.
            if (Vector3.Angle(unit.position - trans.position, trans.forward)*2f > Angle)
                return false;
            var health = unit.GetComponent<Health>();
            if (health == null || !health.IsAlive)
                return false;
            return true;
        }

        public float OrderSelectorNearestLocked(Transform unit)
        {
            // Returning 0 sorts the locked unit first, since squared distances are never negative.
            return _locked == unit ? 0f : OrderSelectorNearest(unit);
        }

        public float OrderSelectorNearest(Transform unit)
        {
            return (unit.position - transform.position).sqrMagnitude;
        }

        public float OrderSelectorNearestToPathFinishLocked(Transform unit)
        {
            return _locked == unit ? 0f : OrderSelectorNearestToPathFinish(unit);
        }

        /// <summary>
        /// Units with a path are ranked by their own squared distance to its finish; units without
        /// a Move or a path fall back to distance from this unit.
        /// </summary>
        public float OrderSelectorNearestToPathFinish(Transform unit)
        {
            var move = unit.GetComponent<Move>();
            if (move)
            {
                var sqrDistance = move.SqrDistanceToPathFinish;
                if (sqrDistance > 0)
                {
                    return sqrDistance;
                }
            }
            return OrderSelectorNearest(unit);
        }

        protected virtual void FixedUpdate()
        {
            var before = InSight;
            // The collider's parent is the candidate unit; a collider without a parent yields
            // null, which FilterUnit rejects.
            var after = Physics.OverlapSphere(transform.position, Radius, layers.value)
                .Select(c => c.transform.parent)
                .Where(sightFilter)
                .OrderBy(sightOrder)
                .Take(MaxVisible)
                .ToList();
            // A new list is built each step, so before still holds the previous result for the
            // comparisons below.
            InSight = after;

            if (sightChangedEvent)
            {
                // Except compares as sets, so a unit counts once even if it appears twice.
                var added = after.Except(before).ToList();
                var removed = before.Except(after).ToList();
                if (added.Count > 0 || removed.Count > 0)
                {
                    OnSightChanged.Invoke(added, removed);
                }
            }

            if (InSight.Count > 0)
            {
                // The lock is kept while its unit stays visible; otherwise the lock moves to the
                // first unit in order.
                if (_locked == null || !InSight.Contains(_locked))
                    _locked = InSight[0];
            }
            else
                _locked = null;

            // OnSee fires only on the change between empty and non-empty.
            if (before.Count > 0)
            {
                if (InSight.Count == 0)
                    OnSee.Invoke(false);
            }
            else if (InSight.Count > 0)
                OnSee.Invoke(true);
        }

        public void ApplyLevel(int level)
        {
            // Out-of-range levels are clamped: with three grades, level 5 uses grade 2 and −1 uses
            // grade 0.
            currentGrade = grades[Mathf.Clamp(level, 0, grades.Length - 1)];
        }

        [ContextMenu("Log current grade")]
        void DebugCurrentGrade()
        {
            Debug.LogFormat("Radius: {0}, Angle: {1}, MaxVisible: {2}",
                currentGrade.radius.ToString(),
                currentGrade.angle.ToString(),
                currentGrade.maxVisible.ToString()
            );
        }

        private void OnDrawGizmosSelected()
        {
        }

        public enum Order
        {
            No,
            Nearest,
            NearestLocked,
            NearestToPathFinish,
            NearestToPathFinishLocked
        }
    }
}
