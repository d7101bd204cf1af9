// The game's data assets (what the project's .asset files hold), a few entries each, in their plainest form.
using TDCore;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
    public static partial class Data
    {
        static GameResource.Price P(GameResource.Id id, int amount) { return new GameResource.Price(id.ToString(), amount); }

        public static readonly LevelsInfo Levels = Asset<LevelsInfo>("LevelsInfo", l =>
        {
            l.levels = new[] { Level("Level1", 5, 100), Level("Level2", 6, 120), Level("Level3", 8, 150) };
            l.pvpLevelInfo = new LevelsInfo.PVPLevelInfo
            {
                winRewards = new[] { P(GameResource.Id.Soft, 100) },
                drawRewards = new[] { P(GameResource.Id.Soft, 50) },
                defeatRewards = new[] { P(GameResource.Id.Soft, 20) },
            };
            l.manualWaveStartReward = P(GameResource.Id.Build, 10);
        });

        static LevelsInfo.LevelInfo Level(string scene, int energy, int build)
        {
            return new LevelsInfo.LevelInfo
            {
                sceneName = scene,
                cost = P(GameResource.Id.Energy, energy),
                heartsFor2Stars = 5,
                heartsFor3Stars = 10,
                difficulties = new[]
                {
                    new LevelsInfo.LevelDifficulty { initialResources = new[] { P(GameResource.Id.Build, build), P(GameResource.Id.Heart, 10) }, rewards = new[] { P(GameResource.Id.Soft, 50) }, healthRatio = 1 },
                    new LevelsInfo.LevelDifficulty { initialResources = new[] { P(GameResource.Id.Build, build), P(GameResource.Id.Heart, 10) }, rewards = new[] { P(GameResource.Id.Soft, 100) }, healthRatio = 1.5f },
                },
            };
        }

        public static readonly TowersInfo Towers = Asset<TowersInfo>("TowersInfo", t => t.towers = TowerInfos());

        // ---- audio ----
        static AudioClip Clip(string name, float seconds) { return AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false); }
        public static readonly AudioClip ButtonClip = Clip("ButtonDown", 0.5f);
        public static readonly AudioClip MusicClip = Clip("Music", 30f);

        public static readonly AudioInfo Audio = Asset<AudioInfo>("AudioInfo", a => a.infos = new System.Collections.Generic.List<AudioInfo.Info>
        {
            new AudioInfo.Info { clip = ButtonClip, maxInstances = 2, battleOnly = false },
        });

        public static readonly AudioMixer Mixer = new AudioMixer { name = "Mixer" };
        public static readonly AudioMixerSnapshot[] Snapshots = System.Array.ConvertAll(new[] { "All", "Sound", "Music", "None" }, n => new AudioMixerSnapshot { name = n });
        public static readonly AudioSource AudioSourcePrefab = Prefab("AudioSource", go => go.Add<AudioSource>(s => s.playOnAwake = false)).GetComponent<AudioSource>();

        public static readonly UIMessageBox MessageBox = Prefab("UIMessageBox", go => go.Add<UIMessageBox>(b =>
        {
            b.title = Label("Title", go.transform);
            b.body = Label("Body", go.transform);
            b.buttonsPivot = Go("Buttons", go.transform, true).transform;
            b.buttonPrefab = Prefab("Button", button => Label("Label", button.transform), true).Add<Image>().gameObject.Add<Button>();
        }), true).GetComponent<UIMessageBox>();

        public static readonly Localization Phrases = Asset<Localization>("Localization", l => l.phrasesFilePath = "Phrases");
    }
}
