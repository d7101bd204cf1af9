// The heroes' part of the battle: the camera's pan, the HUD's hero and ability buttons; in the levels, the hero's spawn point.
using UnityEngine;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
    public static partial class Scenes
    {
        static partial void BattleHeroes(Transform canvas, Transform hud)
        {
            System.Array.Find(canvas.gameObject.scene.GetRootGameObjects(), g => g.name == "Main Camera").Add<CameraPan>();

            var heroes = Go("ActiveHeroes", hud, true);
            heroes.Add<UIActiveHeroes>(h => { h.buttonPrefab = HeroButtonPrefab; h.buttonsPivot = heroes.transform; });
            var abilities = Go("ActiveAbilities", hud, true);
            abilities.Add<UIActiveAbilities>(a => { a.abilityButtonPrefab = AbilityButtonPrefab; a.buttonsPivot = abilities.transform; });
        }

        static partial void LevelHeroes(string level, GameObject team)
        {
            // Off the creeps' path, out of their sight: the hero fights where its player sends it.
            team.transform.Find("HeroSpawnPoint").localPosition = new Vector3(0, 0, -6);
        }

        /// <summary>A hero's HUD button: its thumbnail, its health, and while it is dead the cooldown of its return.</summary>
        static readonly UIActiveHeroButton HeroButtonPrefab = Prefab("HeroButton", go =>
        {
            var fill = Go("Fill", go.transform, true).Add<Image>();
            var gradient = new Gradient();
            gradient.SetKeys(new[] { new GradientColorKey(Color.red, 0), new GradientColorKey(Color.green, 1) }, new[] { new GradientAlphaKey(1, 0) });
            go.Add<UIActiveHeroButton>(b =>
            {
                b.button = go.Add<Image>().gameObject.Add<Button>();
                b.icon = Go("Icon", go.transform, true).Add<Image>();
                b.cooldownProgress = Go("Cooldown", go.transform, true).Add<Image>();
                b.healthSlider = Go("Health", go.transform, true).Add<Slider>();
                b.healthSliderValueImage = fill;
                b.colorMap = gradient;
            });
        }, true).GetComponent<UIActiveHeroButton>();

        /// <summary>An active ability's HUD button: its icon and its cooldown.</summary>
        static readonly UIActiveAbilityButton AbilityButtonPrefab = Prefab("AbilityButton", go => go.Add<UIActiveAbilityButton>(b =>
        {
            b.button = go.Add<Image>().gameObject.Add<Button>();
            b.icon = Go("Icon", go.transform, true).Add<Image>();
            b.cooldownProgress = Go("Cooldown", go.transform, true).Add<Image>();
        }), true).GetComponent<UIActiveAbilityButton>();
    }
}
