/*
 * Runs the match lifecycle on top of NetworkManager. Once the level is ready it hosts directly for
 * single-player levels; for multiplayer it loops through listing, joining and creating matches
 * scoped to the app version and level. The server records each added player's controller id and
 * spawns all player objects only when the ready connection count reaches the level's player count,
 * after unlisting the match. State moves from Search to Complete when a local player exists or the
 * match is finalized, and to Abandoned on a later disconnect. Disconnects are classed as
 * self-caused from internet reachability and a delayed background flag.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.Networking.Match;
using UnityEngine.Networking.Types;
using System;
using System.Linq;
using System.Collections.Generic;

namespace TDCore
{
    using UnityEngine.Networking.NetworkSystem;

    public class NetworkController : NetworkManager
    {
        private class UnityEventNetworkController : UnityEvent<NetworkController> { }
        private static NetworkController _instance = null;
        public static readonly UnityEvent<NetworkController> OnInstanceChanged = new UnityEventNetworkController();

        public enum MatchState
        {
            Search,
            Complete,
            Abandoned,
        }

        private class UnityEventMatchState : UnityEvent<MatchState> { }

        /// <summary>
        /// Fires on every State assignment, even when the value is unchanged.
        /// </summary>
        public readonly UnityEvent<MatchState> OnStateChanged = new UnityEventMatchState();

        public readonly UnityEvent<bool> OnDisconnected = new UnityEventBool();

        public static NetworkController Instance
        {
            get { return _instance; }
            private set { OnInstanceChanged.Invoke(_instance = value); }
        }

        public MatchState State
        {
            get { return _state; }
            set { OnStateChanged.Invoke(_state = value); }
        }

        /// <summary>
        /// Starts the matchmaker lazily on first access, so every matchmaking call below works
        /// without a separate setup step.
        /// </summary>
        private NetworkMatch MatchMaker
        {
            get
            {
                if (matchMaker == null)
                    StartMatchMaker();

                return matchMaker;
            }
        }

        const int defaultClientPlayerControllerId = 0;
        /// <summary>
        /// Controller id each connection asked for in AddPlayer, kept until FinalizeMatch creates
        /// the player objects.
        /// </summary>
        private readonly Dictionary<NetworkConnection, short> playerControllerIds = new Dictionary<NetworkConnection, short>();
        /// <summary>
        /// Result of the latest ListMatches callback, read by JoinMatch.
        /// </summary>
        private List<MatchInfoSnapshot> matches;
        private MatchState _state;
        private int _requestDomain;

        /// <summary>
        /// Hash of "&lt;version without its last segment&gt;@&lt;level number&gt;", used as the
        /// matchmaker domain so only builds sharing that prefix on the same level see each other;
        /// version "1.4.7" on level 5 hashes "1.4@5", and a version without a dot is used whole. It
        /// is cached after the first non-zero result.
        /// </summary>
        int RequestDomain
        {
            get
            {
                if (_requestDomain == 0)
                {
                    int i = Application.version.LastIndexOf('.');
                    string version = i > 0 ? Application.version.Substring(0, i) : Application.version;

                    _requestDomain = string.Format("{0}@{1}", version, BattleManager.currentLevel.Number).GetStableHashCode();
                }

                return _requestDomain;
            }
        }

        private void Awake()
        {
            runInBackground = false;
            Instance = this;
            // Players are not created on connect; OnClientConnect and FinalizeMatch add them
            // explicitly.
            autoCreatePlayer = false;
        }

        private void Start()
        {
            // Starting waits for the level because StartNetwork reads BattleManager.currentLevel.
            if (BattleSceneManager.Instance.LevelReady)
                StartNetwork();
            else
                BattleSceneManager.Instance.OnLevelReady.AddListener(StartNetwork);

            BattleSceneManager.Instance.OnLevelQuit.AddListener(StopNetwork);
        }

        private void StartNetwork()
        {
            if (BattleManager.currentLevel.IsSingleplayer)
                StartSingleplayer();
            else
                StartMultiplayer();

            Debug.LogFormat(this, "Network Started");
        }

        private void OnDestroy()
        {
            StopNetwork();
        }

        private void StopNetwork()
        {
            StopServerOrClient();

            Debug.LogFormat(this, "Network Stopped");
        }

        private void StopServerOrClient()
        {
            // A host is also a server, so StopHost covers both sides; otherwise only the client is
            // stopped.
            if (NetworkServer.active)
                StopHost();
            else
                StopClient();
        }

        private void StartSingleplayer()
        {
            StartHost();
        }

        private void StartMultiplayer()
        {
            OnStateChanged.AddListener(state =>
            {
                Debug.LogFormat(this, "State " + state);
            });

            StartCoroutine(FindMatches());
        }

        private MatchState CheckState()
        {
            switch (State)
            {
                case MatchState.Search:
                    // Search becomes Complete once any valid local player has a spawned object;
                    // other states are returned unchanged.
                    if (ClientScene.localPlayers.Any(player => player.IsValid && player.gameObject))
                        State = MatchState.Complete;
                    break;
            }
            return State;
        }

        private IEnumerator FindMatches()
        {
            State = MatchState.Search;

            // Each round lists up to three matches on page 0 near the player's rating, tries to
            // join each, then creates its own match, and waits a random 1 to 3 real-time seconds;
            // the state is rechecked after every step so the loop ends as soon as a player exists.
            while (CheckState() == MatchState.Search)
            {
                Debug.LogFormat("Version={0}; Level={1}; RequestDomain={2}", Application.version, BattleManager.currentLevel, RequestDomain);
                yield return MatchMaker.ListMatches(0, 3,
                    string.Empty, // networkId
                    true, // filterOutPrivateMatchesFromResults
                    FirebaseUsersManager.CurrentRating, // eloScoreTarget
                    RequestDomain,
                    (success, extendedInfo, matches) => this.matches = matches);

                Debug.LogFormat(this, "({0}) matches found", matches == null ? "null" : string.Join(", ", matches.Select(m => m.name).ToArray()));

                if (CheckState() != MatchState.Search)
                    break;

                yield return StartCoroutine(JoinMatch());

                if (CheckState() != MatchState.Search)
                    break;

                yield return StartCoroutine(CreateMatch());
                if (CheckState() != MatchState.Search)
                    break;

                yield return new WaitForSecondsRealtime(UnityEngine.Random.Range(1f, 3f));
            }

            Debug.LogFormat(this, "Stop match search.");
        }

        private IEnumerator JoinMatch()
        {
            if (matches == null)
                yield break;

            foreach (var match in matches)
            {
                yield return MatchMaker.JoinMatch(match.networkId, null, string.Empty, string.Empty, 0, 0, OnMatchJoined);

                if (CheckState() != MatchState.Search)
                    break;

                // A join that produced no local player is dropped before the next listing is
                // tried; a failed join has no match to leave.
                if (matchInfo != null)
                    LeaveMatch();
            }
        }

        private Coroutine LeaveMatch()
        {
            Debug.LogFormat(this, "Leaving {0} {1}", matchName, matchInfo);
            return MatchMaker.DropConnection(matchInfo.networkId, matchInfo.nodeId, matchInfo.domain, OnDropConnection);
        }

        private IEnumerator CreateMatch()
        {
            // Advertised with matchSize slots; on success OnMatchCreate starts hosting it.
            yield return MatchMaker.CreateMatch(matchName, matchSize, true, string.Empty, string.Empty, string.Empty, 0, RequestDomain, OnMatchCreate);
        }

        /// <summary>
        /// Both this and the drop callback stop networking and clear matchInfo, so the next search
        /// round starts without a stale match.
        /// </summary>
        public override void OnDestroyMatch(bool success, string extendedInfo)
        {
            Debug.LogFormat(this, "{0} Destroy {1}", matchName, success);
            StopServerOrClient();
            matchInfo = null;
        }

        public override void OnDropConnection(bool success, string extendedInfo)
        {
            Debug.LogFormat(this, "{0} Drop {1}", matchName, success);
            StopServerOrClient();
            matchInfo = null;
        }

        public override void OnMatchCreate(bool success, string extendedInfo, MatchInfo newMatch)
        {
            if (success)
            {
                Debug.LogFormat(this, "{0} Hosted", matchName);
                matchInfo = newMatch;
                // The host's local client also connects and adds its player through
                // OnClientConnect.
                StartHost(newMatch);
            }
            else
            {
                Debug.LogWarningFormat(this, "Create match failed. " + extendedInfo);
                matchInfo = null;
            }
        }

        public override void OnMatchJoined(bool success, string extendedInfo, MatchInfo newMatch)
        {
            if (success)
            {
                Debug.LogFormat(this, "{0} Joined", matchName);
                matchInfo = newMatch;
                StartClient(matchInfo);
            }
            else
            {
                Debug.LogWarningFormat(this, "Join match failed. " + extendedInfo);
                matchInfo = null;
            }
        }

        public override void OnClientConnect(NetworkConnection connection)
        {
            // Requests one player with controller id 0; the server answers in OnServerAddPlayer,
            // which defers spawning.
            ClientScene.AddPlayer(connection, defaultClientPlayerControllerId);
        }

        public override void OnServerConnect(NetworkConnection connection)
        {
            Debug.LogFormat(this, "Connected: {0}({1}:{2}) ready={3}", connection.address, connection.connectionId, connection.hostId, connection.isReady);

            // Marks the connection ready at once, which is what TryFinalizeMatch counts.
            NetworkServer.SetClientReady(connection);
        }

        public override void OnServerAddPlayer(NetworkConnection connection, short playerControllerId)
        {
            playerControllerIds[connection] = playerControllerId;
            TryFinalizeMatch();
        }

        private void TryFinalizeMatch()
        {
            if (BattleManager.currentLevel.IsSingleplayer)
            {
                FinalizeMatch(true, string.Empty);
            }
            else
            {
                // For a two-player level the host's add gives one ready connection and nothing
                // happens; the joining client makes two, so the match is unlisted and
                // FinalizeMatch runs in the matchmaker callback.
                var readyConnections = NetworkServer.connections.Count(con => con.isReady);
                if (readyConnections == BattleManager.currentLevel.PlayersCount)
                {
                    MatchMaker.SetMatchAttributes(matchInfo.networkId, false, matchInfo.domain, FinalizeMatch);
                }
            }
        }

        private void FinalizeMatch(bool success, string extendedInfo)
        {
            // Spawns each non-player prefab, then one player object per connection with its
            // recorded controller id; setting Complete ends the server's search loop.
            if (success)
            {
                // spawn non-player prefabs
                if (spawnPrefabs != null)
                    foreach (GameObject prefab in spawnPrefabs)
                        NetworkServer.Spawn(Instantiate(prefab));

                // spawn player prefabs
                foreach (NetworkConnection con in NetworkServer.connections)
                {
                    GameObject player = Instantiate(playerPrefab);
                    NetworkServer.AddPlayerForConnection(con, player, playerControllerIds[con]);
                }

                State = MatchState.Complete;
            }
            else
            {
                Debug.LogErrorFormat(this, "Cannot finalize match {0}, because {1}", matchInfo, extendedInfo);
            }
        }

        /// <summary>
        /// True while the app is backgrounded and for a delay after it returns.
        /// </summary>
        bool applicationBackgrounded;

        public override void OnClientDisconnect(NetworkConnection connection)
        {
            OnDisconnect();
        }

        public override void OnServerDisconnect(NetworkConnection connection)
        {
            // finally makes sure the disconnect is handled even if destroying the connection's
            // players throws.
            try
            {
                NetworkServer.DestroyPlayersForConnection(connection);
            }
            finally
            {
                OnDisconnect();
            }
        }

        void OnDisconnect()
        {
            bool internet = Application.internetReachability != NetworkReachability.NotReachable;
            // Self-caused when there is no internet or the app was recently backgrounded;
            // listeners receive this flag.
            bool self = !internet || applicationBackgrounded;

            Debug.LogWarningFormat("Disconnect: Internet={0} AppBackgrounded={1} => Self={2}", internet, applicationBackgrounded, self);

            OnDisconnected.Invoke(self);

            // Only a completed match becomes Abandoned; the menu is loaded here only when no
            // BattleManager exists, while networking is stopped below in every case.
            if (State == MatchState.Complete)
            {
                State = MatchState.Abandoned;

                if (BattleManager.Instance == null && BattleSceneManager.Instance)
                    BattleSceneManager.Instance.QuitToMenu();
            }

            StopNetwork();
        }

        private void OnApplicationFocus(bool focus)
        {
            // Losing focus is treated as pausing, gaining it as resuming.
            OnApplicationPause(!focus);
        }

        private void OnApplicationPause(bool pause)
        {
            if (pause)
                applicationBackgrounded = true;
            else if (!IsInvoking("ApplicationUnbackground"))
                Invoke("ApplicationUnbackground", connectionConfig.DisconnectTimeout * 0.001f * 1.618034f);
        }

        private void OnApplicationQuit()
        {
            // Quitting is flagged as backgrounded so the resulting disconnect reports as
            // self-caused.
            OnApplicationPause(true);
        }

        private void ApplicationUnbackground()
        {
            applicationBackgrounded = false;
        }
    }
}
