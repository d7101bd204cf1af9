/*
 * Each frame finds colliders on Layer within Radius and tracks the one whose transform is closest.
 * OnNearestChanged is raised only when that choice changes, including a change to null when
 * nothing is in range.
 */
using UnityEngine;

namespace TDCore
{
    public class NearestFromLayer : MonoBehaviour
    {
        public TransformEvent OnNearestChanged;
        public LayerMask Layer;
        private Transform _nearest;
        public float Radius = 1f;

        public Transform Nearest
        {
            get
            {
                return _nearest;
            }

            set
            {
                var orig = _nearest;
                _nearest = value;
                if (orig != _nearest)
                {
                    if (OnNearestChanged != null)
                        OnNearestChanged.Invoke(_nearest);
                }
            }
        }

        void Update()
        {
            // OverlapSphere allocates a new array every frame.
            Collider[] _overlaps = Physics.OverlapSphere(transform.position, Radius, Layer);
            if (_overlaps.Length > 0)
            {
                Transform nearest = _overlaps[0].transform;

                if (_overlaps.Length > 1)
                {
                    foreach (var item in _overlaps)
                    {
                        // Distance is measured between transform origins, not collider surfaces,
                        // so a large collider whose pivot lies far away can lose to a small one.
                        if (Vector3.Distance(item.transform.position, transform.position) < 
                            Vector3.Distance(nearest.position, transform.position))
                        {
                            nearest = item.transform;
                        }
                    }
                }
                Nearest = nearest;
            } else
            {
                Nearest = null;
            }
        }
    }
}
