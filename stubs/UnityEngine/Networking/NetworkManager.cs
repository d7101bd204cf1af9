// Stand-in for Unity's UNET NetworkManager (UnityEngine.Networking HLAPI): host, server and client start/stop with Unity's callback order in one process, matchmaking through NetworkMatch, and a stand-in opponent (the other device) that joins a hosted match and sends its user's name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Networking.Match;
using UnityEngine.Networking.Types;

namespace UnityEngine.Networking
{
    public class NetworkManager : MonoBehaviour
    {
        [SerializeField] GameObject m_PlayerPrefab;
        [SerializeField] List<GameObject> m_SpawnPrefabs = new List<GameObject>();
        [SerializeField] bool m_AutoCreatePlayer = true;
        [SerializeField] bool m_RunInBackground = true;
        [NonSerialized] ConnectionConfig m_ConnectionConfig;
        [NonSerialized] int m_Session; // server runs: work of a stopped server is dropped
        public string matchName = "default";
        public uint matchSize = 4;
        [NonSerialized] public NetworkMatch matchMaker;
        [NonSerialized] public MatchInfo matchInfo;
        [NonSerialized] public NetworkClient client;
        [NonSerialized] public bool isNetworkActive;
        /// <summary>
        /// Set only when a server, host or client starts here, so it stays null until then; Unity's
        /// NetworkManager sets it in Awake.
        /// </summary>
        public static NetworkManager singleton;

        public GameObject playerPrefab { get { return m_PlayerPrefab; } set { m_PlayerPrefab = value; } }
        public List<GameObject> spawnPrefabs => m_SpawnPrefabs;
        public bool autoCreatePlayer { get { return m_AutoCreatePlayer; } set { m_AutoCreatePlayer = value; } }
        /// <summary>
        /// Nothing in this stub reads this flag, so starting a server or client leaves
        /// Application.runInBackground unchanged; Unity's NetworkManager sets that to true on start
        /// when the flag is set.
        /// </summary>
        public bool runInBackground { get { return m_RunInBackground; } set { m_RunInBackground = value; } }
        public ConnectionConfig connectionConfig => m_ConnectionConfig ?? (m_ConnectionConfig = new ConnectionConfig());

        public bool StartServer() { return StartServerInternal(); }
        public bool StartServer(MatchInfo info) { matchInfo = info; return StartServerInternal(); }

        bool StartServerInternal()
        {
            if (NetworkServer.active) { Debug.LogError("StartServer: the server is already active"); return false; }
            singleton = this;
            OnStartServer();
            NetworkServer.Listen(this);
            isNetworkActive = true;
            NetworkServer.SpawnObjects();
            int session = ++m_Session;
            StartCoroutine(ServerUpdate(session));
            if (matchInfo != null) StartCoroutine(OpponentJoins(matchInfo, session));
            return true;
        }

        public virtual NetworkClient StartHost()
        {
            OnStartHost();
            if (!StartServerInternal()) return null;
            var toServer = new NetworkConnection { connectionId = 0, address = "localServer", isConnected = true };
            client = new NetworkClient { connection = toServer };
            NetworkServer.ConnectLocalClient(toServer);
            OnStartClient(client);
            StartCoroutine(LocalClientConnects(toServer));
            return client;
        }

        public virtual NetworkClient StartHost(MatchInfo info) { matchInfo = info; return StartHost(); }

        public NetworkClient StartClient() { return StartClient(null); }

        // A client of a server on another device: nobody in this process answers, so it never connects.
        public NetworkClient StartClient(MatchInfo info)
        {
            singleton = this;
            if (info != null) matchInfo = info;
            client = new NetworkClient { connection = new NetworkConnection { connectionId = 1, hostId = 0, address = matchInfo != null ? matchInfo.address : "localhost" } };
            isNetworkActive = true;
            OnStartClient(client);
            return client;
        }

        public void StopHost()
        {
            OnStopHost();
            StopServer();
            StopClient();
        }

        public void StopServer()
        {
            if (!NetworkServer.active) return;
            OnStopServer();
            NetworkServer.Shutdown();
            StopMatchMaker();
            isNetworkActive = false;
            ++m_Session;
        }

        public void StopClient()
        {
            OnStopClient();
            if (client != null) { client.Disconnect(); client.Shutdown(); client = null; }
            StopMatchMaker();
            ClientScene.DestroyAllClientObjects();
            ClientScene.Shutdown();
            isNetworkActive = false;
        }

        public void StartMatchMaker() { matchMaker = gameObject.AddComponent<NetworkMatch>(); }

