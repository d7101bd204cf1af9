// [Rest]: the effects on the battle's objects (job 25) and the debug scene's helpers (job 27); job 26 is in JalterenTests.cs.
using System;
using System.Linq;
using TDCore;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class RestTests
    {
        /// <summary>The debug scene in the test's own process, its test level loaded (the save folder is fresh if nothing chose one before).</summary>
        internal static void StartDebugSceneHere()
        {
            Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", System.IO.Path.Combine(System.IO.Path.GetTempPath(), "td-test-" + Guid.NewGuid().ToString("N")));
            Host.Scenes.Register();
            SceneManager.LoadScene("Debug");
            Host.Program.Run(1);
        }

        /// <summary>The effects show nothing the host prints, so this one runs the debug scene's battle in the test's own process.</summary>
        [Fact]
        public void Job25_FrostFadesDustDetachesOnDeathAndTheDeathBurstsCoinRisesThenAllAreRemovedInTime()
        {
            StartDebugSceneHere();
            Assert.Equal("Main Camera", Assert.Single(UnityEngine.Object.FindObjectsOfType<Camera>()).name);   // the battle's own camera gave way

            GameObject.Find("TowerPlace1").GetComponent<TowerPlace>().Build(Host.Data.Towers.towers.First(t => t.Name == "Frost"), 0);
            Host.Pointer.PressUI(GameObject.Find("WaveButton(Clone)").GetComponent<Button>());
            FadingParticles frost = null;
            for (int i = 0; i < 100 && frost == null; i++) { Host.Program.Step(); frost = UnityEngine.Object.FindObjectOfType<FadingParticles>(); }
            Host.Program.Run(0.3f);
            var creep = frost.linkedGameObject;
            var dust = creep.transform.Find("Dust");
            Assert.True(dust.GetComponent<ParticleSystem>().isPlaying);   // the creep walks

            creep.GetComponent<Death>().ServerDie();
            Host.Program.Run(0.1f);
            Assert.True(creep == null);
            Assert.Null(dust.parent);
            var particles = new ParticleSystem.Particle[100];
            int n = frost.GetComponent<ParticleSystem>().GetParticles(particles);
            Assert.InRange(n, 1, 100);
            Assert.All(particles.Take(n), p => Assert.InRange(p.startColor.a, 190, 230));   // 255 down by 255 over the 0.5 s fade
            var burst = UnityEngine.Object.FindObjectOfType<SetWorldPositionOnAwake>().transform;
            Assert.Equal(0.05f, burst.position.y, 3);

            Host.Program.Run(0.8f);
            Assert.True(frost == null);
            Assert.True(dust != null);
            Assert.Equal(new Vector3(0, 2, 0), burst.Find("Coin").localPosition);
            Host.Program.Run(0.3f);
            Assert.True(dust == null);
            Assert.True(burst == null);

            // A rise whose last frame goes past its end (0.25 s in 0.02 s frames) ends there, and its mover is removed.
            var coin = new GameObject("Coin");
            var rise = coin.AddComponent<AutoMoveTo>();
            rise.curve = AnimationCurve.EaseInOut(0, 0, 1, 1);
            rise.duration = 0.25f;
            rise.targetPoint = new Vector3(0, 2, 0);
            Host.Program.Run(0.4f);
            Assert.Equal(new Vector3(0, 2, 0), coin.transform.localPosition);
            Assert.True(rise == null);
        }

        /// <summary>A slow fade, under half an alpha step a frame, still fades the particles.</summary>
        [Fact]
        public void ASlowFadeLowersTheAlphaToo()
        {
            StartDebugSceneHere();
            var fade = new GameObject("Glow").AddComponent<FadingParticles>();
            fade.gameObject.AddComponent<ParticleSystem>();
            (fade.seconds, fade.fadingTime, fade.linkedGameObject) = (20, 12, new GameObject("Creep"));   // 255 over 12 s: 0.425 a frame
            Host.Program.Run(0.5f);
            UnityEngine.Object.Destroy(fade.linkedGameObject);
            Host.Program.Run(1);
            var particles = new ParticleSystem.Particle[100];
            int n = fade.GetComponent<ParticleSystem>().GetParticles(particles);
            Assert.InRange(n, 1, 100);
            Assert.All(particles.Take(n), p => Assert.InRange(p.startColor.a, 1, 250));
        }

        /// <summary>DebugAllTowers finds the towers when its panel first opens: the toggle switches their fire animation, not a later tower's.</summary>
        [Fact]
        public void TheFireToggleSwitchesTheTowersStandingWhenTheDebugPanelOpened()
        {
            StartDebugSceneHere();
            var cannon = Host.Data.Towers.towers.First(t => t.Name == "Cannon");
            GameObject.Find("TowerPlace1").GetComponent<TowerPlace>().Build(cannon, 0);
            Host.Program.Run(0.1f);
            Host.Pointer.PressUI(GameObject.Find("DebugButton").GetComponent<Button>());
            GameObject.Find("TowerPlace2").GetComponent<TowerPlace>().Build(cannon, 0);
            Host.Program.Run(0.1f);
            var first = GameObject.Find("TowerPlace1").GetComponentInChildren<TowerAnimator>();
            var later = GameObject.Find("TowerPlace2").GetComponentInChildren<TowerAnimator>();
            var fire = GameObject.Find("AllTowersFire").GetComponent<Toggle>();

            Host.Pointer.PressUI(fire);
            Assert.True(first.Attack);
            Assert.False(later.Attack);
            Host.Pointer.PressUI(fire);
            Assert.False(first.Attack);
        }

        [Fact]
        public void Job27_TheDebugSceneStartsItsTestLevelTogglesTheTowersFireAndAdds5000OfEachResource()
        {
            using (var game = new Game())
            {
                var output = game.Run("Debug", "wait 1", "screen", "tap -1.5 7.5", "click TowerButton(Clone)#1", "click TowerButton(Clone)#1",
                    "click DebugButton", "click AllTowersFire", "click AddResources", "screen", "click AllTowersFire", "click BoostTurret");
                Assert.Contains("DEBUG: BATTLE LEVEL: [Level#1 difficulty=0 for 1-players]", output);
                Assert.Contains("DEBUG: BATTLE INSTANTIATED Battle(Clone)", output);
                Assert.Contains("Scene loaded: Level1", output);
                Assert.Contains("Network Started", output);
                Assert.DoesNotContain("Scene loaded: Map", output);
                var level = Game.After(output, "screen");
                Assert.Contains("Build: 100", level);
                Assert.Contains("Heart: 10", level);
                Assert.Contains("DebugButton [button]", level);
                Assert.DoesNotContain("AddResources", level);

                Assert.Contains("toggle of tower fire=True", Game.After(output, "click AllTowersFire"));
                var debug = Game.After(output, "screen", 2);
                Assert.Contains("AllTowersFire [toggle on]", debug);
                Assert.Contains("Build: 60", debug);   // the Cannon, built before the panel opened
                Assert.Contains("Soft: 5000", debug);
                Assert.Contains("Energy: 5100", debug);
                Assert.Contains("Turret: 5001", debug);
                Assert.Contains("toggle of tower fire=False", Game.After(output, "click AllTowersFire", 2));
                Assert.Contains("Boost Init: [Boost id=Turret count=5001", Game.After(output, "click BoostTurret"));
            }
        }
    }
}
