/*
 * A spawn clip on a TrackPath: count units of unitPrefab spread evenly over the clip (the first at
 * its start), each placed at the path's start, registered as the enemy team (in a two-player level as
 * the story's team, so they take the other team's Hearts) and sent along the path.
 * Units still due when the clip is left forward (a wave started early) are spawned then. Server only.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Playables;

namespace TDCore.Story {
	public class AssetSpawn : PlayableAsset {
		public GameObject unitPrefab;
		public int count = 1;

		public override Playable CreatePlayable(PlayableGraph graph, GameObject owner) {
			var playable = ScriptPlayable<Behaviour>.Create(graph);
			playable.GetBehaviour().asset = this;
			var story = owner ? owner.GetComponent<StoryController>() : null;
			playable.GetBehaviour().team = BattleManager.currentLevel.IsSingleplayer || !story ? BattleManager.TeamId.Enemy : story.controlTeam;
			return playable;
		}

		public class Behaviour : PlayableBehaviour {
			public Path path;
			public AssetSpawn asset;
			public BattleManager.TeamId team;
			private int spawned;

			public override void OnBehaviourPlay(Playable playable, FrameData info) {
				spawned = 0;
			}

			public override void ProcessFrame(Playable playable, FrameData info, object playerData) {
				double duration = playable.GetDuration();
				SpawnUpTo(duration > 0 ? (int)(playable.GetTime() / duration * asset.count) + 1 : asset.count);
			}

			public override void OnBehaviourPause(Playable playable, FrameData info) {
				if (playable.GetTime() + info.deltaTime >= playable.GetDuration())
					SpawnUpTo(asset.count);
			}

			private void SpawnUpTo(int due) {
				if (!NetworkServer.active || !BattleManager.Instance || !asset.unitPrefab || !path)
					return;
				for (; spawned < Mathf.Min(due, asset.count); spawned++) {
					var unit = Object.Instantiate(asset.unitPrefab, path.Start, Quaternion.LookRotation(path.GetDirection(0)));
					BattleManager.Instance.ProcessUnitSpawn(unit, team);
					var move = unit.GetComponent<Move>();
					if (move) move.FollowPath(path, false);
				}
			}
		}
	}
}
