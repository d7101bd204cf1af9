// [Rest]'s part of the Battle scene (job 25): the camera that gives way to a scene's own main camera (the debug scene's),
// the HUD kept clear of the screen's edges, the clouds over the battle and the victory's link to the
// game's store page (a button that ignores presses for a while after one).
using UnityEngine;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
    public static partial class Scenes
    {
        static partial void BattleRest(Transform canvas, Transform hud)
        {
            foreach (var root in Engine.s_LoadingScene.roots)
                if (root.GetComponent<Camera>() != null) root.gameObject.Add<RemoveIfMeNotMainCamera>();

            hud.gameObject.Add<ChangeRectTransformOffsetOnStart>(c => { c.offsetMin = new Vector2(40, 20); c.offsetMax = new Vector2(-40, -20); });

            var clouds = Go("Clouds", new Vector3(0, 12, 0));
            var cloudParticles = Go("CloudParticles", clouds.transform);
            cloudParticles.SetActive(false);
            clouds.Add<CloudRandomizer>(c => c.ourParticle = cloudParticles.Add<ParticleSystem>());
            clouds.Add<CameraSpin>(s => { s.rotateRangeY = new RangeFloat(-20f, 20f); s.timePeriod = 10f; });

            var rate = Go("RateButton", canvas.Find("BattleOutcome/Victory"), true).Add<Image>().gameObject.Add<DebouncedButton>();
            rate.onClick.AddPersistentListener(rate.gameObject.Add<UIOpenLink>(), "OpenLink", "https://play.google.com/store/apps/details?id=com.tdgame.td");
        }
    }
}
