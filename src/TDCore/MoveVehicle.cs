/*
 * Vehicle-style movement for Move: the unit turns toward the agent's desired velocity at the
 * agent's angular speed and drives only along its own forward axis, so it curves instead of
 * sliding sideways.
 */
using UnityEngine;

namespace TDCore
{
    [AddComponentMenu("TDCore/Unit/MoveVehicle")]
    public class MoveVehicle : Move
    {
        [Range(0.1f, 10)] public float drift = 0.5f;


        protected override void MoveToTarget(float dt)
        {
            // Scales speed by misalignment: 90 degrees off with drift 0.5 gives 0.5^0.5, about
            // 0.71; facing straight away gives 0.
            float angularWeight =
                Mathf.Pow(1 - Vector3.Angle(transform.forward, navMeshAgent.desiredVelocity)/180, drift);
            var desiredVelocity = navMeshAgent.desiredVelocity;
            if (desiredVelocity.sqrMagnitude > distanceEpsilonSq)
            {
                transform.localRotation = Quaternion.RotateTowards(transform.localRotation,
                    Quaternion.LookRotation(desiredVelocity),
                    navMeshAgent.angularSpeed*dt);
            }

            transform.position += transform.forward*(navMeshAgent.speed*angularWeight*dt);

            navMeshAgent.nextPosition = transform.position;
        }
    }
}
