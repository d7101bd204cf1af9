/*
 * A wave countdown clip on a TrackWave: the wave starts at the clip's end (registered with the
 * story when the clip is entered). Meanwhile the local player's story shows a launcher that fills
 * over the clip and lets the wave be called early; if nobody does, leaving the clip at its end
 * starts the wave (the story's OnWaveStart with no early ratio).
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Playables;

namespace TDCore.Story {
	public class AssetWave : PlayableAsset {
		public WaveLauncher launcherPrefab;
		/// <summary> The launcher is created under the first object with this tag (a HUD canvas). </summary>
		[Tag]
		public string launcherParentTag = "WaveLauncherParent";

		public override Playable CreatePlayable(PlayableGraph graph, GameObject owner) {
			var playable = ScriptPlayable<Behaviour>.Create(graph);
			var behaviour = playable.GetBehaviour();
			behaviour.asset = this;
			behaviour.story = owner ? owner.GetComponent<StoryController>() : null;
			return playable;
		}

		private class Behaviour : PlayableBehaviour {
			public AssetWave asset;
			public StoryController story;
			private bool started;

			public override void OnBehaviourPlay(Playable playable, FrameData info) {
				if (!story) return;
				double left = playable.GetDuration() - playable.GetTime();
				story.AddWaveStartTime((float)(story.StoryTime + left));
				started = false;
				story.OnWaveStart.AddListener(OnWaveStart);

				if (asset.launcherPrefab && story == StoryController.GetStory()) {
					var parents = GameObject.FindGameObjectsWithTag(asset.launcherParentTag);
					var launcher = Object.Instantiate(asset.launcherPrefab, parents.Length > 0 ? parents[0].transform : null, false);
					launcher.AutoLaunch((float)left);
				}
			}

			public override void OnBehaviourPause(Playable playable, FrameData info) {
				if (!story) return;
				story.OnWaveStart.RemoveListener(OnWaveStart);
				if (started || !NetworkServer.active || playable.GetTime() + info.deltaTime < playable.GetDuration())
					return;
				if (story.ControlPlayer) story.ControlPlayer.WaveLauncherDestroy();
				story.OnWaveStart.Invoke(0f);
			}

			private void OnWaveStart(float earlyRatio) {
				started = true;
			}
		}
	}
}
