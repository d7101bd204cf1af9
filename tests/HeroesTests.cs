// Heroes: the hero in battle (job 13), its abilities (job 14) and the battle camera (job 16), on Level1 started from the Map.
// Level1's creeps (10 health, 5 Build each when killed) walk to (4, 0, 0); the hero spawns out of their way at (4, 0, -6).
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class HeroesTests
    {
        static readonly string[] StartLevel1 = { "click Level1", "click ButtonStart", "wait 1.5", "screen" };

        static string[] Play(params string[] commands) { return StartLevel1.Concat(commands).ToArray(); }

        /// <summary>Each screen's Build, hero button and hero health: (build, heroAlive, health).</summary>
        static List<(int build, bool enabled, float health)> Screens(string output)
        {
            return Regex.Split(output, "^> screen", RegexOptions.Multiline).Skip(1).Select(s => (
                int.Parse(Regex.Match(s, @"^Build: (\d+)", RegexOptions.Multiline).Groups[1].Value),
                s.Contains("HeroButton(Clone) [button]"),
                float.Parse(Regex.Match(s, @"^Health \[slider ([\d.]+)\]", RegexOptions.Multiline).Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture))).ToList();
        }

        static string[] Repeat(int n, params string[] commands) { return Enumerable.Repeat(commands, n).SelectMany(c => c).ToArray(); }

        [Fact]
        public void Job13_TheHeroWalksWhereSentFightsDiesAndComesBack()
        {
            using (var game = new Game())
            {
                // A tap on the ground alone does nothing; a tap on the hero at its spawn point, then on the ground by the path's
                // end, and it walks there and fights the creeps.
                var output = game.Run("Map", Play(new[] { "tap 0 -4", "tap 4 -6", "tap 2 -1", "wait 5", "screen" }.Concat(Repeat(14, "wait 0.5", "screen")).ToArray()));
                Assert.Matches(@"HeroButton\(Clone\) \[button\]\r?\nIcon \[image KnightThumb\]\r?\nHealth \[slider 1\]", Game.After(output, "screen"));
                Assert.DoesNotContain("Exception", Game.After(output, "tap 0 -4"));
                var s = Screens(output);
                Assert.Equal((100, true, 1f), s[0]);
                Assert.True(s[1].build > 100 && s[1].health < 1, "it killed creeps and took their hits: " + s[1]);
                // Killed: its button shows no health and is disabled for the restore delay (3 s), then it is back at full health.
                int dead = s.FindIndex(x => !x.enabled && x.health == 0), back = s.FindIndex(dead + 1, x => x.enabled);
                Assert.True(dead > 1 && back > dead, "the hero died and came back");
                Assert.InRange(back - dead, 5, 7);   // screens 0.5 s apart
                Assert.InRange(s[back].health, 0.8f, 1f);   // full, or one creep's hit since
                var deadScreen = Game.After(output, "screen", dead + 1);
                Assert.DoesNotContain("AbilityButton(Clone) [button]", deadScreen);   // no abilities while dead
            }
        }

        [Fact]
        public void Job14_ActiveAbilitiesAtTheirSavedLevelsWithCooldown()
        {
            using (var game = new Game())
            {
                // The Knight's DamageSpawn at level 1 strikes for 10: a creep (10 health) dies at the first strike (at level 0: 5).
                game.Write("slot.save", JsonSerializer.Serialize(new Dictionary<string, string>
                {
                    ["HeroesProgress"] = "{\"0\":{\"exp\":0.0,\"badges\":0,\"abilitiesLevels\":{\"AbilityDamageSpawn\":1}}}",
                }));
                var output = game.Run("Map", Play("tap 4 -6", "tap 2 -1", "wait 5", "screen", "click AbilityButton(Clone)#1", "screen", "wait 2", "screen",
                    "tap 2 -1", "tap 4 -6", "wait 3.2", "click AbilityButton(Clone)#2", "wait 0.5", "screen", "wait 2.5", "screen"));
                var buttons = @"AbilityButton\(Clone\) \[button{0}\]\r?\nIcon \[image AbilityShield\]\r?\nAbilityButton\(Clone\) \[button{1}\]\r?\nIcon \[image AbilityDamageSpawn\]";
                Assert.Matches(string.Format(buttons, "", ""), Game.After(output, "screen"));
                var s = Screens(output);
                // By the path the creeps hit it; under the shield its health stays while it goes on fighting.
                Assert.True(s[1].health < 1, "hit by the creeps");
                Assert.Matches(string.Format(buttons, " disabled", ""), Game.After(output, "screen", 3));
                Assert.Equal(s[2].health, s[3].health);
                Assert.True(s[3].build > s[2].build, "it fought on");
                // Back at its spawn point, out of the creeps' reach: only the strike reaches them on the path.
                Assert.True(s[4].build > s[3].build, "the strike killed creeps in its sight");
                Assert.Matches(string.Format(buttons, " disabled", " disabled"), Game.After(output, "screen", 5));
                Assert.Matches(string.Format(buttons, "", " disabled"), Game.After(output, "screen", 6));   // the shield's cooldown (8 s) is over
            }
        }

        [Fact]
        public void TheRangerDraggedToThePathGoesInvisibleRepairsItselfAndItsRocketsKill()
        {
            using (var game = new Game())
            {
                var output = game.Run("Map", "click HeroRoomButton", "click HeroSelector(Clone)#2", "click ChooseHeroButton", "click CloseHeroRoomButton",
                    "click Level1", "click ButtonStart", "wait 1.5", "screen", "drag 4 -6 2 -1", "wait 5", "screen", "click AbilityButton(Clone)#1", "screen",
                    "wait 1.5", "screen", "drag 2 -1 4 -6", "wait 3.3", "click AbilityButton(Clone)#2", "wait 1", "screen");
                Assert.Matches(@"Icon \[image RangerThumb\]\r?\nHealth \[slider 1\]\r?\nAbilityButton\(Clone\) \[button\]\r?\nIcon \[image AbilityInvisibility\]\r?\nAbilityButton\(Clone\) \[button\]\r?\nIcon \[image AbilityRocketVolley\]",
                    Game.After(output, "screen"));
                var s = Screens(output);
                Assert.True(s[1].health < 1, "dragged to the path, it is hit by the creeps");
                // Invisible: no creep sees it any more, nothing hits it and they walk past it to the path's end.
                Assert.Equal(s[2].health, s[3].health);
                Assert.True(Heart(Game.After(output, "screen", 4)) < Heart(Game.After(output, "screen", 3)), "the creeps walk past it");
                // Dragged back to its spawn point: the repair brigade has mended it, and its rockets kill creeps far from it.
                Assert.True(s[4].health > s[3].health, "repaired");
                Assert.True(s[4].build > s[3].build, "the rockets killed creeps in their sight");
            }
        }

        /// <summary>The repair brigade's attack is off while its hero is dead; nothing printed shows it mend again after, so this runs here.</summary>
        [Fact]
        public void TheRepairBrigadeMendsAgainAfterItsHeroCameBack()
        {
            StartLevel1Here(1);
            TDCore.HeroesProgressManager.ChoosenHeroIndex = 0;   // the process's other tests have the Knight
            Click("WaveButton(Clone)");                   // the battle runs
            Click("BoostTurret");
            Host.Pointer.Tap(new Vector3(3, 0, -6));      // a turret by the hero: its brigade still sees a teammate while the hero is dead
            var ranger = GameObject.Find("Ranger(TeamA)").GetComponent<TDCore.Health>();
            ranger.Change(-ranger.Total, TDCore.Health.ChangeCause.Other);
            Host.Program.Run(3.5f);                       // dead, then back at full health after its 3 s
            ranger.Change(-5, TDCore.Health.ChangeCause.Other);
            Host.Program.Run(2);
            Assert.True(ranger.Current > ranger.Total - 5, "repaired: " + ranger.Current);
        }

        static int Heart(string screen) { return int.Parse(Regex.Match(screen, @"^Heart: (\d+)", RegexOptions.Multiline).Groups[1].Value); }

        /// <summary>Nothing prints the camera's place, so this one runs the battle in the test's own process and reads the objects.</summary>
        [Fact]
        public void Job16_DragPansTwoFingersZoomTheViewStaysInBoundsAndTheHeroButtonCentresIt()
        {
            StartLevel1Here();
            var camera = Camera.main.transform;
            var hero = GameObject.Find("Knight(TeamA)").transform;
            Vector3 start = camera.position, heroAt = hero.position;
            // (And what the screen cannot show of the hero: it is at its spawn point, inside its own inspiration aura.)
            Assert.Equal(new Vector3(4, 0, -6), heroAt);
            Assert.Equal(1.5f, hero.GetComponent<TDCore.Sight>().InspirationFactor);
            Assert.Equal(1.5f, hero.GetComponent<TDCore.Damage>().InspirationFactor);

            // The ground moves with the finger: dragged 2 to the left, the camera goes 2 to the right; the hero stays.
            Host.Pointer.Drag(new Vector3(0, 0, 2), new Vector3(-2, 0, 2));
            Assert.InRange(camera.position.x - start.x, 1.8f, 2.6f);
            Assert.Equal(heroAt, hero.position);
            Host.Program.Run(1);                           // it glides on a little, and stops
            var glided = camera.position;
            Host.Program.Run(0.5f);
            Assert.InRange(glided.x, start.x + 2, start.x + 4);
            Assert.True((glided - camera.position).magnitude < 0.05f, "stopped: " + camera.position);

            // A far drag stops at the bounds, as far one way as the other.
            Host.Pointer.Drag(new Vector3(0, 0, 2), new Vector3(-30, 0, 2));
            Host.Program.Run(2);
            var right = camera.position.x;
            Host.Pointer.Drag(new Vector3(0, 0, 2), new Vector3(30, 0, 2));
            Host.Program.Run(2);
            Assert.InRange(right, start.x + 2, start.x + 6);
            Assert.Equal(-right, camera.position.x, 2);
            Assert.Equal(start.y, camera.position.y);

            // Two fingers moving apart bring the camera down toward the ground.
            var before = camera.position;
            Host.Pointer.Pinch(new Vector3(-1, 0, 2), new Vector3(1, 0, 2), new Vector3(-3, 0, 2), new Vector3(3, 0, 2));
            Assert.True(camera.position.y < before.y - 1, "zoomed in: " + camera.position);

            // The hero's button centres the view on the hero.
            Click("HeroButton(Clone)");
            Host.Program.Run(3);
            var view = Camera.main.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0));
            var centre = view.GetPoint(-view.origin.y / view.direction.y);
            Assert.True((centre - heroAt).magnitude < 1, "the view's centre " + centre + " is at the hero");
        }

        /// <summary>An active ability without a cooldown (its default) is ready again at once after its use.</summary>
        [Fact]
        public void AnAbilityWithoutACooldownStaysReady()
        {
            var shield = (TDCore.AbilityActive)Host.Data.Abilities["AbilityShield"].prefab;
            shield.cooldown = 0;
            try
            {
                StartLevel1Here();
                var button = Object.FindObjectsOfType<UIActiveAbilityButton>().First(b => b.icon.sprite.name == "AbilityShield");
                Host.Pointer.PressUI(button.button);
                Host.Program.Run(0.1f);
                Assert.True(button.button.interactable);
            }
            finally { shield.cooldown = 8; }
        }

        [Fact]
        public void ThePinchCommandZoomsInAndOutNoFurtherThanTheBounds()
        {
            using (var game = new Game())
            {
                string apart = "pinch 0 2 2 6", together = "pinch 0 2 6 2";
                var output = game.Run("Map", Play(apart, apart, apart, together, together, together));
                System.Func<string, int, float> height = (pinch, n) => float.Parse(Regex.Match(Game.After(output, pinch, n), @"Camera: \([-\d.]+, ([\d.]+),").Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);
                Assert.InRange(height(apart, 1), 5.5f, 19);   // down from 20 toward the ground
                Assert.Equal(5, height(apart, 3));             // no lower than 5
                Assert.InRange(height(together, 1), 5.5f, 19);
                Assert.Equal(20, height(together, 3));         // no higher than 20
            }
        }

        /// <summary>A fresh save, then Level1 started from the Map with the hero chosen, in the test's own process.</summary>
        static void StartLevel1Here(int hero = 0)
        {
            foreach (var f in Directory.GetFiles(Application.persistentDataPath)) File.Delete(f);
            Host.Scenes.Register();
            SceneManager.LoadScene("Map");
            Host.Program.Run(0.2f);
            TDCore.HeroesProgressManager.ChoosenHeroIndex = hero;
            Click("Level1");
            Click("ButtonStart");
            Host.Program.Run(1.5f);
        }

        static void Click(string name)
        {
            Host.Pointer.PressUI(Object.FindObjectsOfType<Button>().First(b => b.name == name));
        }
    }
}
