// Job 26: the jalteren water-shader pack's scripts in the host's Jalteren scene.
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    public class JalterenTests
    {
        [Fact]
        public void Job26_DemosFlipTheirValuesTheDisplaysShowTheirTexturesAndSWritesTheScreenshot()
        {
            using (var game = new Game())
            {
                // Time.time < pi at start: the sine is positive, the demos set their textures, sky reflection on.
                var output = game.Run("Jalteren", "key S", "wait 3.3");
                var start = output.Substring(0, output.IndexOf("> key S"));
                Assert.Contains("RawImage RenderedHeightMap: WaterDepth", start);
                Assert.Contains("RawImage GeneratedHeightMap: Water height", start);
                Assert.Contains("Material Water: _MainTex = WaterTexture", start);
                Assert.Contains("Material Water: _Movement = (0.1, 0.0, 0.0, 0.0)", start);
                Assert.Contains("WaterShader Water: heightTexture = WaterDepth", start);
                Assert.Contains("WaterShader Water: ReflectLayers = " + (1 << 30), start);

                // After pi seconds the sine is negative: each demo has flipped its value.
                var later = Game.After(output, "wait 3.3");
                Assert.Contains("Material Water: _MainTex = none", later);
                Assert.Contains("Material Water: _FoamTex = none", later);
                Assert.Contains("Material Water: _Movement = (0.0, 0.0, 0.0, 0.0)", later);
                Assert.Contains("Material Water: _LightDir = (0.3, 1.0, 0.0, 0.0)", later);
                Assert.Contains("WaterShader Water: heightTexture = none", later);
                Assert.Contains("WaterShader Water: reflectSky = False", later);
                Assert.Contains("WaterShader Water: ReflectLayers = 1", later);

                var png = File.ReadAllBytes(Path.Combine(game.Dir, "4KScreenshot.png"));
                Assert.Equal(new byte[] { 137, 80, 78, 71 }, png[..4]);
                Assert.Equal(1280, png[16] << 24 | png[17] << 16 | png[18] << 8 | png[19]);
            }
        }

        /// <summary>Nothing prints a transform, so this one runs the scene in the test's own process and reads the objects.</summary>
        [Fact]
        public void Job26_RotateTurnsItsObjectAndMoveBetweenFloatsItsObject()
        {
            Host.Scenes.Register();
            SceneManager.LoadScene("Jalteren");
            Host.Program.Run(0.1f);
            var rock = GameObject.Find("Rock").transform;
            var buoy = GameObject.Find("Buoy").transform;
            var (turn, height) = (rock.rotation, buoy.position);
            Host.Program.Run(1);
            Assert.InRange(Quaternion.Angle(turn, rock.rotation), 4.5f, 5.5f);   // 0.1 degree a frame around up
            Assert.NotEqual(height.y, buoy.position.y);                          // floating on its sine between 0 and 1 (at the time
            Assert.Equal(0.5f + 0.5f * Mathf.Sin(Time.time), buoy.position.y, 3);  // other in-process tests may have run on)
            Assert.Equal(0f, buoy.position.x);
            var move = buoy.GetComponent<jalteren.WaterShaderPack.MoveBetween>();
            (move.Start, move.End) = (new Vector3(2, 1, 0), new Vector3(2, 2, 0));
            Host.Program.Run(0.1f);
            Assert.Equal(2f, buoy.position.x);                                   // between Start and End
            Assert.Equal(1.5f + 0.5f * Mathf.Sin(Time.time), buoy.position.y, 3);
        }
    }
}
