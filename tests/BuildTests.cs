// Jobs 1, 2, 19, 20 and 28: start and save, resource indicators, localization, audio, display set-up.
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    public class BuildTests
    {
        /// <summary>
        /// The save keeps Resources as a JSON string inside the outer JSON object, so it is parsed
        /// twice and written back as a string; the next Run reads the changed slot.save from the
        /// test's save folder.
        /// </summary>
        static void SetAmount(Game game, string id, int amount)
        {
            var save = JObject.Parse(game.Save);
            var resources = JObject.Parse((string)save["Resources"]);
            resources[id]["amount"] = amount;
            save["Resources"] = resources.ToString();
            game.Write("slot.save", save.ToString());
        }

        [Fact]
        public void Job1_NewSaveStartsWithDefaultsAndIsBackOnTheNextStart()
        {
            using (var game = new Game())
            {
                // After keeps only what the screen command printed, so the checks below read the
                // Map's indicators and nothing printed before them.
                var screen = Game.After(game.Run("Map", "screen"), "screen");
                Assert.Contains("Soft: 0", screen);
                Assert.Contains("Energy: 100", screen);
                var save = JObject.Parse(game.Save);
                var resources = JObject.Parse((string)save["Resources"]);
                // A new save starts each of the four boosts with a stock of one.
                foreach (var boost in new[] { "Turret", "AirStrike", "Mine", "Sabotage" })
                    Assert.Equal(1, (int)resources[boost]["amount"]);

                // The amount written into the save must show on the next start and still be in the
                // save that run writes.
                SetAmount(game, "Soft", 250);
                screen = Game.After(game.Run("Map", "screen"), "screen");
                Assert.Contains("Soft: 250", screen);
                Assert.Equal(250, (int)JObject.Parse((string)JObject.Parse(game.Save)["Resources"])["Soft"]["amount"]);
            }
        }

        [Fact]
        public void Job1_ATruncatedOrNullSaveStartsAsANewSave()
        {
            using (var game = new Game())
            {
                // The saves are cut-off JSON, a literal null, and Resources holding the string
                // null; each one must start with the defaults, as a new save does.
                foreach (var save in new[] { "{\"Resources\":\"{\\\"Soft\\\":", "null", "{\"Resources\":\"null\"}" })
                {
                    game.Write("slot.save", save);
                    var screen = Game.After(game.Run("Map", "screen"), "screen");
                    Assert.Contains("Soft: 0", screen);
                    Assert.Contains("Energy: 100", screen);
                }
            }
        }

        [Fact]
        public void Job2_IndicatorsShowTheSavedAmountsAndFollowAChange()
        {
            using (var game = new Game())
            {
                // The first screen is on the Map, and the second is after Level1 has started, so
                // the drop from 100 to 95 is what starting the level takes.
                var output = game.Run("Map", "screen", "click Level1", "click ButtonStart", "screen");
                Assert.Contains("Energy: 100", Game.After(output, "screen"));
                Assert.Contains("Energy: 95", Game.After(output, "screen", 2));
            }
        }

        [Fact]
        public void Job19_PhrasesFollowTheSavedLanguage()
        {
            using (var game = new Game())
            {
                var card = Game.After(game.Run("Map", "click Level1", "screen"), "screen");
                foreach (var line in new[] { "AbilityName: Shield", "Label: Level 1", "Title: Level 1" })
                    Assert.Contains(line, card);
                // Setting the saved language to Russian before a fresh process starts must switch
                // every phrase on the level card.
                game.Write("playerprefs.json", "{\"TDCore_Language\": \"Russian\"}");
                card = Game.After(game.Run("Map", "click Level1", "screen"), "screen");
                foreach (var line in new[] { "AbilityName: Щит", "Label: Уровень 1", "Title: Уровень 1" })
                    Assert.Contains(line, card);
            }
        }

        [Fact]
        public void Job20_AButtonPressPlaysItsClipUpToItsInstanceLimit()
        {
            using (var game = new Game())
            {
                var output = game.Run("Map", "click Level1", "click ButtonClose", "click Level1", "wait 1", "click ButtonClose");
                // Over the first three presses (open, close, open again) only two plays are
                // counted, so one press went unplayed at the limit; after the one-second wait, the
                // last close plays again.
                Assert.Equal(2, System.Text.RegularExpressions.Regex.Matches(Game.After(output, "click Level1") + Game.After(output, "click ButtonClose") + Game.After(output, "click Level1", 2), "Audio: playing ButtonDown").Count);
                Assert.Contains("Audio: playing ButtonDown", Game.After(output, "click ButtonClose", 2));
            }
        }

        [Fact]
        public void Job20_MusicPlaysAndTheSavedSoundSettingIsApplied()
        {
            using (var game = new Game())
            {
                // The saved setting 2 must show up as the mixer's Music group set to 1 and the
                // others set to 0.
                game.Write("playerprefs.json", "{\"AudioControllerSources\": 2}");
                var output = game.Run("Map");
                Assert.Contains("Audio: playing Music", output);
                Assert.Contains("Audio mixer: All=0, Sound=0, Music=1, None=0", output);
            }
        }

        [Fact]
        public void Job28_DisplaySettingsAreAppliedAtStart()
        {
            using (var game = new Game())
            {
                var output = game.Run("Map");
                // Display settings are checked only through what the program prints at start.
                Assert.Contains("Screen.sleepTimeout = -1", output);
                Assert.Contains("Application.targetFrameRate = 60", output);
            }
        }
    }
}
