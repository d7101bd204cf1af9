/*
 * A jump clip on a TrackWave: when the story reaches it, the server moves the story to targetTime
 * (back for a loop, forward for a skip).
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Playables;

namespace TDCore.Story {
	public class AssetGoTo : PlayableAsset {
		public float targetTime;

		public override Playable CreatePlayable(PlayableGraph graph, GameObject owner) {
			var playable = ScriptPlayable<Behaviour>.Create(graph);
			playable.GetBehaviour().asset = this;
			playable.GetBehaviour().story = owner ? owner.GetComponent<StoryController>() : null;
			return playable;
		}

		private class Behaviour : PlayableBehaviour {
			public AssetGoTo asset;
			public StoryController story;

			public override void OnBehaviourPlay(Playable playable, FrameData info) {
				if (story && NetworkServer.active)
					story.ShiftTime(asset.targetTime - story.StoryTime);
			}
		}
	}
}