        // Leaves the match on the service (its answer is lost with the NetworkMatch) and removes the matchmaker.
        public void StopMatchMaker()
        {
            if (matchMaker != null && matchInfo != null && matchInfo.networkId != NetworkID.Invalid && matchInfo.nodeId != NodeID.Invalid)
                NetworkMatch.Drop(matchInfo.networkId, matchInfo.nodeId);
            if (matchMaker != null) { Destroy(matchMaker); matchMaker = null; }
            matchInfo = null;
        }

        // The host's local client: its connect message is handled on the next frame.
        IEnumerator LocalClientConnects(NetworkConnection toServer)
        {
            yield return null;
            if (toServer.isConnected && client != null && client.connection == toServer) OnClientConnect(toServer);
        }

        // Unity's per-frame server work: dirty state is serialized; over a relay, the remote peers time out while the internet is gone.
        IEnumerator ServerUpdate(int session)
        {
            float offlineSince = -1f;
            while (true)
            {
                yield return null;
                if (session != m_Session || !NetworkServer.active) yield break;
                NetworkServer.Update();
                if (matchInfo == null || Application.internetReachability != NetworkReachability.NotReachable) offlineSince = -1f;
                else if (offlineSince < 0f) offlineSince = Time.realtimeSinceStartup;
                else if (Time.realtimeSinceStartup - offlineSince >= connectionConfig.DisconnectTimeout * 0.001f)
                    foreach (var conn in NetworkServer.connections.Where(c => c.peer == null).ToArray())
                        if (session == m_Session) NetworkServer.Disconnect(conn);
            }
        }

        // The other device finds the hosted match, joins it, connects through the relay, and its client asks for its player (id 0, as this game's client does). It sends nothing else.
        IEnumerator OpponentJoins(MatchInfo info, int session)
        {
            yield return null;
            yield return null;
            yield return new WaitForSecondsRealtime(NetworkMatch.opponentDelay);
            if (session != m_Session || !NetworkMatch.JoinOpponent(info.networkId)) yield break;
            var conn = NetworkServer.ConnectRemote("opponent");
            yield return null;
            if (session == m_Session) NetworkServer.AddPlayerMessage(conn, 0);
            // Once its player object is spawned, its client's player sends its user's name (this game's CmdSetUserName).
            PlayerController player = null;
            while (session == m_Session && conn.isConnected && !conn.GetPlayerController(0, out player)) yield return null;
            yield return null;
            if (session == m_Session && player != null && player.gameObject != null) NetworkServer.CommandMessage(conn, player.gameObject, "CmdSetUserName", NetworkMatch.opponentName);
        }

        public virtual void OnServerConnect(NetworkConnection conn) { }
        public virtual void OnServerDisconnect(NetworkConnection conn) { NetworkServer.DestroyPlayersForConnection(conn); }
        public virtual void OnServerReady(NetworkConnection conn) { NetworkServer.SetClientReady(conn); }

        public virtual void OnServerAddPlayer(NetworkConnection conn, short playerControllerId)
        {
            if (m_PlayerPrefab == null) { Debug.LogError("The PlayerPrefab is empty on the NetworkManager. Please setup a PlayerPrefab object."); return; }
            if (m_PlayerPrefab.GetComponent<NetworkIdentity>() == null) { Debug.LogError("The PlayerPrefab does not have a NetworkIdentity. Please add a NetworkIdentity to the player prefab."); return; }
            if (conn.GetPlayerController(playerControllerId, out _)) { Debug.LogError("There is already a player at that playerControllerId for this connections."); return; }
            // The player is instantiated at the prefab's own position and rotation; Unity's
            // NetworkManager places it at a start position from GetStartPosition, or at the origin
            // with no rotation when there is none.
            NetworkServer.AddPlayerForConnection(conn, Instantiate(m_PlayerPrefab), playerControllerId);
        }

        public virtual void OnClientConnect(NetworkConnection conn)
        {
            ClientScene.Ready(conn);
            if (m_AutoCreatePlayer) ClientScene.AddPlayer(0);
        }

        public virtual void OnClientDisconnect(NetworkConnection conn) { StopClient(); }
        public virtual void OnStartHost() { }
        public virtual void OnStartServer() { }
        public virtual void OnStartClient(NetworkClient client) { }
        public virtual void OnStopHost() { }
        public virtual void OnStopServer() { }
        public virtual void OnStopClient() { }

        public virtual void OnMatchCreate(bool success, string extendedInfo, MatchInfo matchInfo)
        {
            if (success) StartHost(matchInfo);
            else Debug.LogError("Create Failed:" + extendedInfo);
        }

        public virtual void OnMatchJoined(bool success, string extendedInfo, MatchInfo matchInfo)
        {
            if (success) StartClient(matchInfo);
            else Debug.LogError("Join Failed:" + extendedInfo);
        }

        public virtual void OnDestroyMatch(bool success, string extendedInfo) { }
        public virtual void OnDropConnection(bool success, string extendedInfo) { }
    }
}
