/*
 * Timeline track for spawn clips. When a clip's playable is built, its behaviour gets a path
 * chosen by the track's name, and the clip is labelled with the unit and its count.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace TDCore.Story {

	[Serializable, TrackClipType(typeof(AssetSpawn))]
	public class TrackPath : TrackAsset {

		protected override Playable CreatePlayable(PlayableGraph graph, GameObject go, TimelineClip clip) {
			var playable = base.CreatePlayable(graph, go, clip);
			var storyController = go.GetComponent<StoryController>();
			var asset = clip.asset as AssetSpawn;
			if (asset) {
				AssetSpawn.Behaviour behaviour = ((ScriptPlayable<AssetSpawn.Behaviour>)playable).GetBehaviour();
				if(storyController && storyController.pathsContainer) {
					int pathId;
					// A name that is not an integer falls back to 0, so a track named "Left" uses
					// pathsContainer[0].
					if (!Int32.TryParse(name, out pathId)) {
						pathId = 0;
					}
					behaviour.path = storyController.pathsContainer[pathId];
				}
				else {
					behaviour.path = new Path.Id(name).GetPath();
				}
				clip.displayName = string.Format("{0} x {1}", asset.unitPrefab == null ? "Nobody" : asset.unitPrefab.name, asset.count);
			}
			return playable;
		}
	}
}
