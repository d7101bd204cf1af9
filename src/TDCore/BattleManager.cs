using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;


// ReSharper disable CheckNamespace
// ReSharper disable ConvertIfStatementToReturnStatement

namespace TDCore {
    /// <summary>
    /// Compound component that handles the battle logic.
    /// Meant to be on a separate network-synced GameObject.
    /// </summary>
    public class BattleManager : NetworkBehaviour {

        #region Events

    #pragma warning disable 67  // Unreferenced events
        /// <summary> Fired when the NetworkBehaviour gets it's values synchronized over the network. </summary>
        public readonly UnityEngine.Events.UnityEvent OnInitialized = new UnityEngine.Events.UnityEvent();
        /// <summary> Fired when the battle starts. </summary>
        public readonly UnityEngine.Events.UnityEvent OnStart = new UnityEngine.Events.UnityEvent();
        /// <summary> Fired when the battle finishes, either normally or via other event. </summary>
        public readonly UnityEngine.Events.UnityEvent OnFinish = new UnityEngine.Events.UnityEvent();
        /// <summary> Called when the battle gets paused or unpaused, with the corresponding flag. </summary>
        public readonly UnityEventBool OnPause = new UnityEventBool();

        /// <summary> Called when the battle finishes with local players victory. </summary>
        public readonly UnityEngine.Events.UnityEvent OnWin = new UnityEngine.Events.UnityEvent();
        /// <summary> Called when the battle finishes with local players loss. </summary>
        public readonly UnityEngine.Events.UnityEvent OnLose = new UnityEngine.Events.UnityEvent();
    #pragma warning restore 67

        /// <summary> Called when the battle scene gets exited for any reason. </summary>
        public readonly UnityEngine.Events.UnityEvent OnQuit = new UnityEngine.Events.UnityEvent();

        /// <summary> Called when a unit gets registered in a team. </summary>
        public readonly UnityEventGameObject OnUnitSpawn = new UnityEventGameObject();
        /// <summary> Called when a unit gets unregistered from its team. </summary>
        public readonly UnityEventGameObject OnUnitDespawn = new UnityEventGameObject();


        /// <summary> Called when any battle instance changes.
        /// NOTE: Subscribing when you don't know if the battle is already loaded is highly discouraged.
        /// Use the <see cref="SafeSubscribe{E}"/> and <see cref="SafeUnsubscribe{E}"/> methods instead. </summary>
        public static readonly UnityEngine.Events.UnityEvent<BattleManager> OnInstanceChanged = new UnityEventBattleManager();
        class UnityEventBattleManager : UnityEngine.Events.UnityEvent<BattleManager> { };

        /// <summary> Subscribes to the given public battle event returning <see cref="UnityEngine.Events.UnityEvent"/>.
        /// As long as the battle instance is invalid, the event won't be subscribed to,
        /// but the listener awaits the next instance change to perform the subscription. </summary>
        public static void SafeSubscribe<E>(System.Func<BattleManager, E> eventGetter, UnityEngine.Events.UnityAction callback)
        where E : UnityEngine.Events.UnityEvent {
            UnityEngine.Events.UnityAction<BattleManager> callbackAssigner = null;
            callbackAssigner = (BattleManager battle) => {
                if (battle) {
                    OnInstanceChanged.RemoveListener(callbackAssigner);
                    E unityEvent = eventGetter(battle);
                    unityEvent?.AddListener(callback);
                } else {
                    OnInstanceChanged.AddListener(callbackAssigner);
                }
            };
            callbackAssigner(Instance);
        }
        /// <summary> Unsubscribes the given public battle event returning <see cref="UnityEngine.Events.UnityEvent"/>.
        /// Does nothing if there is no current <see cref="BattleManager.Instance"/>. </summary>
        public static void SafeUnsubscribe<E>(System.Func<BattleManager, E> eventGetter, UnityEngine.Events.UnityAction callback)
        where E : UnityEngine.Events.UnityEvent {
            if (Instance == null) return;
            E unityEvent = eventGetter(Instance);
            unityEvent?.RemoveListener(callback);
        }

