// Towers: building, upgrading and selling on tower places (job 9), tower combat (job 10) and the battle's outcome (job 11),
// each played from the Map as a player would; then the rules they rest on: each way of fighting, armour, stars and rewards.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using TDCore;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class TowersTests
    {
        // Level1's tower places (its path's corners, shifted) and the tower menu's buttons: on an empty place one per tower
        // (Cannon, Lightning, Flame, Frost, Rockets), on a tower the sell button, then the upgrade button.
        const string Place1 = "tap -1.5 7.5", Place2 = "tap 1.5 4.5";
        const string Button = "click TowerButton(Clone)#";

        /// <summary>A slot.save with the towers' meta levels (-1 locked, 0 available, n: n upgrades bought) and Level1's stars.</summary>
        static string SaveFile(string towers, int level1Stars = 0)
        {
            return JsonSerializer.Serialize(new Dictionary<string, string>
            {
                ["TowerProgress"] = "{\"towers\":{" + towers + "}}",
                ["LevelsProgress"] = "{\"passedLevels\":[" + (level1Stars > 0 ? "{\"id\":{\"Prefix\":\"Level\",\"Number\":1,\"Difficulty\":0,\"PlayersCount\":1},\"stars\":" + level1Stars + "}" : "") + "]}",
            });
        }

        static string[] Play(string level, params string[] commands)
        {
            return new[] { "click " + level, "click ButtonStart", "wait 1.5" }.Concat(commands).ToArray();
        }

        static string[] Build(string place, int button) { return new[] { place, Button + button, Button + button }; }

        static int Value(string screen, string name) { return int.Parse(Regex.Match(screen, "^" + name + @": (\d+)", RegexOptions.Multiline).Groups[1].Value); }
        static int Markers(string screen) { return Regex.Matches(screen, @"TowerFocus\(Clone\) \[animator activate=True\]").Count; }

        [Fact]
        public void Job9_TapAPlaceToBuildThenUpgradeAndSellTheTower()
        {
            using (var game = new Game())
            {
                game.Write("slot.save", SaveFile("\"Frost\":{\"level\":1}"));   // its upgrade bought on the map; Cannon and Lightning come with Level1
                var output = game.Run("Map", Play("Level1", "screen", Place2, "screen", Button + 4, "screen", Button + 4, "screen", "wait 3.5", "screen",
                    Place2, "screen", Button + 2, Button + 2, "wait 1", "screen", "wait 2.5", "screen", Place2, "screen", Button + 1, Button + 1, "wait 1", "screen"));
                Assert.Equal(3, Markers(Game.After(output, "screen")));        // a hint over each empty place
                var menu = Game.After(output, "screen", 2).Replace("\r", "");
                Assert.Contains("TowerButton(Clone) [button]\nIcon [image Cannon]\nPrice: 40\nTowerButton(Clone) [button]\nIcon [image Lightning]\nPrice: 50\n"
                    + "TowerButton(Clone) [button disabled]\nIcon [image Locked]\nPrice: 45\nTowerButton(Clone) [button]\nIcon [image Frost]\nPrice: 35\n"
                    + "TowerButton(Clone) [button disabled]\nIcon [image Locked]\nPrice: 60\n", menu);
                var chosen = Game.After(output, "screen", 3);                 // the first tap only shows the tower
                Assert.Contains("Check [image Check]", chosen);
                Assert.Contains("TowerName: Frost", chosen);
                Assert.Contains("Radius: 4", chosen);
                Assert.Contains("Build: 100", chosen);
                var built = Game.After(output, "screen", 4);
                Assert.Contains("Build: 65", built);
                Assert.Contains("Badge [image Frost1]", built);
                Assert.Equal(2, Markers(Game.After(output, "screen", 5)));      // the place is taken now
                var tower = Game.After(output, "screen", 6).Replace("\r", "");
                Assert.Contains("Icon [image Sell]\nPrice: 18\nTowerButton(Clone) [button]\nIcon [image Upgrade]\nPrice: 45", tower);
                var upgraded = Game.After(output, "screen", 7);
                Assert.Contains("Build: 20", upgraded);
                Assert.Contains("Badge [image Frost2]", upgraded);             // the look of level 2
                Assert.Equal(0, Markers(Game.After(output, "screen", 8)));      // nothing affordable, no hints
                var last = Game.After(output, "screen", 9);                    // the last level: only selling
                Assert.Contains("Icon [image Sell]\nPrice: 18\n", last.Replace("\r", ""));
                Assert.DoesNotContain("Icon [image Upgrade]", last);
                var sold = Game.After(output, "screen", 10);
                Assert.Contains("Build: 38", sold);                            // half of its base cost, 35
                Assert.DoesNotContain("Badge", sold);
            }
        }

        [Fact]
        public void Job10_ATowerKillsTheCreepsInItsRangeForTheirReward()
        {
            using (var game = new Game())
            {
                var output = game.Run("Map", Play("Level1", Build(Place2, 1).Concat(new[] { "click WaveButton(Clone)", "wait 0.1", "screen", "wait 5", "screen" }).ToArray()));
                var start = Game.After(output, "screen");
                var end = Game.After(output, "screen", 2);
                Assert.Equal(10, Value(end, "Heart"));                                        // none of the 4 creeps got through
                Assert.Equal(Value(start, "Build") + 4 * 5, Value(end, "Build"));             // each paid its reward
            }
        }

        [Fact]
        public void Job11_WinningGivesStarsAndTheRewardOpensTheNextLevelAndTowersAndShowsAnAd()
        {
            using (var game = new Game())
            {
                var output = game.Run("Map", Play("Level1", Build(Place2, 1).Concat(Build(Place1, 1)).Concat(new[]
                    { "click WaveButton(Clone)", "wait 2.5", "click WaveButton(Clone)", "wait 5", "screen", "wait 2.5", "click MenuButton", "wait 1", "screen" }).ToArray()));
                var won = Game.After(output, "screen");
                Assert.Contains("Title: Victory", won);
                Assert.Contains("Heart: 10", won);
                Assert.Contains("complete with 3 stars", output);
                Assert.Contains("Showing interstitial ad.", output);
                var map = Game.After(output, "screen", 2);
                Assert.Contains("Soft: 50", map);                                                   // Level1's easy reward
                Assert.Contains("Level1 [animator Stars=3 LastPassed=True]", map);
                Assert.Contains("Level2 [button]", map);
                var save = JsonSerializer.Deserialize<Dictionary<string, string>>(game.Save);
                Assert.Contains("\"Number\":1,\"Difficulty\":0,\"PlayersCount\":1},\"stars\":3", save["LevelsProgress"]);
                Assert.Contains("\"Flame\":{\"level\":0},\"Frost\":{\"level\":0},\"Rockets\":{\"level\":-1}", save["TowerProgress"]);   // available from Level2
            }
        }

        /// <summary>Lightning, flame and rockets each stop Level1's first wave alone; frost kills none but holds them back. The menu shows what each deals.</summary>
        [Theory]
        [InlineData(2, 50, 4, "Damage: 24")]
        [InlineData(3, 45, 4, "Damage: 10")]
        [InlineData(5, 60, 4, "Damage: 10")]
        [InlineData(4, 35, 0, "Radius: 4")]
        public void EachWayOfFightingStopsTheFirstWave(int button, int cost, int kills, string shown)
        {
            using (var game = new Game())
            {
                game.Write("slot.save", SaveFile("\"Cannon\":{\"level\":0},\"Lightning\":{\"level\":0},\"Flame\":{\"level\":0},\"Frost\":{\"level\":0},\"Rockets\":{\"level\":0}"));
                var output = game.Run("Map", Play("Level1", Place2, Button + button, "screen", Button + button, "screen", "click WaveButton(Clone)", "wait 0.1", "screen", "wait 5.5", "screen"));
                Assert.Contains(shown, Game.After(output, "screen"));
                Assert.Equal(100 - cost, Value(Game.After(output, "screen", 2), "Build"));
                var end = Game.After(output, "screen", 4);
                Assert.Equal(10, Value(end, "Heart"));   // without towers 4 creeps are through by now
                Assert.Equal(Value(Game.After(output, "screen", 3), "Build") + kills * 5, Value(end, "Build"));
            }
        }

        /// <summary>Nothing the host prints shows how much a creep is slowed, so this one runs the debug scene's battle here.</summary>
        [Fact]
        public void AnUpgradedFrostSlowsByItsSecondEntry()
        {
            RestTests.StartDebugSceneHere();
            GameObject.Find("TowerPlace1").GetComponent<TowerPlace>().Build(Host.Data.Towers.towers.First(t => t.Name == "Frost"), 1);
            Host.Pointer.PressUI(GameObject.Find("WaveButton(Clone)").GetComponent<Button>());
            TemporaryMoveSpeed slowed = null;
            for (int i = 0; i < 200 && slowed == null; i++) { Host.Program.Step(); slowed = Object.FindObjectOfType<TemporaryMoveSpeed>(); }
            Assert.Equal(0.25f, slowed.ratio);
        }

        /// <summary>A flame burns by its tower's damage (per attack, over the attack's period) and a lightning strikes by it: inspired, half as much again.</summary>
        [Fact]
        public void InspiredFlameAndLightningTowersDealMore()
        {
            RestTests.StartDebugSceneHere();
            GameObject.Find("TowerPlace1").GetComponent<TowerPlace>().Build(Host.Data.Towers.towers.First(t => t.Name == "Flame"), 0);
            GameObject.Find("TowerPlace2").GetComponent<TowerPlace>().Build(Host.Data.Towers.towers.First(t => t.Name == "Lightning"), 0);
            Host.Program.Run(0.1f);
            foreach (var damage in Object.FindObjectsOfType<Damage>()) damage.InspirationFactor = 1.5f;   // as within the Knight's aura
            Host.Pointer.PressUI(GameObject.Find("WaveButton(Clone)").GetComponent<Button>());
            DamageFireFlame flame = null;
            DamageElectricLightning lightning = null;
            for (int i = 0; i < 300 && (flame == null || lightning == null); i++)
            {
                Host.Program.Step();
                flame = flame ?? Object.FindObjectOfType<DamageFireFlame>();
                lightning = lightning ?? Object.FindObjectOfType<DamageElectricLightning>();
            }
            Assert.Equal(15f, flame.damage, 3);
            Assert.Equal(36f, lightning.damage, 3);
        }

        /// <summary>Level2's second wave is armoured against physical damage: the cannon that stops the first wave lets most of it through.</summary>
        [Fact]
        public void ArmourHalvesTheCannonsDamage()
        {
            using (var game = new Game())
            {
                game.Write("slot.save", SaveFile("", 1));
                var output = game.Run("Map", Play("Level2", Build("tap -1.5 3.5", 1).Concat(new[]
                    { "click WaveButton(Clone)", "wait 0.1", "screen", "wait 4", "screen", "click WaveButton(Clone)", "wait 0.1", "screen", "wait 5", "screen" }).ToArray()));
                var first = Game.After(output, "screen", 2);
                Assert.Equal(10, Value(first, "Heart"));
                Assert.Equal(Value(Game.After(output, "screen"), "Build") + 4 * 5, Value(first, "Build"));    // all 4 plain creeps killed
                var armoured = Game.After(output, "screen", 4);
                Assert.InRange(Value(armoured, "Heart"), 4, 8);                                              // 6 armoured creeps: most got through
                Assert.InRange(Value(armoured, "Build") - Value(Game.After(output, "screen", 3), "Build"), 5, 15);  // the few killed paid
            }
        }

        /// <summary>Easy stars by the Hearts left (10: 3, 5..9: 2), hard always 3; the reward pays only the stars gained.</summary>
        [Fact]
        public void StarsByHeartsLeftAndRewardsForTheStarsGained()
        {
            using (var game = new Game())
            {
                game.Write("slot.save", SaveFile("", 1));
                // The first wave walks through (4 Hearts), two cannons stop the second.
                var leakAndWin = new[] { "click WaveButton(Clone)", "wait 5.5", "screen" }.Concat(Build(Place2, 1)).Concat(Build(Place1, 1))
                    .Concat(new[] { "click WaveButton(Clone)", "wait 6", "screen", "click MenuButton", "wait 1", "screen" }).ToArray();
                var output = game.Run("Map", Play("Level1", leakAndWin).Concat(new[] { "click Level1", "click Hard" }).Concat(Play("Level1", leakAndWin).Skip(1)).ToArray());
                Assert.Contains("Heart: 6", Game.After(output, "screen"));
                Assert.Contains("Title: Victory", Game.After(output, "screen", 2));
                Assert.Contains("Easy [Level#1 difficulty=0 for 1-players] complete with 2 stars (Hearts=6", output);
                var easy = Game.After(output, "screen", 3);
                Assert.Contains("Soft: 17", easy);                                    // a third of 50 for the one star gained
                Assert.Contains("Level1 [animator Stars=2 LastPassed=True]", easy);
                Assert.Contains("Hard [Level#1 difficulty=1 for 1-players] complete with 3 stars", output);
                Assert.Contains("Heart: 6", Game.After(output, "screen", 5));
                Assert.Contains("Soft: 117", Game.After(output, "screen", 6));        // all of hard's 100 for its 3 new stars
            }
        }
    }
}
