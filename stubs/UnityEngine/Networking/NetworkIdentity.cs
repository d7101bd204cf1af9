// Stand-in for Unity's UNET NetworkIdentity, NetworkBehaviour, NetworkInstanceId and the UNET attributes (UnityEngine.Networking HLAPI): identity state and spawn callbacks for host mode in one process; the attributes are inert.
using System;

namespace UnityEngine.Networking
{
    [Serializable]
    public struct NetworkInstanceId : IEquatable<NetworkInstanceId>
    {
        [SerializeField] uint m_Value;
        public NetworkInstanceId(uint value) { m_Value = value; }
        public uint Value => m_Value;
        public bool IsEmpty() => m_Value == 0;
        public static readonly NetworkInstanceId Invalid = new NetworkInstanceId(uint.MaxValue);
        public bool Equals(NetworkInstanceId other) => m_Value == other.m_Value;
        public override bool Equals(object obj) => obj is NetworkInstanceId o && Equals(o);
        public override int GetHashCode() => (int)m_Value;
        public static bool operator ==(NetworkInstanceId a, NetworkInstanceId b) => a.m_Value == b.m_Value;
        public static bool operator !=(NetworkInstanceId a, NetworkInstanceId b) => a.m_Value != b.m_Value;
        public override string ToString() => m_Value.ToString();
    }

    public sealed class NetworkIdentity : MonoBehaviour
    {
        [SerializeField] bool m_ServerOnly;
        [SerializeField] bool m_LocalPlayerAuthority;
        [NonSerialized] NetworkInstanceId m_NetId;
        [NonSerialized] bool m_IsServer, m_IsClient, m_IsLocalPlayer, m_HasAuthority;
        [NonSerialized] internal bool m_Reset, m_SceneObject;
        [NonSerialized] short m_PlayerId = -1;
        [NonSerialized] NetworkConnection m_ToServer, m_ToClient, m_Owner;
        static uint s_NextNetworkId = 1;

        public NetworkInstanceId netId => m_NetId;
        public bool isServer => m_IsServer && NetworkServer.active;
        public bool isClient => m_IsClient;
        public bool isLocalPlayer => m_IsLocalPlayer;
        public bool hasAuthority => m_HasAuthority;
        public short playerControllerId => m_PlayerId;
        public NetworkConnection connectionToServer => m_ToServer;
        public NetworkConnection connectionToClient => m_ToClient;
        public bool serverOnly { get { return m_ServerOnly; } set { m_ServerOnly = value; } }
        public bool localPlayerAuthority { get { return m_LocalPlayerAuthority; } set { m_LocalPlayerAuthority = value; } }

        void Each(Action<NetworkBehaviour> call)
        {
            foreach (var b in GetComponents<NetworkBehaviour>())
                try { call(b); } catch (Exception e) { Debug.LogException(e); }
        }

        internal void ResetIfMarked()
        {
            if (!m_Reset) return;
            m_Reset = false; m_NetId = default(NetworkInstanceId); m_PlayerId = -1;
            m_IsServer = m_IsClient = m_IsLocalPlayer = m_HasAuthority = false;
            m_ToServer = m_ToClient = m_Owner = null;
        }

        // Server side of a spawn: a net id, OnStartServer; in host mode the client side starts here too (no spawn message).
        internal void StartServer()
        {
            if (m_IsServer) return;
            m_IsServer = true;
            m_HasAuthority = !m_LocalPlayerAuthority;
            if (m_NetId.IsEmpty()) m_NetId = new NetworkInstanceId(s_NextNetworkId++);
            NetworkServer.objects[m_NetId] = this;
            Each(b => b.OnStartServer());
            if (NetworkServer.localClientActive) StartClient();
            if (m_HasAuthority) Each(b => b.OnStartAuthority());
        }

        internal void StartClient()
        {
            if (m_IsClient) return;
            m_IsClient = true;
            ClientScene.objects[m_NetId] = this;
            Each(b => b.OnStartClient());
        }

        internal void SetConnectionToClient(NetworkConnection conn, short playerControllerId) { m_ToClient = conn; m_PlayerId = playerControllerId; }
        internal void SetConnectionToServer(NetworkConnection conn) { m_ToServer = conn; }
        internal void SetClientOwner(NetworkConnection conn) { m_Owner = conn; }

        internal void ForceAuthority()
        {
            if (m_HasAuthority) return;
            m_HasAuthority = true;
            Each(b => b.OnStartAuthority());
        }

