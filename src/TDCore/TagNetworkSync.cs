/*
 * Keeps a unit's tag (its team name) in sync: setting Tag writes gameObject.tag and raises
 * OnTagChanged, as the SyncVar hook does on every client.
 */
using UnityEngine.Networking;

namespace TDCore
{
    public class TagNetworkSync : NetworkBehaviour
    {
        public readonly UnityEventString OnTagChanged = new UnityEventString();

        [SyncVar(hook = "SetTag")]
        private string _tag;

        public string Tag
        {
            get { return gameObject.tag; }
            set { SetTag(value); }
        }

        private void SetTag(string value)
        {
            _tag = value;
            gameObject.tag = value;
            OnTagChanged.Invoke(value);
        }
    }
}
