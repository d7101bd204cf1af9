using UnityEngine;
using UnityEngine.Networking;

namespace TDCore
{
    public class RocketNetworkWrapper : SpawnedNetworkWrapper
    {
        [SyncVar(hook = "SetRocketTarget")] public NetworkInstanceId rocketTarget;
        RocketFly rocketFly;
        public NetworkInstanceId NetworkrocketTarget { get { return rocketTarget; } set { SetRocketTarget(value); rocketTarget = value; } }

        protected override void Awake()
        {
            base.Awake();
            rocketFly = GetComponent<RocketFly>();
        }

        private void SetRocketTarget(NetworkInstanceId id)
        {
            GameObject go = ClientScene.FindLocalObject(id);
            if (rocketFly)
            {
                if (go)
                {
                    var target = go.GetComponentInChildren<Collider>();
                    rocketFly.target = target ? target.transform : go.transform;
                }
                rocketFly.syncComplete = true;
            }
        }
    }
}