        #endregion


        #region Enums

        public enum Outcome {
            Lose = 0,
            Win = 1,
            Draw = 2,
        }

        public enum FinishReason {
            Normal = 0,
            TimeIsOver = 1,
        }

        #endregion


        #region Custom types

        [System.Serializable]
        public class TeamId {
            public const int teamsMax = 2;
            public static readonly TeamId Enemy = new TeamId(-1);

            [Range(-1, 1)]
            [SerializeField]
            public sbyte _id;

            public TeamId() : this(-1) { }
            public TeamId(int id) {
                Id = id;
            }
            public TeamId(string name) {
                char letter = name[name.Length - 1];
                Id = char.IsUpper(letter) ? letter - 'A' : -1;
            }

            public int Id {
                get { return _id; }
                set {
                    _id = (sbyte)Mathf.Max(-1, value);
                    name = null;
                }
            }

            private string name;
            public string Name => name ?? (name = _id < 0 ? "Enemy" : "Team" + (char)('A' + _id));

            public void Next() => Id = (Id + 1) % teamsMax;

            public static implicit operator string(TeamId team) => team.Name;
            public static implicit operator TeamId(string name) => new TeamId(name);

            // Standard overrides
            public override string ToString() => Name;
            public override int GetHashCode() => _id.GetHashCode();
            public override bool Equals(object other) => this == other as TeamId;
            public static bool operator ==(TeamId left, TeamId right)
                => ReferenceEquals(left, right)
                || !ReferenceEquals(left, null) && !ReferenceEquals(right, null) && left._id == right._id;
            public static bool operator !=(TeamId left, TeamId right) => !(left == right);
        }

        #endregion


        private int _unusedTeamId = 0;
        public TeamId UnusedTeam {
            get {
                return new TeamId(_unusedTeamId++);
            }
        }
        public static LevelDescriptor currentLevel;

        [SyncVar(hook = nameof(SetInitialized))]
        private bool _initialized;
        private bool _running;

        // Player teams
        private Dictionary<TeamId, HashSet<GameObject>> teams = new Dictionary<TeamId, HashSet<GameObject>>();
        public HashSet<GameObject> GetTeam(TeamId team) {
            HashSet<GameObject> unitSet;
            if (teams.TryGetValue(team, out unitSet))
                return unitSet;
            else {
                teams.Add(team, unitSet = new HashSet<GameObject>());
                return unitSet;
            }
        }

        public static BattleManager Instance {
            get { return _instance; }
            private set {
                OnInstanceChanged.Invoke(_instance = value);
            }
        }

        public bool Initialized {
            get { return _initialized; }
            private set {        // Set/Get pair ensures a method will not be executed twice
                if (_initialized == value) return;

                // Invoke both the callback and the user method
                if (_initialized = value)   // Intended single '='
                    OnInitialized.Invoke();
                else
                    OnQuit.Invoke();
            }
        }
        private void SetInitialized(bool newValue) {
            if (!isServer)
                Initialized = newValue;
        }

        public bool Running {
            get { return _running; }
            set {
                if (_running == value) return;

                if (_running = value)   // Intended single '='
                    OnStart.Invoke();
                else
                    OnFinish.Invoke();
            }
        }
        public bool Pause {
            get { return Time.timeScale < Mathf.Epsilon; }
            set {
                value = value && currentLevel.IsSingleplayer;
                Time.timeScale = value ? 0 : 1;
                OnPause.Invoke(Pause);
            }
        }

        #region Unity Methods

        private void Awake() {
            Instance = this;
        }

