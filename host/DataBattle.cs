// The battle's prefabs and the levels' timelines (what the project's prefab and .playable files hold).
using System;
using System.Collections.Generic;
using TDCore;
using TDCore.Story;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Networking;
using UnityEngine.Timeline;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
    public static partial class Data
    {
        /// <summary>The layer of the units' colliders (what Sight looks for).</summary>
        public static readonly int UnitsLayer = LayerMask.Register("Units");

        /// <summary>The object NetworkController spawns for each connection.</summary>
        public static readonly GameObject PlayerPrefab = Prefab("Player", go =>
        {
            go.Add<NetworkIdentity>(i => i.localPlayerAuthority = true);
            go.Add<TDCore.PlayerController>();
        });

        /// <summary>Sight's grades (a private serialized class of Sight).</summary>
        public static Array SightGrades(float radius, float angle = 360f, int maxVisible = 1)
        {
            var type = typeof(Sight).GetNestedType("Params", System.Reflection.BindingFlags.NonPublic);
            var grade = Activator.CreateInstance(type);
            type.GetField("radius").SetValue(grade, radius);
            type.GetField("angle").SetValue(grade, angle);
            type.GetField("maxVisible").SetValue(grade, maxVisible);
            var grades = Array.CreateInstance(type, 1);
            grades.SetValue(grade, 0);
            return grades;
        }

        /// <summary>The enemy: walks its path, hits the opponents it meets, takes a Heart at its end, pays Build when killed.</summary>
        public static readonly GameObject Creep = Prefab("Creep", go =>
        {
            go.Add<NetworkIdentity>();
            go.Add<TagNetworkSync>();
            go.Add<NavMeshAgent>(a => { a.speed = 5f; a.angularSpeed = 720f; a.stoppingDistance = 0.1f; a.radius = 0.3f; });
            go.Add<Move>();
            go.Add<Health>().Set("grades", new[] { new Health.Params { total = 10 } });
            go.Add<Death>(d => d.deathPrefab = CreepDeath);
            go.Add<RewardOnDeath>(r => r.reward = P(GameResource.Id.Build, 5));
            go.Add<PathFinishAction>(p => { p.heartsToChange = -1; p.despawn = true; });
            go.Add<Sight>(s => s.layers = 1 << UnitsLayer).Set("grades", SightGrades(2f, 180f));
            go.Add<Aggro>();
            go.Add<DamageBasic>(d => d.damage = 2f);
            go.Add<Attack>().Set("grades", new[] { new Attack.AttackUpgrade { attackPeriod = 1f } });
            var body = Go("Body", go.transform);
            body.layer = UnitsLayer;
            body.Add<CapsuleCollider>(c => { c.radius = 0.3f; c.height = 1f; c.center = new Vector3(0, 0.5f, 0); });
            Dust(go);
        });

        /// <summary>The wave launcher's button: pressed, the next wave starts early; its Progress fills over the countdown.</summary>
        public static readonly GameObject WaveButtonPrefab = Prefab("WaveButton", go =>
        {
            go.Add<Image>();
            go.Add<Button>();
            Go("Progress", go.transform, true).Add<Image>(i => i.fillAmount = 0);
        }, true);

        public static readonly WaveLauncher WaveLauncherPrefab = Prefab("WaveLauncher", go =>
        {
            var rect = (RectTransform)go.transform;
            rect.sizeDelta = new Vector2(1920, 1080);
            go.Add<WaveLauncher>(w => { w.resolutionHandler = rect; w.buttonPrefab = WaveButtonPrefab; });
        }, true).GetComponent<WaveLauncher>();

        /// <summary>
        /// A level's story: per wave a countdown clip (AssetWave; the wave starts at its end or when called early)
        /// on the waves track, then a spawn clip (AssetSpawn) of that many creeps on the track of path 0.
        /// </summary>
        public static TimelineAsset Story(string name, float countdown, float spawnTime, params int[] waves)
        {
            return Asset<TimelineAsset>(name, timeline =>
            {
                var waveTrack = timeline.CreateTrack<TrackWave>("Waves");
                var pathTrack = timeline.CreateTrack<TrackPath>("0");
                double t = 0;
                foreach (var count in waves)
                {
                    var wave = waveTrack.CreateClip<AssetWave>();
                    wave.start = t;
                    wave.duration = countdown;
                    ((AssetWave)wave.asset).launcherPrefab = WaveLauncherPrefab;
                    var spawn = pathTrack.CreateClip<AssetSpawn>();
                    spawn.start = t + countdown;
                    spawn.duration = spawnTime;
                    ((AssetSpawn)spawn.asset).unitPrefab = Creep;
                    ((AssetSpawn)spawn.asset).count = count;
                    t += countdown + spawnTime;
                }
            });
        }

        public static readonly Dictionary<string, TimelineAsset> Stories = new Dictionary<string, TimelineAsset>
        {
            { "Level1", Story("Level1Story", 4, 2, 4, 6) },
            { "Level2", Armoured(Story("Level2Story", 4, 2, 4, 6, 8), 1) },   // its second wave in armour (DataTowers.cs)
            { "Level3", Story("Level3Story", 4, 3, 5, 7, 9) },
        };
    }
}
