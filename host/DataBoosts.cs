// The boosts' prefabs (what the project's boost prefab files hold): each boost is armed by its HUD button and fired
// where the player taps; what it leaves in the battle is a networked unit of the player's team.
using System;
using System.Collections.Generic;
using TDCore;
using UnityEngine;
using UnityEngine.Networking;
using static Host.Build;

namespace Host
{
    public static partial class Data
    {
        static int UnitsMask { get { return 1 << LayerMask.Register("Units"); } }

        /// <summary>What SpawnBoost puts in the battle: spawned over the network and given the player's team tag.</summary>
        static GameObject BoostUnit(string name, Action<GameObject> build)
        {
            return Prefab(name, go =>
            {
                go.Add<NetworkIdentity>();
                go.Add<TagNetworkSync>();
                build(go);
            });
        }

        /// <summary>A unit that sees the opponents around it and hits them.</summary>
        static void Fighter(GameObject go, float health, float radius, int maxVisible, float period, float damage)
        {
            go.Add<Health>().Set("grades", new[] { new Health.Params { total = health } });
            go.Add<Death>();
            go.Add<Sight>(s => s.layers = UnitsMask).Set("grades", SightGrades(radius, 360f, maxVisible));
            go.Add<DamageBasic>(d => d.damage = damage);
            go.Add<Attack>().Set("grades", new[] { new Attack.AttackUpgrade { attackPeriod = period } });
        }

        static GameObject Boost<T>(GameBoosts id, GameObject spawn, Action<T> init = null) where T : BoostBase
        {
            return Prefab("Boost" + id, go => go.Add<T>(b =>
            {
                b.Set("_boostID", id);
                b.Set("_boostSpawnPrefab", spawn);
                init?.Invoke(b);
            }));
        }

        public static readonly GameObject AirStrikeHit = Prefab("AirStrikeHit", go => go.Add<DelayedRemove>(d => d.seconds = 1f));

        public static readonly BoostEffectAirStrikeFX AirStrikeFX = Prefab("AirStrikeFX", go => go.Add<BoostEffectAirStrikeFX>(f => f.hitPrefab = AirStrikeHit))
            .GetComponent<BoostEffectAirStrikeFX>();

        /// <summary>Three bombs fall over a second; from half-way the creeps within radiusTo take 15 in three hits.</summary>
        public static readonly GameObject AirStrikeEffect = BoostUnit("AirStrikeEffect", go =>
        {
            go.Add<BoostEffectAirStrike>(a =>
            {
                a.layers = UnitsMask;
                a.damage = new RangeFloat(15f, 15f);
                a.radiusTo = 2f;
                a.Set("_fxPrefab", AirStrikeFX);
            });
            go.Add<DelayedRemove>(d => d.seconds = 3f);
        });

        /// <summary>A mine: hits the nearest creep that comes within a metre, and is gone.</summary>
        public static readonly GameObject Mine = BoostUnit("Mine", go =>
        {
            Fighter(go, 1f, 1f, 1, 0.1f, 5f);
            go.Add<AIDieOnAttack>();
        });

        /// <summary>The turret: a small tower of the team with a body the creeps can see.</summary>
        public static readonly GameObject Turret = BoostUnit("Turret", go =>
        {
            Fighter(go, 50f, 3f, 1, 0.5f, 5f);
            go.Add<HealthRegeneration>(h => h.rate = 2f);
            var body = Go("Body", go.transform);
            body.layer = LayerMask.Register("Units");
            var collider = body.Add<CapsuleCollider>(c => { c.radius = 0.4f; c.height = 1f; c.center = new Vector3(0, 0.5f, 0); });
            go.Add<AutoSpawnUISelectabe>(a => { a.selectableUI = Selection; a.body = collider; });
        });

        public static readonly GameObject SabotageFX = Prefab("SabotageFX", go => { });

        public static readonly List<GameObject> Boosts = new List<GameObject>
        {
            Boost<BoostTurret>(GameBoosts.Turret, Turret),
            Boost<BoostAirStrike>(GameBoosts.AirStrike, AirStrikeEffect),
            Boost<BoostMine>(GameBoosts.Mine, Mine, m => { m.itemsCount = 3; m.radius = 0.5f; }),
            Boost<BoostSabotage>(GameBoosts.Sabotage, SabotageFX, s => s.duration = 3f),
        };
    }
}
