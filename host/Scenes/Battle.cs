// The battle scene (networking, battle managers, HUD, pause menu) and the level scenes it loads additively.
using TDCore;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Playables;
using static Host.Build;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// Each level is registered with its creep path points in order. The last point is the
        /// team's base, and each segment gets one tower place.
        /// </summary>
        static partial void RegisterBattle()
        {
            Add("Battle", Battle);
            Add("Level1", () => Level("Level1", new Vector3(-6, 0, 6), new Vector3(0, 0, 6), new Vector3(0, 0, 0), new Vector3(4, 0, 0)));
            Add("Level2", () => Level("Level2", new Vector3(-6, 0, 0), new Vector3(0, 0, 4), new Vector3(6, 0, 4), new Vector3(6, 0, -2)));
            Add("Level3", () => Level("Level3", new Vector3(6, 0, 8), new Vector3(-4, 0, 6), new Vector3(-4, 0, 0), new Vector3(4, 0, -2)));
        }

        /// <summary>
        /// The managers become root objects, then the HUD, pause menu and outcome panels are built
        /// under the canvas. The area builders run last, because BattleRest looks up
        /// BattleOutcome/Victory, which must already exist.
        /// </summary>
        static void Battle()
        {
            var canvas = Canvas();
            Go("NetworkController").Add<NetworkController>(n => n.playerPrefab = Data.PlayerPrefab);
            Go("BattleSceneManager").Add<BattleSceneManager>(b => b.menuScene = "Map");
            Go("BattleManager").Add<BattleManager>();
            Go("BattleResourcesManager").Add<BattleResourcesManager>();
            Go("HeroesSpawner").Add<HeroesSpawner>();
            Go("ActiveAbilitiesManager").Add<ActiveAbilitiesManager>();
            Go("BattleRewardsCalculator").Add<BattleRewardsCalculator>();
            Go("AdvertisementManager").Add<AdvertisementManager>();
            Go("InterstitialInBattle").Add<InterstitialInBattle>();

            var hud = Go("HUD", canvas, true).transform;
            BattleIndicator("Build", hud);
            BattleIndicator("Heart", hud);
            Go("StoryTime", hud, true).Add<UIStoryTimeIndicator>(s => s.text = Label("Time", s.transform));
            Button("PauseButton", hud).gameObject.Add<UIButtonLevelPause>();
            Go("WaveLaunchers", hud, true).tag = "WaveLauncherParent";

            var pause = Go("PauseMenu", canvas, true);
            pause.Add<UIPauseMenu>();
            Button("ResumeButton", pause.transform).gameObject.Add<UIButtonCloseAll>();
            // Unlike the outcome panels' MenuButton, this quit asks first, using alertQuit and its
            // message content.
            Button("QuitButton", pause.transform).gameObject.Add<UIButtonLevelQuit>(q =>
            {
                q.alertQuit = true;
                q.quitMessage = new UIMessageBox.Content { title = "QuitLevel", body = "QuitLevel_desc" };
            });

            // Both panels start hidden (OutcomePanel deactivates them); UIBattleOutcome receives
            // them as its victory and defeat fields.
            var result = Go("BattleOutcome", canvas, true).Add<UIBattleOutcome>();
            result.victory = OutcomePanel("Victory", result.transform);
            result.defeat = OutcomePanel("Defeat", result.transform);
            BattleTowers(canvas, hud);
            BattleHeroes(canvas, hud);
            BattleBoosts(canvas, hud);
            BattleMeta(canvas, hud);
            BattlePvp(canvas, hud);
            BattleRest(canvas, hud);
        }

        // Each area adds its part of the Battle scene and of the levels in its own file.
        static partial void BattleTowers(Transform canvas, Transform hud);
        static partial void BattleHeroes(Transform canvas, Transform hud);
        static partial void BattleBoosts(Transform canvas, Transform hud);
        static partial void BattleMeta(Transform canvas, Transform hud);
        static partial void BattlePvp(Transform canvas, Transform hud);
        static partial void BattleRest(Transform canvas, Transform hud);
        /// <summary>
        /// Level and PvpSide both call these two. A partial method that no file implements is
        /// removed together with its calls, so a missing area just adds nothing.
        /// </summary>
        static partial void LevelTowers(string level, Transform places);
        static partial void LevelHeroes(string level, GameObject team);

        /// <summary>
        /// For id Build, this creates BuildIndicator with a label named Build, and the indicator
        /// gets both the id and that label.
        /// </summary>
        static void BattleIndicator(string id, Transform parent)
        {
            var go = Go(id + "Indicator", parent, true);
            var label = Label(id, go.transform);
            go.Add<UIBattleResourceIndicator>(i => { i.id = id; i.valueText = label; });
        }

        static GameObject OutcomePanel(string name, Transform parent)
        {
            var panel = Go(name, parent, true);
            Label("Title", panel.transform, name);
            Button("MenuButton", panel.transform).gameObject.Add<UIButtonLevelQuit>();
            panel.SetActive(false);
            return panel;
        }

        /// <summary>A level: its path, its story, the tower places and the team's hero spawn point.</summary>
        static void Level(string name, params Vector3[] path)
        {
            var paths = Go("Paths").Add<PathsContainer>();
            Go("Path0", paths.transform).Add<TDCore.Path>().Set("points", new System.Collections.Generic.List<Vector3>(path));

            // In these single-player levels, the story always controls team 0.
            var story = Go("Story").Add<StoryController>(s => { s.pathsContainer = paths; s.controlTeam = new BattleManager.TeamId(0); });
            story.gameObject.Add<PlayableDirector>(d =>
            {
                d.playableAsset = Data.Stories[name];
                d.playOnAwake = false;
                // In Manual mode the director does not advance on its own each frame; with
                // playOnAwake off, it also does not start by itself.
                d.timeUpdateMode = DirectorUpdateMode.Manual;
            });

            // Placeholders: the towers and heroes issues fill them.
            var places = Go("TowerPlaces").transform;
            // Each segment's midpoint, shifted by (1.5, 0, 1.5), becomes a place, so n points give
            // n-1 places. For Level1's first segment, (-6,0,6) to (0,0,6) has midpoint (-3,0,6),
            // which gives a place at (-1.5,0,7.5).
            for (int i = 0; i < path.Length - 1; i++)
                Go("TowerPlace" + (i + 1), (path[i] + path[i + 1]) * 0.5f + new Vector3(1.5f, 0, 1.5f), places);
            // The base sits at the path's end, where the creeps arrive.
            var team = Go("TeamA", path[path.Length - 1]);
            team.tag = "TeamA";
            Go("HeroSpawnPoint", team.transform).tag = "HeroSpawnPoint";
            // These run after the places and the HeroSpawnPoint child exist, since LevelTowers
            // walks the children of places and LevelHeroes finds HeroSpawnPoint by name.
            LevelTowers(name, places);
            LevelHeroes(name, team);
        }
    }
}