        private void Start() {
            #region Battle Logic
            OnUnitDespawn.AddListener((GameObject _) => CheckBattleOutcome());
            BattleResourcesManager.Instance.OnResourceChanged.AddListener(ProcessResourceChange);

            if (currentLevel.IsSingleplayer) {
                foreach (var story in StoryController.Instances.Values) {
                    story.OnWaveStart.AddListener(OnFirstWave);
                }
                StoryController.OnNewInstance.AddListener(OnNewStory);
            } else {
                if (Initialized) Running = true;
                else OnInitialized.AddListener(() => Running = true);
            }

            if (NetworkController.Instance)
                NetworkController.Instance.OnDisconnected.AddListener(Quit);

            PlayerController.OnNewInstance.AddListener(OnNewPlayer);
            TryInitialize();
            #endregion
        }

        private void OnDestroy() {
            StoryController.OnNewInstance.RemoveListener(OnNewStory);
            PlayerController.OnNewInstance.RemoveListener(OnNewPlayer);
            if (NetworkController.Instance)
                NetworkController.Instance.OnDisconnected.RemoveListener(Quit);
            if (Instance == this) Instance = null;
            Pause = false;
        }

        #endregion


        /// <summary> Called by the client requesting to join the team. </summary>
        [Server]
        public void RequestTeam(GameObject playerControllerGO) {
            PlayerController playerController = playerControllerGO.GetComponent<PlayerController>();
            playerController.CallRpcAssignTeam(UnusedTeam);
            TryInitialize();
        }

        private void OnNewStory(StoryController story) => story.OnWaveStart.AddListener(OnFirstWave);

        private void OnNewPlayer(PlayerController _) => TryInitialize();

        // This can be done better
        private void OnFirstWave(float _) {
            Running = true;
            foreach (var story in StoryController.Instances.Values) {
                story.OnWaveStart.RemoveListener(OnFirstWave);
            }
        }

        /// <summary> Attempts to initialize, if status conditions are met. </summary>
        [ServerCallback]
        private void TryInitialize() {
            if (!NetworkServer.active) return;
            if (Initialized)                        // Whether already initialized
                return;
            if (PlayerController.Instances.Count < currentLevel.PlayersCount)
                return;

            Initialized = true;
        }

        /// <summary> Quits the battle, or wins it when the opponent has left. </summary>
        [Client]
        public void Quit(bool self) {
            if (self)
                Initialized = false;
            else
                ClientOutcome(Outcome.Win);
        }

        public void InverseTeam(GameObject unit) {
            GetTeam(unit.tag).Remove(unit);
            var teamIdCurrent = new TeamId(unit.tag);
            teamIdCurrent.Next();
            ProcessUnitSpawn(unit, teamIdCurrent, false);
        }

        private void ProcessResourceChange(BattleResourcesManager.BattleResource resource) {
            if (resource.id == GameResource.Id.Heart.ToString())
                CheckBattleOutcome();
        }

        public void ProcessUnitSpawn(GameObject unit, TeamId team, bool fireEvent = true) {
            if (unit.GetComponent<NetworkIdentity>() == null) return;
            if (NetworkServer.active) {
                NetworkServer.Spawn(unit);
                unit.SendMessage("OnSpawn", SendMessageOptions.DontRequireReceiver);
            }

            var tagNS = unit.GetComponent<TagNetworkSync>();
            if (tagNS) {
                tagNS.Tag = team;
            }
            GetTeam(team).Add(unit);
            if (fireEvent)
                OnUnitSpawn.Invoke(unit);
        }

        /// <summary> Prepares unit destruction by unregistering in teams and firing an event.
        /// Actual destruction should be implemented where needed. </summary>
        public void ProcessUnitDespawn(GameObject unit, bool fireEvent = true) {
            // Fast search for the unit in last known team
            if (!GetTeam(unit.tag).Remove(unit))
                // Slow search for the unit in every known team
                foreach (var item in teams)
                    item.Value.Remove(unit);

            if (fireEvent)
                OnUnitDespawn.Invoke(unit);

            if (isServer)
                NetworkServer.Destroy(unit);
            else
                unit.SetActive(false);
        }

