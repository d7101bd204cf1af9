// The heroes and their abilities (HeroesInfo and AbilitiesInfo assets): two hero prefabs with their battle components,
// and the ability prefabs with their values, which SpawnHero puts under the hero at the levels the hero's progress holds.
using System;
using System.Linq;
using TDCore;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Networking;
using static Host.Build;

namespace Host
{
    public static partial class Data
    {
        /// <summary>The layer an invisible hero's body moves to: no Sight looks at it.</summary>
        public static readonly int InvisibleLayer = LayerMask.Register("Invisible");

        static Sprite Pic(string name)
        {
            var s = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
            s.name = name;
            return s;
        }

        static Sight See(GameObject go, float radius, int maxVisible, bool teammates = false)
        {
            return go.Add<Sight>(s => { s.layers = UnitsMask; s.seeTeammates = teammates; s.seeOpponents = !teammates; })
                .Set("grades", SightGrades(radius, 360f, maxVisible));
        }

        /// <summary>An ability's prefab: its own parts (sight, damage...), then the ability with its values.</summary>
        static T Ability<T>(Action<GameObject> parts = null, Action<T> values = null) where T : AbilityBase
        {
            return Prefab(typeof(T).Name, go =>
            {
                go.Add<NetworkIdentity>();
                go.Add<TagNetworkSync>();
                parts?.Invoke(go);
                go.Add(values);
            }).GetComponent<T>();
        }

        /// <summary>The shield's glow: it fades and goes when the shield ends.</summary>
        static readonly GameObject ShieldEffect = Prefab("ShieldEffect", go => { go.Add<ParticleSystem>(); go.Add<FadingParticles>(); });

        /// <summary>The rocket volley's rocket: flies to its target and hits what is around it there.</summary>
        public static readonly GameObject HeroRocket = Prefab("HeroRocket", go =>
        {
            go.Add<NetworkIdentity>();
            go.Add<TagNetworkSync>();
            go.Add<Health>().Set("grades", new[] { new Health.Params { total = 1 } });
            go.Add<Death>();
            See(go, 1f, 3);
            go.Add<DamageBasic>(d => d.damage = 5);
            go.Add<AIDieOnAttack>();
            go.Add<RocketFly>(f => { f.speed = 15; f.aimingDuration = 0.2f; f.fixY = true; f.noTargetAction = RocketFly.SelectTargetAction.Die; });
            go.Add<RocketNetworkWrapper>();
        });

        public static readonly AbilitiesInfo Abilities = Asset<AbilitiesInfo>("AbilitiesInfo", a => a.abilities = new AbilityBase[]
        {
            Ability<AbilityDamageRate>(), Ability<AbilityHealth>(),
            Ability<AbilityShield>(null, a => { a.cooldown = 8; a.duration = 3; a.upgrades = new[] { 3f, 4f, 5f, 6f }; a.effectPrefab = ShieldEffect; }),
            Ability<AbilityInspiration>(go =>
            {
                See(go, 3f, 10, true).sightChangedEvent = true;
                go.Add<InspirationSightAndDamage>(i => i.upgrades = new[] { 1.5f, 1.75f, 2f, 2.5f });
            }),
            Ability<AbilityMoveSpeed>(),
            Ability<AbilityInvisibility>(null, a => { a.invisibleLayer = InvisibleLayer; a.cooldown = 10; a.duration = 3; a.upgrades = new[] { 3f, 4f, 5f, 6f }; }),
            Ability<AbilityRocketVolley>(go =>
            {
                See(go, 10f, 3);
                go.Add<Spawn>(s => { s.spawnPrefab = HeroRocket; s.damage = 10; s.upgrades = new[] { 10f, 12f, 14f, 16f }; });
            }, a => { a.cooldown = 8; a.upgrades = new[] { 1, 2, 2, 3 }; }),
            Ability<AbilityRepairBrigade>(go =>
            {
                See(go, 3f, 10, true);
                go.Add<DamageBasic>(d => { d.damage = -1; d.upgrades = new[] { -1f, -1.5f, -2f, -3f }; }).Set("type", Health.ChangeCause.Heal);
                go.Add<Attack>().Set("grades", new[] { new Attack.AttackUpgrade { attackPeriod = 1f } });
            }),
            Ability<AbilityDamageSpawn>(go =>
            {
                See(go, 10f, 3);
                go.Add<DamageBasic>(d => { d.damage = 5; d.upgrades = new[] { 5f, 10f, 12f, 15f }; });
            }, a => { a.cooldown = 8; a.upgrades = new[] { 1, 1, 2, 2 }; }),
        }.Select(p => new AbilitiesInfo.AbilityInfo { prefab = p, icon = Pic(p.name), maxLevel = 3 }).ToArray());

