// Boosts (job 15): a HUD button arms a boost, a tap fires it - air strike, mines, turret, sabotage; each use takes one
// from its stock (the saved resource), none left, none fired. Started from the Map as a player would.
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using TDCore;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class BoostsTests
    {
        static string[] Play(params string[] commands)
        {
            var all = new string[3 + commands.Length];
            new[] { "click Level1", "click ButtonStart", "wait 1.5" }.CopyTo(all, 0);
            commands.CopyTo(all, 3);
            return all;
        }

        static int Value(string screen, string name) { return int.Parse(Regex.Match(screen, "^" + name + @": (\d+)", RegexOptions.Multiline).Groups[1].Value); }

        static int Saved(Game game, string id) { return (int)JObject.Parse((string)JObject.Parse(game.Save)["Resources"])[id]["amount"]; }

        [Fact]
        public void Job15_AirStrikeHitsTheCreepsAroundTheTapAndTakesOneFromTheStock()
        {
            using (var game = new Game())
            {
                var output = game.Run("Map", Play("click WaveButton(Clone)", "screen", "click BoostAirStrike", "wait 0.5", "tap -2 6", "screen", "wait 5", "screen"));
                var before = Game.After(output, "screen");
                Assert.Contains("AirStrike: 1", before);
                Assert.Contains("Boost Init: [Boost id=AirStrike count=1 canUse=True", Game.After(output, "click BoostAirStrike"));
                Assert.Contains("Boost Activate: [Boost id=AirStrike count=0 canUse=False p=(-2.0, 0.0, 6.0)", Game.After(output, "tap -2 6"));
                Assert.Contains("AirStrike: 0", Game.After(output, "screen", 2));
                var after = Game.After(output, "screen", 3);
                Assert.Equal(9, Value(after, "Heart"));                                   // of the wave's 4 creeps, one got through
                Assert.Equal(Value(before, "Build") + 3 * 5, Value(after, "Build"));      // the other three were killed by the strike
                Assert.Equal(0, Saved(game, "AirStrike"));
            }
        }

        [Fact]
        public void MinesAroundTheTapHurtPassingCreepsAndTheTurretFightsThem()
        {
            using (var game = new Game())
            {
                var output = game.Run("Map", Play("click BoostMine", "tap -3 6", "click WaveButton(Clone)", "screen", "wait 5.5", "screen",
                    "click BoostTurret", "tap 1 3", "click WaveButton(Clone)", "screen", "wait 6", "screen"));
                var mined = Game.After(output, "screen");
                Assert.Contains("Mine: 0", mined);
                var firstWave = Game.After(output, "screen", 2);
                Assert.Equal(Value(mined, "Build") + 5, Value(firstWave, "Build"));      // the three mines killed one creep
                Assert.Equal(7, Value(firstWave, "Heart"));
                var turret = Game.After(output, "screen", 3);
                Assert.Contains("Turret: 0", turret);
                var secondWave = Game.After(output, "screen", 4);
                Assert.True(Value(secondWave, "Build") >= Value(turret, "Build") + 4 * 5);  // the turret held the wave of six and killed most
                Assert.Equal(7, Value(secondWave, "Heart"));
            }
        }

        [Fact]
        public void ASabotagedCreepStopsAndItsSideTurnsOnIt()
        {
            using (var game = new Game())
            {
                var output = game.Run("Map", Play("click WaveButton(Clone)", "wait 0.5", "click BoostSabotage", "tap 4 -4", "screen",
                    "tap -2.8 6", "wait 3", "screen", "wait 3", "screen"));
                Assert.DoesNotContain("Boost Activate", Game.After(output, "tap 4 -4"));  // no creep there: still armed, nothing taken
                Assert.Contains("Sabotage: 1", Game.After(output, "screen"));
                Assert.Contains("Boost Activate: [Boost id=Sabotage count=0", Game.After(output, "tap -2.8 6"));
                var during = Game.After(output, "screen", 2);
                Assert.Contains("Sabotage: 0", during);
                Assert.Equal(10, Value(during, "Heart"));        // it stopped, and the creeps behind it stopped to fight it
                var after = Game.After(output, "screen", 3);
                Assert.Equal(7, Value(after, "Heart"));          // killed by its own side as one of the player's (no Build for it)
                Assert.Equal(Value(during, "Build"), Value(after, "Build"));
            }
        }

        /// <summary>Nothing the host prints shows a creep's side, so this one runs the debug scene's battle here.</summary>
        [Fact]
        public void ASabotagedCreepGoesBackToItsSideAfterItsTime()
        {
            RestTests.StartDebugSceneHere();
            Host.Pointer.PressUI(GameObject.Find("WaveButton(Clone)").GetComponent<Button>());
            Host.Program.Run(1.5f);
            // The third creep of the wave: only the fourth, behind it, turns on it, too slowly to kill it in time.
            var creep = BattleManager.Instance.GetTeam("Enemy").OrderBy(c => c.transform.position.x).ElementAt(1);
            Host.Pointer.PressUI(GameObject.Find("BoostSabotage").GetComponent<Button>());
            Host.Pointer.Tap(creep.transform.position);
            Assert.Equal("TeamA", creep.tag);
            Host.Program.Run(3.1f);
            Assert.Equal("Enemy", creep.tag);
            Assert.Contains(creep, BattleManager.Instance.GetTeam("Enemy"));
        }

        /// <summary>An empty slot in the manager's prefab list, and a cancel naming another boost: the armed one still fires.</summary>
        [Fact]
        public void AnEmptyPrefabSlotIsSkippedAndCancellingAnotherBoostKeepsTheArmedOne()
        {
            Host.Data.Boosts.Insert(0, null);
            try { RestTests.StartDebugSceneHere(); } finally { Host.Data.Boosts.RemoveAt(0); }
            Host.Pointer.PressUI(GameObject.Find("BoostAirStrike").GetComponent<Button>());
            BoostsManager.Instance.Terminate("Mine");
            Host.Pointer.Tap(new Vector3(-2, 0, 6));
            Assert.Equal(0, Singleton<ResourcesManager>.Instance.GetAmount("AirStrike"));
        }

        [Fact]
        public void WithNoStockNothingIsArmedAndArmingAnotherCancelsTheArmedOne()
        {
            using (var game = new Game())
            {
                game.Run("Map");
                var save = JObject.Parse(game.Save);
                var resources = JObject.Parse((string)save["Resources"]);
                resources["AirStrike"]["amount"] = 0;
                save["Resources"] = resources.ToString();
                game.Write("slot.save", save.ToString());

                var output = game.Run("Map", Play("click BoostAirStrike", "tap 0 3", "click BoostMine", "click BoostTurret", "tap 1 3", "screen"));
                Assert.DoesNotContain("Boost", Game.After(output, "click BoostAirStrike"));
                Assert.DoesNotContain("Boost", Game.After(output, "tap 0 3"));
                Assert.Contains("Boost Deactivate: [Boost id=Mine", Game.After(output, "click BoostTurret"));
                Assert.Contains("Boost Activate: [Boost id=Turret count=0", Game.After(output, "tap 1 3"));
                var hud = Game.After(output, "screen");
                Assert.Contains("AirStrike: 0", hud);
                Assert.Contains("Mine: 1", hud);
                Assert.Contains("Turret: 0", hud);
                Assert.Equal(1, Saved(game, "Mine"));
            }
        }
    }
}
