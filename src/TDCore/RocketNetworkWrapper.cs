/*
 * Passes a networked target id to this rocket's RocketFly. The SyncVar hook finds the local object
 * and aims at its first child collider's transform, or else at its root. It marks syncComplete
 * even when nothing is found.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace TDCore
{
    public class RocketNetworkWrapper : SpawnedNetworkWrapper
    {
        [SyncVar(hook = "SetRocketTarget")] public NetworkInstanceId rocketTarget;
        RocketFly rocketFly;
        /// <summary>
        /// The setter calls the hook before storing, so the rocket is aimed wherever the value is
        /// set through this property.
        /// </summary>
        public NetworkInstanceId NetworkrocketTarget { get { return rocketTarget; } set { SetRocketTarget(value); rocketTarget = value; } }

        protected override void Awake()
        {
            base.Awake();
            rocketFly = GetComponent<RocketFly>();
        }

        private void SetRocketTarget(NetworkInstanceId id)
        {
            GameObject targetObject = ClientScene.FindLocalObject(id);
            if (rocketFly)
            {
                if (targetObject)
                {
                    var targetCollider = targetObject.GetComponentInChildren<Collider>();
                    rocketFly.target = targetCollider ? targetCollider.transform : targetObject.transform;
                }
                rocketFly.syncComplete = true;
            }
        }
    }
}
