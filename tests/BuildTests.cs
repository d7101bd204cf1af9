// Jobs 1, 2, 19, 20 and 28: start and save, resource indicators, localization, audio, display set-up.
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    public class BuildTests
    {
        [Fact]
        public void Job1_NewSaveStartsWithDefaultsAndIsBackOnTheNextStart()
        {
            using (var game = new Game())
            {
                var screen = Game.After(game.Run("Map", "screen"), "screen");
                Assert.Contains("Soft: 0", screen);
                Assert.Contains("Energy: 100", screen);
                var save = JObject.Parse(game.Save);
                var resources = JObject.Parse((string)save["Resources"]);
                foreach (var boost in new[] { "Turret", "AirStrike", "Mine", "Sabotage" })
                    Assert.Equal(1, (int)resources[boost]["amount"]);

                resources["Soft"]["amount"] = 250;
                save["Resources"] = resources.ToString();
                game.Write("slot.save", save.ToString());
                screen = Game.After(game.Run("Map", "screen"), "screen");
                Assert.Contains("Soft: 250", screen);
                Assert.Equal(250, (int)JObject.Parse((string)JObject.Parse(game.Save)["Resources"])["Soft"]["amount"]);
            }
        }

        [Fact]
        public void Job20_MusicPlaysAndTheSavedSoundSettingIsApplied()
        {
            using (var game = new Game())
            {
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
                Assert.Contains("Screen.sleepTimeout = -1", output);
                Assert.Contains("Application.targetFrameRate = 60", output);
            }
        }
    }
}
