// Stand-in for Unity's UNET NetworkServer, NetworkClient, ClientScene, NetworkConnection, PlayerController and ConnectionConfig (UnityEngine.Networking HLAPI): a server and the host's local client in one process; remote connections are in-process stand-ins whose traffic goes nowhere (only the commands a stand-in peer sends arrive).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine.Networking
{
    public class ConnectionConfig
    {
        public uint DisconnectTimeout { get; set; } = 2000;
    }

    public class PlayerController
    {
        public const int MaxPlayersPerClient = 32;
        public short playerControllerId = -1;
        public NetworkIdentity unetView;
        public GameObject gameObject;
        public PlayerController() { }
        internal PlayerController(GameObject go, short playerControllerId) { gameObject = go; unetView = go.GetComponent<NetworkIdentity>(); this.playerControllerId = playerControllerId; }
        public bool IsValid => playerControllerId != -1;
        public override string ToString() => string.Format("ID={0} NetworkIdentity NetID={1} Player={2}", playerControllerId, unetView != null ? unetView.netId.ToString() : "null", gameObject != null ? gameObject.name : "null");
    }

    public class NetworkConnection
    {
        public int hostId = -1;
        public int connectionId = -1;
        public bool isReady;
        public string address;
        readonly List<PlayerController> m_PlayerControllers = new List<PlayerController>();
        public List<PlayerController> playerControllers => m_PlayerControllers;
        public bool isConnected { get; internal set; }
        // The other end of a connection inside this process (the host's local client and server); null for a remote peer.
        internal NetworkConnection peer;

        public bool GetPlayerController(short playerControllerId, out PlayerController playerController)
        {
            playerController = playerControllerId >= 0 && playerControllerId < m_PlayerControllers.Count ? m_PlayerControllers[playerControllerId] : null;
            return playerController != null && playerController.IsValid && playerController.gameObject != null;
        }

        internal void SetPlayerController(PlayerController player)
        {
            while (player.playerControllerId >= m_PlayerControllers.Count) m_PlayerControllers.Add(new PlayerController());
            m_PlayerControllers[player.playerControllerId] = player;
        }

        /// <summary>
        /// In this stub Disconnect only clears isConnected. Unity's version also closes the
        /// transport connection and clears isReady.
        /// </summary>
        public void Disconnect() { isConnected = false; }
        public override string ToString() => string.Format("hostId: {0} connectionId: {1} isReady: {2}", hostId, connectionId, isReady);
    }

    public static class NetworkServer
    {
        static readonly List<NetworkConnection> s_Connections = new List<NetworkConnection>();
        internal static NetworkManager s_Manager;

        public static bool active { get; private set; }
        public static bool localClientActive { get; private set; }
        public static ReadOnlyCollection<NetworkConnection> connections => s_Connections.AsReadOnly();
        public static Dictionary<NetworkInstanceId, NetworkIdentity> objects { get; } = new Dictionary<NetworkInstanceId, NetworkIdentity>();

        internal static void Listen(NetworkManager manager) { active = true; s_Manager = manager; }

        public static void Shutdown()
        {
            foreach (var c in s_Connections) c.isConnected = false;
            foreach (var uv in objects.Values) if (uv != null) uv.m_Reset = true;
            s_Connections.Clear(); objects.Clear();
            active = localClientActive = false;
            s_Manager = null;
        }

        public static GameObject FindLocalObject(NetworkInstanceId netId) => objects.TryGetValue(netId, out var uv) && uv != null ? uv.gameObject : null;

        static NetworkIdentity Identity(GameObject obj, string what)
        {
            var uv = obj == null ? null : obj.GetComponent<NetworkIdentity>();
            if (uv == null) Debug.LogError(what + " " + obj + " has no NetworkIdentity. Please add a NetworkIdentity to " + obj);
            return uv;
        }

        // Scene objects present when the server starts: activated (as Unity's post-processed scenes need) and spawned.
        internal static void SpawnObjects()
        {
            var found = new List<NetworkIdentity>();
            for (int i = 0; i < SceneManager.sceneCount; i++)
                foreach (var root in SceneManager.GetSceneAt(i).GetRootGameObjects())
                    found.AddRange(root.GetComponentsInChildren<NetworkIdentity>(true).Where(uv => (uv.m_Reset || uv.netId.IsEmpty()) && (uv.m_SceneObject || uv.gameObject.activeInHierarchy)));
            foreach (var uv in found) { uv.m_SceneObject = true; if (!uv.gameObject.activeSelf) uv.gameObject.SetActive(true); }
            foreach (var uv in found) if (uv != null) Spawn(uv);
        }

        public static void Spawn(GameObject obj)
        {
            if (!active) { Debug.LogError("SpawnObject for " + obj + ", NetworkServer is not active. Cannot spawn objects without an active server."); return; }
            var uv = Identity(obj, "SpawnObject");
            if (uv != null) Spawn(uv);
        }

        static void Spawn(NetworkIdentity uv)
        {
            uv.ResetIfMarked();
            if (uv.isServer) return;
            uv.StartServer();
            if (s_Connections.Any(c => c.peer == null && c.isReady)) SendSpawn(uv);
        }

        // The spawn message for remote observers carries the initial state; the bytes reach nobody in this process.
        static void SendSpawn(NetworkIdentity uv)
        {
            try { uv.SerializeAll(new NetworkWriter()); } catch (Exception e) { Debug.LogException(e); }
        }

        public static void Destroy(GameObject obj)
        {
            if (obj == null) return;
            var uv = Identity(obj, "Destroy");
            if (uv != null) DestroyObject(uv, true);
        }

        public static void UnSpawn(GameObject obj)
        {
            if (obj == null) return;
            var uv = Identity(obj, "UnSpawn");
            if (uv != null) DestroyObject(uv, false);
        }

        internal static void DestroyObject(NetworkIdentity uv, bool destroyServerObject)
        {
            objects.Remove(uv.netId);
            if (localClientActive) { uv.NetworkDestroy(); ClientScene.objects.Remove(uv.netId); }
            if (destroyServerObject) Object.Destroy(uv.gameObject);
            uv.m_Reset = true;
        }

        public static void SetClientReady(NetworkConnection conn)
        {
            if (conn == null || conn.isReady) return;
            conn.isReady = true;
            if (conn.peer != null)
            {
                foreach (var uv in objects.Values.ToArray()) if (uv != null) uv.StartClient();
                return;
            }
            foreach (var uv in objects.Values.ToArray()) if (uv != null) SendSpawn(uv);
        }

        public static bool AddPlayerForConnection(NetworkConnection conn, GameObject player, short playerControllerId)
        {
            var uv = Identity(player, "AddPlayer");
            if (uv == null || conn == null) return false;
            uv.ResetIfMarked();
            if (conn.GetPlayerController(playerControllerId, out _)) { Debug.LogError("AddPlayer: player object already exists for playerControllerId of " + playerControllerId); return false; }
            var pc = new PlayerController(player, playerControllerId);
            conn.SetPlayerController(pc);
            uv.SetConnectionToClient(conn, playerControllerId);
            SetClientReady(conn);
            Spawn(uv);
            uv.SetClientOwner(conn);
            if (conn.peer != null)
            {
                ClientScene.AddLocalPlayer(conn.peer, pc);
                uv.ForceAuthority();
                uv.SetLocalPlayer(playerControllerId);
            }
            return true;
        }

        public static void DestroyPlayersForConnection(NetworkConnection conn)
        {
            foreach (var pc in conn.playerControllers.ToArray())
                if (pc.IsValid && pc.unetView != null) { DestroyObject(pc.unetView, true); pc.gameObject = null; }
            conn.playerControllers.Clear();
        }

        // ---- the host's local client and in-process remote peers ----
        internal static NetworkConnection ConnectLocalClient(NetworkConnection toServer)
        {
            var conn = new NetworkConnection { connectionId = 0, address = "localClient", isConnected = true, peer = toServer };
            toServer.peer = conn;
            s_Connections.Insert(0, conn);
            localClientActive = true;
            foreach (var uv in objects.Values.ToArray()) if (uv != null) uv.StartClient();
            s_Manager?.OnServerConnect(conn);
            return conn;
        }

        internal static NetworkConnection ConnectRemote(string address)
        {
            // Ids here are one more than the highest id in use, with a minimum of 1. For example,
            // existing ids 0 and 3 give 4. Unity takes the connection id from its transport
            // instead.
            var conn = new NetworkConnection { hostId = 0, connectionId = s_Connections.Count == 0 ? 1 : Math.Max(1, s_Connections.Max(c => c.connectionId) + 1), address = address, isConnected = true };
            s_Connections.Add(conn);
            s_Manager?.OnServerConnect(conn);
            return conn;
        }

        internal static void Disconnect(NetworkConnection conn)
        {
            if (!s_Connections.Contains(conn)) return;
            s_Manager?.OnServerDisconnect(conn);
            s_Connections.Remove(conn);
            conn.isConnected = false;
        }

        // A command from a client for an object it owns: the server runs the [Command] method of that name (what the weaver's InvokeCmd does).
        internal static void CommandMessage(NetworkConnection conn, GameObject obj, string command, params object[] args)
        {
            if (!active || !conn.isConnected || obj == null) return;
            foreach (var b in obj.GetComponents<NetworkBehaviour>())
            {
                var m = b.GetType().GetMethod(command, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
                // The first component with a method of this name marked [Command] runs it, with
                // the arguments passed as they are. Nothing here checks that the sending
                // connection owns the object. Unity looks the handler up by a hash of the command
                // name and rejects commands for objects the client has no authority over.
                if (m != null && m.IsDefined(typeof(CommandAttribute), true)) { m.Invoke(b, args); return; }
            }
            Debug.LogError("Found no receiver for incoming command [" + command + "] on " + obj);
        }

        internal static void ReadyMessage(NetworkConnection conn) { if (active && conn.isConnected) s_Manager?.OnServerReady(conn); }
        internal static void AddPlayerMessage(NetworkConnection conn, short playerControllerId) { if (active && conn.isConnected) s_Manager?.OnServerAddPlayer(conn, playerControllerId); }

        // Once a frame, like Unity's server update: dirty objects are serialized for the ready observers.
        internal static void Update()
        {
            // The writer is dropped after the loop, so no state update leaves the process. Unity
            // sends the serialized changes to each observer.
            var writer = new NetworkWriter();
            foreach (var uv in objects.Values.ToArray())
                if (uv != null)
                    try { uv.SerializeDirty(writer); } catch (Exception e) { Debug.LogException(e); }
        }
    }

    public class NetworkClient
    {
        static readonly List<NetworkClient> s_Clients = new List<NetworkClient>();
        public static bool active { get; private set; }
        public NetworkConnection connection { get; internal set; }
        public bool isConnected => connection != null && connection.isConnected;

        public NetworkClient() { s_Clients.Add(this); active = true; }
        public void Disconnect() { connection?.Disconnect(); }
        public void Shutdown() { s_Clients.Remove(this); active = s_Clients.Count > 0; }
    }

    public static class ClientScene
    {
        static readonly List<PlayerController> s_LocalPlayers = new List<PlayerController>();
        public static List<PlayerController> localPlayers => s_LocalPlayers;
        public static bool ready { get; private set; }
        public static NetworkConnection readyConnection { get; private set; }
        public static Dictionary<NetworkInstanceId, NetworkIdentity> objects { get; } = new Dictionary<NetworkInstanceId, NetworkIdentity>();

        public static GameObject FindLocalObject(NetworkInstanceId netId) => objects.TryGetValue(netId, out var uv) && uv != null ? uv.gameObject : null;

        public static bool Ready(NetworkConnection conn)
        {
            if (ready) { Debug.LogError("A connection has already been set as ready. There can only be one."); return false; }
            if (conn == null) { Debug.LogError("Ready() called with invalid connection object: conn=null"); return false; }
            ready = true; readyConnection = conn; conn.isReady = true;
            // Only a connection with an in-process peer tells the server it is ready. For any
            // other connection nothing is sent, whereas Unity sends a ready message over the
            // connection.
            if (conn.peer != null) NetworkServer.ReadyMessage(conn.peer);
            return true;
        }

        public static bool AddPlayer(short playerControllerId) => AddPlayer(null, playerControllerId);

        public static bool AddPlayer(NetworkConnection readyConn, short playerControllerId)
        {
            if (playerControllerId < 0 || playerControllerId >= PlayerController.MaxPlayersPerClient) { Debug.LogError("ClientScene::AddPlayer: playerControllerId of " + playerControllerId + " is out of range"); return false; }
            if (readyConn == null) { if (!ready) { Debug.LogError("Must call AddPlayer() with a connection the first time to become ready."); return false; } }
            else { ready = true; readyConnection = readyConn; }
            if (playerControllerId < s_LocalPlayers.Count && s_LocalPlayers[playerControllerId].IsValid && s_LocalPlayers[playerControllerId].gameObject != null)
            { Debug.LogWarning("ClientScene::AddPlayer: playerControllerId of " + playerControllerId + " already in use."); return false; }
            while (playerControllerId >= s_LocalPlayers.Count) s_LocalPlayers.Add(new PlayerController());
            // As in Ready, only an in-process peer reaches the server. Unity sends the add-player
            // message over any connection.
            if (readyConnection.peer != null) NetworkServer.AddPlayerMessage(readyConnection.peer, playerControllerId);
            return true;
        }

        internal static void AddLocalPlayer(NetworkConnection toServer, PlayerController player)
        {
            while (player.playerControllerId >= s_LocalPlayers.Count) s_LocalPlayers.Add(new PlayerController());
            s_LocalPlayers[player.playerControllerId] = player;
            toServer.SetPlayerController(player);
            player.unetView.SetConnectionToServer(toServer);
        }

        // Spawned objects go with the client: scene objects are disabled for a later spawn, the others destroyed.
        public static void DestroyAllClientObjects()
        {
            foreach (var uv in objects.Values.ToArray())
            {
                if (uv == null) continue;
                if (uv.m_SceneObject) { uv.m_Reset = true; uv.gameObject.SetActive(false); }
                else Object.Destroy(uv.gameObject);
            }
            objects.Clear();
        }

        internal static void Shutdown() { s_LocalPlayers.Clear(); ready = false; readyConnection = null; objects.Clear(); }
    }
}
