/*
 * Drives a manually updated timeline for one team's story. While playing, the server advances a
 * synchronized time, and clients move the PlayableDirector to that time each frame. Instances are
 * registered per control team, and the static lookup defaults to the local player's team. Wave
 * start times are kept sorted, so the current wave index is found by binary search. StartNextWave
 * jumps the time just past the next start and rewards or charges resources scaled by how early the
 * start is.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Playables;
using UnityEngine.Events;

namespace TDCore {

	[RequireComponent(typeof(NetworkIdentity), typeof(PlayableDirector))]
	[AddComponentMenu("TDCore/StoryController")]
	public class StoryController : NetworkBehaviour {

		public  static readonly UnityEvent<StoryController> OnNewInstance = new UnityEventStoryController();
		public readonly UnityEventFloat OnWaveStart = new UnityEventFloat();
		public static readonly Dictionary<BattleManager.TeamId, StoryController> Instances = new Dictionary<BattleManager.TeamId, StoryController>();

		public BattleManager.TeamId controlTeam = new BattleManager.TeamId(0);
		public PathsContainer pathsContainer;

		private List<float> waveStarts = new List<float>(10);
		[SyncVar]
		private float synchronizedStoryTime;

		[SerializeField, SyncVar]
		private bool _isPlaying;
		PlayableDirector playableDirector;

		public PlayerController ControlPlayer { get; private set; }
		public float StoryTime {
			get {
				return playableDirector == null ? 0 : (float)playableDirector.time;
			}
			private set {
				playableDirector.time = value;
				// Setting the time alone does not update the timeline, so Evaluate applies the new
				// time to the graph.
				playableDirector.Evaluate();
			}
		}
		float TimeToSync {
			get {
				return synchronizedStoryTime - StoryTime;
			}
		}
		public float Duration {
			get {
				return playableDirector == null ? float.MaxValue : (float)playableDirector.duration;
			}
		}

		public bool IsPlaying {
			get { return _isPlaying; }
			set { _isPlaying = value; }
		}

		public bool Finished { get { return playableDirector && playableDirector.time >= playableDirector.duration; } }
		public static bool AllFinished {
			get {
				bool result = true;
				foreach (StoryController storyController in Instances.Values) {
					// With no instances registered, the result stays true.
					result = result && storyController.Finished;
				}
				return result;
			}
		}

		public static StoryController GetStory(BattleManager.TeamId team = null) {
			if (team == null) {
				if (PlayerController.LocalInstance) {
					team = PlayerController.LocalInstance.Team;
				}
				else {
					return null;
				}
			}
			StoryController result;
			return Instances.TryGetValue(team, out result) ? result : null;
		}

		protected virtual void Reset() {
			PlayableDirector playable = GetComponent<PlayableDirector>();
			NetworkIdentity networkIdentity = GetComponent<NetworkIdentity>();

			playable.timeUpdateMode = DirectorUpdateMode.Manual;
			playable.playOnAwake = false;
			networkIdentity.localPlayerAuthority = false;
			networkIdentity.serverOnly = false;
		}

		protected virtual void Awake() {
			playableDirector = GetComponent<PlayableDirector>();
			// Registers under its team, replacing any earlier instance, before announcing itself.
			OnNewInstance.Invoke(Instances[controlTeam] = this);
			IsPlaying = false;
			PlayerController.OnNewInstance.AddListener(SetPlayer);
			// Playing starts once the battle reports that it is initialized.
			BattleManager.SafeSubscribe(battle => battle.OnInitialized, () => IsPlaying = true);
		}

		void SetPlayer(PlayerController player) {
			if (player && player.Team.Equals(controlTeam)) {
				// Stops listening after the first matching player, so ControlPlayer is set only
				// once.
				PlayerController.OnNewInstance.RemoveListener(SetPlayer);
				ControlPlayer = player;
			}
		}

		protected virtual void OnDestroy() {
			PlayerController.OnNewInstance.RemoveListener(SetPlayer);
			Instances.Remove(controlTeam);
		}

		// --- Update functions start ---
		[ServerCallback]
		protected virtual void FixedUpdate() {
			if (!NetworkServer.active) {
				return;
			}
			if (IsPlaying) {
				// Time.deltaTime inside FixedUpdate returns the fixed step length, so story time
				// advances with game time.
				synchronizedStoryTime += Time.deltaTime;
			}
		}

		[ClientCallback]
		protected virtual void Update() {
			if (!NetworkClient.active) {
				return;
			}
			if (IsPlaying) {
				StoryTime = synchronizedStoryTime;
			}
			else {
				// While paused, the time is set without Evaluate, so the graph is not reapplied.
				playableDirector.time = synchronizedStoryTime;
			}
		}
		// --- Update functions end ---

		public void ShiftTime(float delta) {
			synchronizedStoryTime += delta;
		}

		public int WaveIndex {
			get {
				int index = waveStarts.BinarySearch(synchronizedStoryTime);
				if (index < 0) {
					// BinarySearch returns the complement of the insert point when the value is
					// missing. With starts {0, 30, 60} and time 45 that is ~2, which gives wave 1.
					// A time before the first start gives -1.
					index = ~index - 1;
				}
				return index;
			}
		}

		public int WavesCount { get { return waveStarts.Count; } }

		public void AddWaveStartTime(float t) {
			int ind = waveStarts.BinarySearch(t);
			if (ind < 0) {
				// Duplicate start times are ignored, which keeps the list sorted and unique.
				ind = ~ind;
				waveStarts.Insert(ind, t);
			}
		}

		public bool CanStartNextWave(float earlyRatio) {
			if (!BattleManager.currentLevel.IsSingleplayer) {
				if (NullableSingleton<Infos>.Instance == null || BattleResourcesManager.Instance == null) {
					return false;
				}
				GameResource.Price reward = NullableSingleton<Infos>.Instance.levelsInfo.manualWaveStartReward;
				// The reward scales by the early ratio, so 40 at ratio 0.5 rounds to 20.
				reward.amount = Mathf.RoundToInt(reward.amount * earlyRatio);

				return BattleResourcesManager.Instance.CanPay(reward, controlTeam);
			}
			return true;
		}

		[ServerCallback]
		public void StartNextWave(float earlyRatio) {
			if (!NetworkServer.active) {
				return;
			}
			int nextIndex = WaveIndex + 1;
			if (nextIndex >= waveStarts.Count) {
				return;
			}
			if (earlyRatio > 0 && NullableSingleton<Infos>.Instance && BattleResourcesManager.Instance) {
				GameResource.Price reward = NullableSingleton<Infos>.Instance.levelsInfo.manualWaveStartReward;
				reward.amount = Mathf.RoundToInt(reward.amount * earlyRatio);

				// Single-player grants the reward. Otherwise starting early costs that amount, and
				// a cost the team cannot pay cancels the start.
				if (BattleManager.currentLevel.IsSingleplayer) {
					BattleResourcesManager.Instance.Reward(reward, controlTeam);
				}
				else if (BattleResourcesManager.Instance.CanPay(reward, controlTeam)) {
					BattleResourcesManager.Instance.Pay(reward, controlTeam);
				}
				else {
					return;
				}
			}
			// Jumps 0.05 s past the next start so WaveIndex lands on it, but never moves the time
			// backwards.
			synchronizedStoryTime = Mathf.Max(synchronizedStoryTime, waveStarts[nextIndex] + .05f);
			IsPlaying = true;
			ControlPlayer.WaveLauncherDestroy();
			OnWaveStart.Invoke(earlyRatio);
		}

		private class UnityEventStoryController : UnityEvent<StoryController> { }
	}
}