        /// <summary>
        /// A hero: it walks where its player sends it (a tap on it, then on the ground; or a drag from it), looks at and hits
        /// the creeps it sees, and comes back a while after it dies. Its selection markers are under "Selection" (MoveToPoint.ui,
        /// shown for the local player's own hero only); the tap marker lies over the ground, so the tap after the one that
        /// selected the hero lands on it and sends the hero to that point.
        /// </summary>
        static GameObject HeroPrefab(string name, float damage) => Prefab(name, go =>
        {
            go.Add<NetworkIdentity>();
            go.Add<TagNetworkSync>();
            go.Add<NavMeshAgent>(a => { a.speed = 3f; a.angularSpeed = 720f; a.stoppingDistance = 0.1f; a.radius = 0.3f; });
            go.Add<Health>().Set("grades", new[] { 12, 18, 24, 30 }.Select(t => new Health.Params { total = t }).ToArray());
            go.Add<TemporaryDeath>(t => t.restoreDelay = 3f);
            go.Add<Move>(m => m.upgrades = new[] { 3f, 3.5f, 4f, 5f });
            See(go, 2.5f, 1);
            go.Add<Aggro>();
            go.Add<AggroLimit>();
            go.Add<DamageBasic>(d => { d.damage = damage; d.upgrades = new[] { damage, damage + 1, damage + 2, damage + 3 }; });
            go.Add<Attack>().Set("grades", new[] { new Attack.AttackUpgrade { attackPeriod = 0.5f } });

            var body = Go("Body", go.transform);
            body.layer = LayerMask.Register("Units");
            var collider = body.Add<CapsuleCollider>(c => { c.radius = 0.4f; c.height = 1.5f; c.center = new Vector3(0, 0.75f, 0); });

            var ui = Go("Selection", go.transform);
            var tap = Go("TapMarker", ui.transform);
            tap.Add<BoxCollider>(b => { b.size = new Vector3(200, 0.02f, 200); b.center = new Vector3(0, 0.01f, 0); });
            var target = Go("TargetMarker", ui.transform);
            var pivot = Go("TargetLinePivot", ui.transform);
            var line = Go("TargetLine", pivot.transform);
            var selectable = ui.Add<UISelectable>(s => { s.body = collider; s.tapMarkers = new[] { tap }; s.dragMarkers = new[] { target, pivot }; });
            ui.Add<UIPointerNavigation>(n => { n.selectable = selectable; n.targetMarker = target; n.targetLinePivot = pivot; n.targetLine = line; });

            go.Add<MoveToPoint>(m => m.ui = ui);
            go.Add<MoveToDraggedPoint>(m => m.ui = ui);
        });

        static HeroesInfo.HeroInfo Hero(string name, float damage, params string[] abilities)
        {
            return new HeroesInfo.HeroInfo
            {
                prefab = HeroPrefab(name, damage), thumbnail = Pic(name + "Thumb"), image = Pic(name),
                abilities = abilities.Select(n => Abilities.abilities.First(i => i.Name == n).prefab).ToArray(),
            };
        }

        public static readonly HeroesInfo Heroes = Asset<HeroesInfo>("HeroesInfo", h => h.heroes = new[]
        {
            Hero("Knight", 4f, "AbilityDamageRate", "AbilityHealth", "AbilityShield", "AbilityInspiration", "AbilityDamageSpawn"),
            Hero("Ranger", 3f, "AbilityMoveSpeed", "AbilityInvisibility", "AbilityRocketVolley", "AbilityRepairBrigade"),
        });
    }
}