        #region Battle outcome

        [ServerCallback]
        private void CheckBattleOutcome() {
            if (!NetworkServer.active) return;
            if (!Running) return;       // This ensures that multiple simultaneous calls does not repeat outcome

            BattleResourcesManager resources = BattleResourcesManager.Instance;
            if (resources)
                foreach (var player in PlayerController.Instances.Values) {
                    var resHearts = resources.GetResource(GameResource.Id.Heart.ToString(), player.Team);
                    if (resHearts != null && resHearts.Amount <= 0) {
                        ServerOutcome(player.Team, false);
                        return;
                    }
                }
            if (currentLevel.IsSingleplayer && StoryController.AllFinished)
                if (teams.TryGetValue(TeamId.Enemy, out var enemies) && enemies.Count <= 0) {
                    ServerOutcome(PlayerController.LocalInstance.Team, true);
                    return;
                }
        }

        [Server]
        public void ServerOutcome(TeamId team, bool isWinner, FinishReason finishReason = FinishReason.Normal) {
            if (!NetworkServer.active) {
                Debug.LogWarning("[Server] function 'System.Void TDCore.BattleManager::ServerOutcome(TDCore.BattleManager/TeamId,System.Boolean,TDCore.BattleManager/FinishReason)' called on client");
                return;
            }
            if (!Running) return;       // This ensures that multiple simultaneous calls does not repeat outcome
            // For each player call either win or lose outcome
            foreach (var player in PlayerController.Instances.Values) {
                Outcome pOutcome = player.Team == team == isWinner ? Outcome.Win : Outcome.Lose;
                player.BattleOutcome(pOutcome, finishReason);
            }
        }

        [Client]
        public void ClientOutcome(Outcome outcome, FinishReason finishReason = FinishReason.Normal) {
            if (!NetworkClient.active) {
                Debug.LogWarning("[Client] function 'System.Void TDCore.BattleManager::ClientOutcome(TDCore.BattleManager/Outcome,TDCore.BattleManager/FinishReason)' called on server");
                return;
            }
            lastBattleFinishReason = finishReason;
            if (!Running) return;       // This ensures that multiple simultaneous calls does not repeat outcome

            switch (outcome) {
                case Outcome.Lose:
                    OnLose.Invoke();
                    break;
                case Outcome.Win:
                    OnWin.Invoke();
                    break;
                default:
                    throw new System.NotImplementedException($"Battle outcome '{outcome}' is not implemented");
            }
            Running = false;
        }

        #endregion

        [Server]
        public void ForceFinish() {
            if (!NetworkServer.active) {
                Debug.LogWarning("[Server] function 'System.Void TDCore.BattleManager::ForceFinish()' called on client");
                return;
            }
            var resources = BattleResourcesManager.Instance;
            if (resources == null) return;
            int topHeartCount = 0;
            foreach (var player in PlayerController.Instances.Values) {
                var resHearts = resources.GetResource(GameResource.Id.Heart.ToString(), player.Team);
                if (resHearts != null && resHearts.Amount > topHeartCount)
                    topHeartCount = resHearts.Amount;
            }

            List<TeamId> topResPlayers = new List<TeamId>();
            foreach (var player in PlayerController.Instances.Values) {
                var resHearts = resources.GetResource(GameResource.Id.Heart.ToString(), player.Team);
                if (resHearts != null && resHearts.Amount >= topHeartCount)
                    topResPlayers.Add(player.Team);
            }

            if (topResPlayers.Count == 1)
                ServerOutcome(topResPlayers[0], true, FinishReason.TimeIsOver);
            else
                ServerOutcome(TeamId.Enemy, false, FinishReason.TimeIsOver);
        }

        public static FinishReason lastBattleFinishReason = FinishReason.Normal;

        private static BattleManager _instance = null;
    }
}
