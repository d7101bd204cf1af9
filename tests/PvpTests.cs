// Jobs 23 and 24: the multiplayer room, the two-player match with the stand-in opponent, its result online, and losing the internet in it.
using System.IO;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Drives two-player matches from the Map and reads the outcome from the screens, the log and
    /// the saved database file.
    /// </summary>
    public class PvpTests
    {
        /// <summary>
        /// With these commands, screen 1 is the room and screen 2 the versus view. "wait 1" lets
        /// sign-in finish before the room opens.
        /// </summary>
        static readonly string[] StartMatch = { "wait 1", "click MultiplayerButton", "screen", "click StartMatchButton", "wait 2.5", "screen" };

        /// <summary>
        /// Prepends StartMatch to the given commands, so a test's own screens are numbered from 3.
        /// </summary>
        static string[] Play(params string[] commands)
        {
            var all = new string[StartMatch.Length + commands.Length];
            StartMatch.CopyTo(all, 0);
            commands.CopyTo(all, StartMatch.Length);
            return all;
        }

        [Fact]
        public void Job23_TheRoomStartsAMatchTheOpponentJoinsAndTheWinIsCountedOnline()
        {
            using (var game = new Game())
            {
                // "click WaveButton(Clone)" sends the early wave, and "wait 4" lets it reach
                // TeamB's base before screen 3.
                var output = game.Run("Map", Play("click WaveButton(Clone)", "wait 4", "screen", "click MenuButton", "wait 1", "screen"));
                Assert.Contains("StartMatchButton [button]", Game.After(output, "screen"));
                // The request uses the PvP level with number NaN and difficulty 0 for two players;
                // the domain may be negative.
                Assert.Matches(@"Level=\[LevelPVP#NaN difficulty=0 for 2-players\]; RequestDomain=-?\d+", output);
                Assert.Contains("() matches found", output);
                Assert.Contains("default Hosted", output);
                Assert.Contains("Connected: opponent", output);
                Assert.Contains("spawned as TeamA", output);
                Assert.Contains("spawned as TeamB", output);
                Assert.DoesNotContain("TeamB: OnUserNameChanged: Player", output);   // the opponent's label never shows the local name
                var versus = Game.After(output, "screen", 2);
                // Removing carriage returns lets the four lines match whatever line ending the
                // dump uses.
                Assert.Contains("NameA: Player\nNameB: Rival\nRoleA: You\nRoleB: Opponent", versus.Replace("\r", ""));
                Assert.Contains("Build: 100", versus);     // Level1's data: a level numbered 0 falls back to it
                Assert.Contains("Heart: 10", versus);

                // The early wave walks into TeamB's base: TeamB is out of Hearts first.
                Assert.Contains("Title: Victory", Game.After(output, "screen", 3));
                Assert.Matches(@"Player \d+ of TeamB: Lose", output);
                var map = Game.After(output, "screen", 4);
                // With no save the coins start at 0, so all 100 come from the win.
                Assert.Contains("Soft: 100", map);         // the PvP win reward
                Assert.Contains("Wins: Wins: 1", map);
                Assert.Contains("StartMatchButton [button]", map);   // the room is shown again
                var db = JObject.Parse(File.ReadAllText(Path.Combine(game.Dir, "firebase-database.json")));
                // The local player is the only user in a fresh database, so the first entry is its
                // uid.
                var uid = ((JProperty)db["users"].First).Name;
                Assert.Equal(1, (int)db["users"][uid]["metadata"]["wins"]);
                Assert.Equal(0, (int)db["users"][uid]["metadata"]["defeats"]);
                Assert.Equal(Formulas.UserRating(1, 0, 0), (int)db["leaderboard"][uid]["rating"]);
            }
        }

        [Fact]
        public void Job23_OfflineTheRoomShowsTheErrorAndOffersNoStart()
        {
            using (var game = new Game())
            {
                // Offline, the room shows only the error and no start button.
                var screen = Game.After(game.Run("Map", "online off", "click MultiplayerButton", "screen"), "screen");
                Assert.Contains("ErrorText: Internet is not reachable", screen);
                Assert.DoesNotContain("StartMatchButton", screen);
            }
        }

        /// <summary>The messager of a single-player battle is gone before it starts, and the one of the match before is gone too.</summary>
        [Fact]
        public void Job24_ASinglePlayerBattleGoesOnOfflineAlsoAfterAMatch()
        {
            using (var game = new Game())
            {
                // The first run is a single-player battle that starts offline. "wait 3" shows it
                // running on with all 10 hearts.
                var battle = Game.After(game.Run("Map", "online off", "click Level1", "click ButtonStart", "wait 3", "screen"), "screen");
                Assert.Contains("Heart: 10", battle);
                Assert.DoesNotContain("No internet", battle);

                // This run plays a match, returns to the Map, then starts Level1 and goes offline
                // 3 s into it. Screen 3 is that battle.
                var output = game.Run("Map", Play("click WaveButton(Clone)", "wait 4", "click MenuButton", "wait 1",
                    "click Level1", "click ButtonStart", "wait 3", "online off", "wait 2", "screen"));
                battle = Game.After(output, "screen", 3);
                Assert.Contains("Heart: 10", battle);
                Assert.DoesNotContain("No internet", battle);
                // Going offline in the later battle does not make the finished match's TeamA lose.
                Assert.DoesNotContain("TeamA: Lose", output);
            }
        }

        [Fact]
        public void Job24_LosingTheInternetInAMatchReturnsToTheMapWithTheMessage()
        {
            using (var game = new Game())
            {
                // The connection drops right after the match starts. By screen 3 the game is back
                // on the Map, showing the message and no battle.
                var output = game.Run("Map", Play("online off", "wait 1.5", "screen"));
                Assert.Contains("spawned as TeamB", output);
                var map = Game.After(output, "screen", 3);
                Assert.Contains("Title: No internet", map);
                Assert.Contains("MultiplayerButton [button]", map);
                Assert.DoesNotContain("Heart:", map);
            }
        }
    }
}
