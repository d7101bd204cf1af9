/*
 * Turns this object around its Y axis toward the last reported nearest Transform, easing the yaw
 * with LerpAngle while the other axes keep their current angles.
 */
using UnityEngine;

namespace TDCore
{
    public class RotateToNearest : MonoBehaviour
    {
        float _currentAngle;
        float _nextAngle;
        Transform _nearest;

        public float AngleChangeSpeed = 3f;

        public void OnNearestChanged(Transform nearest)
        {
            _nearest = nearest;
        }

        void Update()
        {
            if (_nearest != null)
            {
                Quaternion _rotation = Quaternion.LookRotation(_nearest.position - transform.position);
                _nextAngle = _rotation.eulerAngles.y;
            }

            // LerpAngle takes the short way round: from 350 to 10 it passes through 360. With no
            // target, it keeps easing toward the last angle.
            _currentAngle = Mathf.LerpAngle(_currentAngle, _nextAngle, Time.deltaTime * AngleChangeSpeed);
            transform.rotation = Quaternion.Euler(new Vector3(transform.eulerAngles.x, _currentAngle, transform.eulerAngles.z));
        }
    }
}
