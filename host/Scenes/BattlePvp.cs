// The two-player parts of the Battle scene (names, versus screen, disconnect message) and the "LevelPVP" scene.
using TDCore;
using UnityEngine;
using UnityEngine.Playables;
using static Host.Build;

namespace Host
{
    public static partial class Scenes
    {
        static partial void RegisterPvp()
        {
            Add("LevelPVP", LevelPvp);
        }

        static partial void BattlePvp(Transform canvas, Transform hud)
        {
            // Both players' names, shown in multiplayer only.
            var names = Go("PlayerNames", hud, true);
            names.Add<UIOnlyMultiplayerItem>();
            foreach (var team in new[] { "TeamA", "TeamB" })
            {
                var user = Go("Username" + team, names.transform, true);
                user.tag = team;
                user.Add<UIMultiplayerUsername>(u => u.username = Label("Name", user.transform));
            }

            // The versus screen: shown once both names are known.
            var versus = Go("Versus", canvas, true);
            versus.Add<UIMultiplayerVersus>(v =>
            {
                v.playerNames = new[] { Label("NameA", versus.transform), Label("NameB", versus.transform) };
                v.playerRoles = new[] { Label("RoleA", versus.transform), Label("RoleB", versus.transform) };
                v.playerNames[0].tag = v.playerRoles[0].tag = "TeamA";
                v.playerNames[1].tag = v.playerRoles[1].tag = "TeamB";
            });

            // Kept until the menu is back, where it tells why the match ended.
            Go("DisconnectMessager").Add<DisconnectMessager>(d =>
            {
                d.menuScene = "Map";
                d.disconnectMessage = new UIMessageBox.Content { title = "Disconnected", body = "Disconnected_desc" };
                d.internetConnectionFailMessage = new UIMessageBox.Content { title = "NoInternet", body = "NoInternet_desc" };
            });
        }

        /// <summary>
        /// The two-player level: each team's base (hero spawn point) and tower places on the lane into it,
        /// and each team's story, whose creeps walk the lane into the other team's base.
        /// </summary>
        static void LevelPvp()
        {
            PvpSide(0, new Vector3(-8, 0, 0), new Vector3(2, 0, 4), new Vector3(8, 0, 4), new Vector3(8, 0, 0));
            PvpSide(1, new Vector3(8, 0, 0), new Vector3(-2, 0, -4), new Vector3(-8, 0, -4), new Vector3(-8, 0, 0));
        }

        static void PvpSide(int id, Vector3 basePoint, params Vector3[] attackPath)
        {
            var team = new BattleManager.TeamId(id);
            var paths = Go("Paths" + team).Add<PathsContainer>();
            Go("Path0", paths.transform).Add<TDCore.Path>().Set("points", new System.Collections.Generic.List<Vector3>(attackPath));
            var story = Go("Story" + team).Add<StoryController>(s => { s.pathsContainer = paths; s.controlTeam = team; });
            story.gameObject.Add<PlayableDirector>(d =>
            {
                d.playableAsset = Data.PvpStory;
                d.playOnAwake = false;
                d.timeUpdateMode = DirectorUpdateMode.Manual;
            });

            var home = Go(team, basePoint);
            home.tag = team;
            Go("HeroSpawnPoint", home.transform).tag = "HeroSpawnPoint";
            // The places on the lane the other team's creeps walk into this base.
            var places = Go("TowerPlaces" + team).transform;
            places.gameObject.tag = team;
            var lane = new[] { -attackPath[0], -attackPath[1], -attackPath[2] };
            for (int i = 0; i < lane.Length - 1; i++)
                Go("TowerPlace" + (i + 1), (lane[i] + lane[i + 1]) * 0.5f + new Vector3(1.5f, 0, 1.5f), places).tag = team;
            LevelTowers("LevelPVP", places);
            LevelHeroes("LevelPVP", home);
        }
    }
}
