/*
 * A time-out clip on a TrackWave: when the story reaches it, the server finishes the battle by
 * hearts left (BattleManager.ForceFinish).
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Playables;

namespace TDCore.Story {
	public class AssetForceBattleFinish : PlayableAsset {
		public override Playable CreatePlayable(PlayableGraph graph, GameObject owner) {
			return ScriptPlayable<Behaviour>.Create(graph);
		}

		private class Behaviour : PlayableBehaviour {
			public override void OnBehaviourPlay(Playable playable, FrameData info) {
				if (NetworkServer.active && BattleManager.Instance)
					BattleManager.Instance.ForceFinish();
			}
		}
	}
}
