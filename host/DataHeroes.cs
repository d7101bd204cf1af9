// The heroes and their abilities (HeroesInfo and AbilitiesInfo assets): two heroes, each a plain prefab for now, with its sprites and ability prefabs.
using System.Linq;
using TDCore;
using UnityEngine;
using static Host.Build;

namespace Host
{
    public static partial class Data
    {
        static Sprite Pic(string name)
        {
            var s = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
            s.name = name;
            return s;
        }

        static T Ability<T>() where T : AbilityBase { return Prefab(typeof(T).Name, go => go.Add<T>()).GetComponent<T>(); }

        public static readonly AbilitiesInfo Abilities = Asset<AbilitiesInfo>("AbilitiesInfo", a => a.abilities = new AbilityBase[]
        {
            Ability<AbilityDamageRate>(), Ability<AbilityHealth>(), Ability<AbilityShield>(), Ability<AbilityInspiration>(),
            Ability<AbilityMoveSpeed>(), Ability<AbilityInvisibility>(), Ability<AbilityRocketVolley>(), Ability<AbilityRepairBrigade>(),
        }.Select(p => new AbilitiesInfo.AbilityInfo { prefab = p, icon = Pic(p.name), maxLevel = 3 }).ToArray());

        static HeroesInfo.HeroInfo Hero(string name, params string[] abilities)
        {
            return new HeroesInfo.HeroInfo
            {
                prefab = Prefab(name, go => { }), thumbnail = Pic(name + "Thumb"), image = Pic(name),
                abilities = abilities.Select(n => Abilities.abilities.First(i => i.Name == n).prefab).ToArray(),
            };
        }

        public static readonly HeroesInfo Heroes = Asset<HeroesInfo>("HeroesInfo", h => h.heroes = new[]
        {
            Hero("Knight", "AbilityDamageRate", "AbilityHealth", "AbilityShield", "AbilityInspiration"),
            Hero("Ranger", "AbilityMoveSpeed", "AbilityInvisibility", "AbilityRocketVolley", "AbilityRepairBrigade"),
        });
    }
}
