// Menus: the level map and card (job 4), starting a level (job 5) and energy regeneration (job 3).
using System;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Each test writes any save it needs into the Game's folder, runs the Map scene with a script
    /// of commands, and checks the printed screen dumps and the save that is left behind.
    /// </summary>
    public class MenusTests
    {
        /// <summary>A slot.save holding the energy, an energy timer started that long ago, and stars of Level1 (easy).</summary>
        static string SaveFile(int energy, int timerDuration = 0, int timerAgo = 0, int level1Stars = 0)
        {
            // Every value is itself a JSON string, so the save is JSON nested inside JSON. The
            // energy range tops out at int.MaxValue. passedLevels stays an empty array when
            // level1Stars is 0; otherwise it holds one Level1 entry at difficulty 0 for one
            // player.
            var data = new System.Collections.Generic.Dictionary<string, string>
            {
                ["Resources"] = "{\"Energy\":{\"id\":\"Energy\",\"range\":{\"min\":0,\"max\":2147483647},\"amount\":" + energy + "}}",
                ["LevelsProgress"] = "{\"passedLevels\":[" + (level1Stars > 0 ? "{\"id\":{\"Prefix\":\"Level\",\"Number\":1,\"Difficulty\":0,\"PlayersCount\":1},\"stars\":" + level1Stars + "}" : "") + "]}",
            };
            // A timer entry is added only for a positive duration. Its start is now minus timerAgo
            // in round-trip "o" format, so timerAgo 350 puts the start 350 s in the past.
            if (timerDuration > 0)
                data["LocalTimers"] = "[{\"id\":\"energyTimer\",\"duration\":" + timerDuration + ",\"startTime\":\"" + DateTime.Now.AddSeconds(-timerAgo).ToString("o") + "\"}]";
            // Serializing the dictionary escapes the quotes of the inner JSON, which is why the
            // assertions on game.Save look for backslashed quotes.
            return JsonSerializer.Serialize(data);
        }

        /// <summary>
        /// Takes the number from the first line that begins "Energy: ". If no such line exists, the
        /// empty group makes int.Parse throw, which fails the test.
        /// </summary>
        static int Energy(string screen) { return int.Parse(Regex.Match(screen, @"^Energy: (\d+)", RegexOptions.Multiline).Groups[1].Value); }

        /// <summary>
        /// With no save written, only Level1 is open. Its card has no stars, and Easy is on while
        /// Hard is disabled.
        /// </summary>
        [Fact]
        public void LevelCardShowsTheLevelAndTheChosenHero()
        {
            using (var game = new Game())
            {
                var output = game.Run("Map", "screen", "click Level1", "screen");
                Assert.Contains("Level2 [button disabled]", Game.After(output, "screen"));
                var card = Game.After(output, "screen", 2);
                foreach (var line in new[] { "Title: Level 1", "Cost: 5", "Reward: 50", "Star1 [toggle disabled off]", "Easy [toggle on]", "Hard [toggle disabled off]",
                    "HeroImage [image Knight]", "AbilityName: Shield", "AbilityName: Inspiration", "AbilityDesc: Active: the hero takes no damage for a while." })
                    Assert.Contains(line, card);
            }
        }

        /// <summary>
        /// Two stars on Level1 at Easy open Level2 and enable Hard there. Stars show per
        /// difficulty, so after switching to Hard, Star1 is off and the reward doubles from 50 to
        /// 100.
        /// </summary>
        [Fact]
        public void StarsOpenTheNextLevelAndTheHardDifficulty()
        {
            using (var game = new Game())
            {
                game.Write("slot.save", SaveFile(100, level1Stars: 2));
                // The four "screen" commands give, in order, the map, the Easy card, the Hard card
                // and the card of Level2.
                var output = game.Run("Map", "screen", "click Level1", "screen", "click Hard", "screen", "click ButtonClose", "click Level2", "screen");
                var map = Game.After(output, "screen");
                Assert.Contains("Level1 [animator Stars=2 LastPassed=True]", map);
                Assert.Contains("Level2 [button]", map);
                Assert.Contains("Level3 [button disabled]", map);
                var easy = Game.After(output, "screen", 2);
                foreach (var line in new[] { "Star1 [toggle disabled on]", "Star2 [toggle disabled on]", "Star3 [toggle disabled off]", "Hard [toggle off]", "Reward: 50" })
                    Assert.Contains(line, easy);
                var hard = Game.After(output, "screen", 3);
                foreach (var line in new[] { "Star1 [toggle disabled off]", "Easy [toggle off]", "Hard [toggle on]", "Reward: 100" })
                    Assert.Contains(line, hard);
                var level2 = Game.After(output, "screen", 4);
                // Level2 has no stars yet, so its Hard stays disabled.
                foreach (var line in new[] { "Title: Level 2", "Cost: 6", "Easy [toggle on]", "Hard [toggle disabled off]" })
                    Assert.Contains(line, level2);
            }
        }

        [Fact]
        public void StartPaysTheCostAndLoadsBattleThenTheLevel()
        {
            using (var game = new Game())
            {
                // No save is written, so the cost of 5 leaves 95 in the save at 140. "wait 1" lets
                // the loading text disappear.
                var output = game.Run("Map", "click Level1", "click ButtonStart", "screen", "wait 1", "screen");
                Assert.Contains("LoadingText: Loading", Game.After(output, "screen"));
                Assert.DoesNotContain("LoadingText", Game.After(output, "screen", 2));
                // IndexOf returns -1 for a missing scene, so the check fails if Battle never
                // loaded or if Level1 loaded first. The whole output serves as the failure
                // message.
                int battle = output.IndexOf("Scene loaded: Battle"), level = output.IndexOf("Scene loaded: Level1");
                Assert.True(battle > 0 && level > battle, output);
                Assert.Contains("\\\"Energy\\\",\\\"range\\\":{\\\"min\\\":0,\\\"max\\\":2147483647},\\\"amount\\\":95}", game.Save);
            }
        }

        [Fact]
        public void NotEnoughEnergyShowsTheMessageWhoseOkAsksForTheShop()
        {
            using (var game = new Game())
            {
                // 3 energy is below Level1's cost of 5, so Start shows the message instead of
                // loading Battle.
                game.Write("slot.save", SaveFile(3));
                var output = game.Run("Map", "click Level1", "click ButtonStart", "screen", "click ButtonOk");
                Assert.Contains("Title: Not enough energy", Game.After(output, "screen"));
                Assert.Contains("GUIEvents.OnToggleShop(True), shop tab 1", Game.After(output, "click ButtonOk"));
                Assert.DoesNotContain("SceneLoader.Load: Battle", output);
            }
        }

        [Fact]
        public void EnergyRisesByThePeriodsWhileClosedAndOneEachPeriodWhileRunning()
        {
            using (var game = new Game())
            {
                // A saved timer of 100 s started 350 s ago: three periods passed while the program was closed.
                game.Write("slot.save", SaveFile(90, 100, 350));
                // Six pairs of "wait 1" and "screen" after the first "screen" give 7 dumps, which
                // are read as n = 1..7 below.
                var waits = Enumerable.Repeat(new[] { "wait 1", "screen" }, 6).SelectMany(x => x);
                var output = game.Run("Map", new[] { "screen" }.Concat(waits).ToArray());
                var values = Enumerable.Range(1, 7).Select(n => Energy(Game.After(output, "screen", n))).ToList();
                // 350 s over a 100 s period makes 3 whole periods, so 90 + 3 = 93 at the first
                // screen.
                Assert.Equal(93, values[0]);
                // Between one-second dumps the energy may only stay the same or rise by one. Over
                // the whole run it must gain at least 2.
                for (int i = 1; i < values.Count; i++)
                    Assert.True(values[i] - values[i - 1] == 0 || values[i] - values[i - 1] == 1, string.Join(",", values));
                Assert.True(values.Last() - values[0] >= 2, string.Join(",", values));
                Assert.DoesNotContain("Exception", output);
            }
        }

        [Fact]
        public void EnergyNeverRisesAboveTheMaximumNorFallsToIt()
        {
            using (var game = new Game())
            {
                // 1000 s over 100 s periods would add 10 to 98, but the amount stops at 100. The
                // finished timer is then dropped, leaving an empty LocalTimers list.
                game.Write("slot.save", SaveFile(98, 100, 1000));
                var output = game.Run("Map", "screen", "wait 3", "screen");
                Assert.Equal(100, Energy(Game.After(output, "screen")));
                Assert.Equal(100, Energy(Game.After(output, "screen", 2)));
                Assert.Contains("\"LocalTimers\":\"[]\"", game.Save);

                // An amount already above 100 stays at 140. Regeneration never lowers energy down
                // to the maximum.
                game.Write("slot.save", SaveFile(140, 100, 1000));   // bought above the maximum while the timer ran
                Assert.Equal(140, Energy(Game.After(game.Run("Map", "screen"), "screen")));
            }
        }
    }
}
