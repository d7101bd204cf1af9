/*
 * Timeline track with no code of its own that accepts wave, go-to and forced battle-finish clips.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace TDCore.Story {
	[TrackClipType(typeof(AssetGoTo)), TrackClipType(typeof(AssetForceBattleFinish)), TrackColor(.5f, .25f, .125f)]
	[TrackClipType(typeof(AssetWave))]
	public class TrackWave : TrackAsset {
	}
}
