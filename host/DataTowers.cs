// The towers (TowersInfo entries): names, levels with their battle building cost and their coin upgrade cost on the map,
// and their prefabs - one tower for each way of fighting the code has: plain damage (Cannon), lightning (Lightning),
// flame (Flame), slowing (Frost) and rockets (Rockets), each with its level looks and effects. And the armoured creep.
using System;
using System.Collections.Generic;
using System.Linq;
using TDCore;
using TDCore.Story;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Timeline;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
    public static partial class Data
    {
        static TowersInfo.TowerInfo Tower(GameObject prefab, int availableFromLevel, params int[] buildingCosts)
        {
            var name = prefab.name;
            var upgrades = new TowersInfo.TowerLevel[buildingCosts.Length];
            for (int i = 0; i < upgrades.Length; i++)
                upgrades[i] = new TowersInfo.TowerLevel
                {
                    thumbnail = Pic(name + (i + 1)),
                    buildingCost = P(GameResource.Id.Build, buildingCosts[i]),
                    upgradeCost = P(GameResource.Id.Soft, i == 0 ? 300 : 100 * i),
                };
            return new TowersInfo.TowerInfo
            {
                prefab = prefab, pictogram = Pic(name), icon = Pic(name), sellRate = 0.5f,
                upgrades = upgrades, availableFromLevel = availableFromLevel,
            };
        }

        static TowersInfo.TowerInfo[] TowerInfos()
        {
            return new[]
            {
                Tower(Cannon(), 1, 40, 50, 70), Tower(Lightning(), 1, 50, 60, 80), Tower(Flame(), 2, 45, 55, 75),
                Tower(Frost(), 2, 35, 45), Tower(Rockets(), 3, 60, 75, 95),
            };
        }

        // Registered here too: the towers are made before DataBattle's fields (the order of a partial class's parts is not fixed).
        static int Units { get { return LayerMask.Register("Units"); } }

        /// <summary>Sight's grades, one per level (radius, all around).</summary>
        static Array Grades(int maxVisible, params float[] radii)
        {
            var first = SightGrades(radii[0], 360f, maxVisible);
            var grades = Array.CreateInstance(first.GetType().GetElementType(), radii.Length);
            for (int i = 0; i < radii.Length; i++) grades.SetValue(SightGrades(radii[i], 360f, maxVisible).GetValue(0), i);
            return grades;
        }

        static Attack.AttackUpgrade[] Periods(params float[] periods)
        {
            return Array.ConvertAll(periods, p => new Attack.AttackUpgrade { attackPeriod = p });
        }

        /// <summary>What every tower has: network identity, level, sight of the units around and the attack that runs its weapon.</summary>
        static GameObject TowerPrefab(string name, int maxVisible, float[] radii, float[] periods, Action<GameObject> weapon)
        {
            return Prefab(name, go =>
            {
                go.Add<NetworkIdentity>();
                go.Add<TagNetworkSync>();
                go.Add<UpgradableTower>();
                go.Add<Sight>(s => s.layers = 1 << Units).Set("grades", Grades(maxVisible, radii));
                weapon(go);
                go.Add<Attack>().Set("grades", Periods(periods));
                go.Add<TowerView>().Set("_levelPrefabs", Looks(name, radii.Length));
            });
        }

        /// <summary>A level's look: the model turning on aimY, its shooting pivot and the level badge (the level's thumbnail).</summary>
        static GameObject[] Looks(string tower, int levels)
        {
            var looks = new GameObject[levels];
            for (int i = 0; i < levels; i++)
                looks[i] = Prefab(tower + "Look" + (i + 1), go =>
                {
                    var aim = Go("aimY", go.transform);
                    go.Add<MeshRenderer>();
                    var pivot = Go("Shooting Pivot", aim.transform);
                    pivot.transform.localPosition = new Vector3(0, 1, 0.5f);
                    var animator = go.Add<Animator>();
                    animator.AddParameter("Attack", AnimatorControllerParameterType.Bool);
                    animator.AddParameter("Attack Speed", AnimatorControllerParameterType.Float);
                    go.Add<TowerAnimator>().Set("_animator", animator).Set("_aimY", aim.transform).Set("_shootingPivots", new[] { pivot.transform });
                    var badge = Go("Badge", go.transform, true);
                    badge.Add<Canvas>();
                    badge.Add<Image>(b => b.sprite = Pic(tower + (i + 1)));
                });
            return looks;
        }

        /// <summary>A particle effect per level (shots, hits, attack glows); removed after `seconds` when given.</summary>
        static GameObject[] Effects(string name, int levels, float seconds = 0)
        {
            var effects = new GameObject[levels];
            for (int i = 0; i < levels; i++)
                effects[i] = Prefab(name + (i + 1), go =>
                {
                    go.Add<ParticleSystem>();
                    if (seconds > 0) go.Add<DelayedRemove>(d => d.seconds = seconds);
                });
            return effects;
        }

        static void Aims(GameObject tower) { tower.Add<TowerAim>().Set("aimAxis", new Vector3(1, 0, 1)); }

        /// <summary>Plain damage: a shell at one creep.</summary>
        static GameObject Cannon()
        {
            return TowerPrefab("Cannon", 1, new[] { 4f, 4.5f, 5f }, new[] { 0.5f, 0.45f, 0.4f }, go =>
            {
                go.Add<DamageBasic>(d => { d.damage = 10; d.upgrades = new[] { 10f, 14f, 18f }; }).Set("type", Health.ChangeCause.DamagePhysical);
                Aims(go);
                go.Add<TowerShotView>().Set("_levelPrefabs", Flashes(Effects("CannonShot", 3)));
                go.Add<TowerHitView>().Set("_levelPrefabs", Effects("CannonHit", 3, 0.5f));
            });
        }

        /// <summary>Lightning: strikes a creep and jumps on to the nearest of its side.</summary>
        static GameObject Lightning()
        {
            var bolt = Prefab("Lightning", go => { go.Add<LineRenderer>(); go.Add<DamageElectricLightning>(); });
            return TowerPrefab("Lightning", 1, new[] { 4f, 4.5f, 5f }, new[] { 1f, 0.8f, 0.6f }, go =>
            {
                // A strike deals 24 in all (24 a second on each of its 4 creeps for 0.25 s), at every level.
                go.Add<DamageElectric>(d =>
                {
                    d.lightningPrefab = bolt.GetComponent<DamageElectricLightning>(); d.lightningJumpsCount = 3;
                    d.damage = 24; d.upgrades = new[] { 24f, 24f, 24f };
                });
                go.Add<TowerAttackView>().Set("_levelPrefabs", Flashes(Effects("LightningGlow", 3)));
            });
        }

        /// <summary>Flame: sets a creep on fire, which burns for a while; its jet reaches as far as the creep.</summary>
        static GameObject Flame()
        {
            var fire = Prefab("Flame", go => { go.Add<ParticleSystem>(); go.Add<DamageFireFlame>(f => f.damage = 10); });
            var jets = new GameObject[3];
            for (int i = 0; i < jets.Length; i++)
                jets[i] = Prefab("FlameJet" + (i + 1), go =>
                {
                    var jet = Go("Jet", go.transform);
                    var particles = jet.Add<ParticleSystemRenderer>();
                    go.Add<BeamRangeScale>().Set("_renderers", new[] { particles }).Set("_hits", new Transform[0])
                        .Set("victims", new[] { jet.transform }).Set("scaleFactor", new Vector3(1, 1, 0.5f));
                });
            return TowerPrefab("Flame", 1, new[] { 4f, 4.5f, 5f }, new[] { 0.5f, 0.45f, 0.4f }, go =>
            {
                // The flame burns 10 a second, kept alight by each attack: per attack, 10 times the level's attack period.
                go.Add<DamageFire>(d =>
                {
                    d.flamePrefab = fire.GetComponent<DamageFireFlame>(); d.flameDuration = 1.5f;
                    d.damage = 5; d.upgrades = new[] { 5f, 4.5f, 4f };
                });
                Aims(go);
                go.Add<TowerAttackView>().Set("_levelPrefabs", jets);
                go.Add<Beam>();
            });
        }

        /// <summary>Slowing: creeps around walk slower for a while, with a frost effect on them.</summary>
        static GameObject Frost()
        {
            var vfx = Prefab("FrostVfx", go => { go.Add<ParticleSystem>(); go.Add<FadingParticles>(f => f.fadingTime = 0.5f); });
            return TowerPrefab("Frost", 3, new[] { 4f, 4.5f }, new[] { 0.5f, 0.5f }, go =>
            {
                go.Add<ChangeMoveSpeed>().Set("upgrades", new[]
                {
                    new ChangeMoveSpeed.Params { ratio = 0.3f, duration = 2f },
                    new ChangeMoveSpeed.Params { ratio = 0.25f, duration = 2.5f },
                }).Set("_prefabVfx", vfx);
                go.Add<TowerHitView>().Set("_levelPrefabs", Effects("FrostHit", 2, 0.5f));
            });
        }

        /// <summary>Rockets: each flies at its creep and blows up there, hurting the creeps around.</summary>
        static GameObject Rockets()
        {
            var rocket = Prefab("Rocket", go =>
            {
                go.Add<NetworkIdentity>();
                go.Add<TagNetworkSync>();
                go.Add<Sight>().Set("grades", SightGrades(1.5f, 360f, 3));
                go.Add<DamageBasic>();
                go.Add<Health>().Set("grades", new[] { new Health.Params { total = 1 } });
                go.Add<Death>().deathPrefab = Effects("RocketBlast", 1, 0.5f)[0];
                go.Add<AIDieOnAttack>();
                go.Add<RocketFly>(f => { f.speed = 12; f.aimingDuration = 0.3f; f.missEffectPrefab = Effects("RocketMiss", 1, 0.5f)[0]; });
                go.Add<RocketNetworkWrapper>();
            });
            return TowerPrefab("Rockets", 1, new[] { 5f, 5.5f, 6f }, new[] { 1f, 0.9f, 0.8f }, go =>
            {
                go.Add<Spawn>(s => { s.spawnPrefab = rocket; s.damage = 10; s.upgrades = new[] { 10f, 14f, 18f }; });
                Aims(go);
                go.Add<TowerShotView>().Set("_levelPrefabs", Flashes(Effects("RocketsShot", 3)));
            });
        }

        /// <summary>A UI sprite (menu icons).</summary>
        public static Sprite Icon(string name) { return Pic(name); }

        /// <summary>The story with the given wave's creeps (counted from 0) in armour.</summary>
        static TimelineAsset Armoured(TimelineAsset story, int wave)
        {
            var spawns = story.GetOutputTracks().SelectMany(t => t.GetClips()).Select(c => c.asset).OfType<AssetSpawn>().ToList();
            spawns[wave].unitPrefab = ArmouredCreep;
            return story;
        }

        static GameObject s_ArmouredCreep;
        /// <summary>The creep in armour: physical damage (shells, rockets) hurts it half as much.</summary>
        public static GameObject ArmouredCreep
        {
            get
            {
                if (s_ArmouredCreep != null) return s_ArmouredCreep;
                var prev = Engine.s_BuildingAsset;
                Engine.s_BuildingAsset = true;
                try
                {
                    s_ArmouredCreep = UnityEngine.Object.Instantiate(Creep);
                    s_ArmouredCreep.name = "ArmouredCreep";
                    var grade = new Health.Params { total = 10 }.Set("armors", new List<Health.Armor>
                    {
                        new Health.Armor { type = Health.ChangeCause.DamagePhysical, saveRatio = 0.5f },
                    });
                    s_ArmouredCreep.GetComponent<Health>().Set("grades", new[] { grade });
                }
                finally { Engine.s_BuildingAsset = prev; }
                return s_ArmouredCreep;
            }
        }
    }
}