        internal void SetLocalPlayer(short playerControllerId)
        {
            m_IsLocalPlayer = true; m_PlayerId = playerControllerId;
            bool had = m_HasAuthority;
            if (m_LocalPlayerAuthority) m_HasAuthority = true;
            Each(b => { b.OnStartLocalPlayer(); if (m_LocalPlayerAuthority && !had) b.OnStartAuthority(); });
        }

        internal void NetworkDestroy() { Each(b => b.OnNetworkDestroy()); m_IsServer = false; }

        // Like UNetUpdate: behaviours with dirty bits whose send interval has passed are serialized and cleaned.
        internal void SerializeDirty(NetworkWriter writer)
        {
            foreach (var b in GetComponents<NetworkBehaviour>())
                if (b.DirtyBits != 0 && Time.time - b.m_LastSendTime >= b.GetNetworkSendInterval() && b.OnSerialize(writer, false))
                    b.ClearAllDirtyBits();
        }

        internal void SerializeAll(NetworkWriter writer) { foreach (var b in GetComponents<NetworkBehaviour>()) b.OnSerialize(writer, true); }

        // A spawned object destroyed directly is unspawned, as NetworkServer.Destroy would.
        void OnDestroy() { if (m_IsServer && NetworkServer.active) NetworkServer.DestroyObject(this, false); }
    }

    [RequireComponent(typeof(NetworkIdentity))]
    public class NetworkBehaviour : MonoBehaviour
    {
        [NonSerialized] uint m_DirtyBits;
        [NonSerialized] internal float m_LastSendTime;
        [NonSerialized] NetworkIdentity m_View;
        NetworkIdentity View => m_View != null ? m_View : (m_View = GetComponent<NetworkIdentity>());

        public bool isServer => View != null && View.isServer;
        public bool isClient => View != null && View.isClient;
        public bool isLocalPlayer => View != null && View.isLocalPlayer;
        public bool hasAuthority => View != null && View.hasAuthority;
        public bool localPlayerAuthority => View != null && View.localPlayerAuthority;
        public NetworkInstanceId netId => View != null ? View.netId : default(NetworkInstanceId);
        public short playerControllerId => View != null ? View.playerControllerId : (short)-1;
        public NetworkConnection connectionToServer => View?.connectionToServer;
        public NetworkConnection connectionToClient => View?.connectionToClient;
        protected uint syncVarDirtyBits => m_DirtyBits;

        public void SetDirtyBit(uint dirtyBit) { m_DirtyBits |= dirtyBit; }
        public void ClearAllDirtyBits() { m_LastSendTime = Time.time; m_DirtyBits = 0; }
        internal uint DirtyBits => m_DirtyBits;

        public virtual bool OnSerialize(NetworkWriter writer, bool initialState) { if (!initialState) writer.WritePackedUInt32(0); return false; }
        public virtual void OnDeserialize(NetworkReader reader, bool initialState) { if (!initialState) reader.ReadPackedUInt32(); }
        public virtual void OnNetworkDestroy() { }
        public virtual void OnStartServer() { }
        public virtual void OnStartClient() { }
        public virtual void OnStartLocalPlayer() { }
        public virtual void OnStartAuthority() { }
        /// <summary>
        /// NetworkSettingsAttribute is not read here, so a behaviour that doesn't override this
        /// method uses 0.1 seconds whatever sendInterval its class declares; in Unity that
        /// attribute's sendInterval is what this returns.
        /// </summary>
        public virtual float GetNetworkSendInterval() => 0.1f;
    }

    [AttributeUsage(AttributeTargets.Method)] public class ServerAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Method)] public class ServerCallbackAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Method)] public class ClientAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Method)] public class ClientCallbackAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Method)] public class ClientRpcAttribute : Attribute { public int channel; }
    [AttributeUsage(AttributeTargets.Method)] public class CommandAttribute : Attribute { public int channel; }
    [AttributeUsage(AttributeTargets.Method)] public class TargetRpcAttribute : Attribute { public int channel; }
    /// <summary>
    /// Nothing reads this attribute: assigning a field marked with it sets no dirty bit and runs no
    /// hook, so only an explicit SetDirtyBit call marks it for sending; in Unity assigning such a
    /// field on the server marks it dirty, and the hook runs when a client receives the new value.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)] public class SyncVarAttribute : Attribute { public string hook; }
    [AttributeUsage(AttributeTargets.Class)] public class NetworkSettingsAttribute : Attribute { public int channel; public float sendInterval = 0.1f; }
}
