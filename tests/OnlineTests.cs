// Jobs 21 and 22: the social and Firebase sign-in, the online profile and the leaderboard.
// The Firebase stand-ins keep their accounts and data in the save folder (firebase-auth.json, firebase-database.json).
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Firebase.Database;
using Newtonsoft.Json.Linq;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Checks sign-in, the profile and the leaderboards, mostly through the JSON files the runs
    /// leave in the game folder.
    /// </summary>
    public class OnlineTests
    {
        /// <summary>
        /// Returns the text after "name: " from every line that begins with name, in screen order,
        /// with a trailing carriage return dropped. The ^ anchor keeps "Name" from also matching
        /// "UserName" lines. The result is empty when no line matches.
        /// </summary>
        static string[] Texts(string screen, string name)
        {
            return Regex.Matches(screen, "^" + name + ": (.*?)\r?$", RegexOptions.Multiline).Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
        }

        [Fact]
        public void Job21_SignInCreatesTheAccountOnceThenSignsInToIt()
        {
            using (var game = new Game())
            {
                // A fresh folder has no account, so the first run creates one and then signs into
                // it.
                var output = game.Run("Map", "wait 1");
                Assert.Contains("Google Play: authorized True", output);
                Assert.Contains("FirebaseAuthManager: User created successfully", output);
                var uid = Regex.Match(output, @"User signed in successfully: .*\((\w+)\)").Groups[1].Value;
                // Single() also asserts that exactly one account was stored.
                var account = (JObject)JObject.Parse(File.ReadAllText(Path.Combine(game.Dir, "firebase-auth.json"))).Properties().Single().Value;
                Assert.Equal(uid, (string)account["uid"]);
                Assert.Equal("Player", (string)account["name"]);
                var meta = JObject.Parse(File.ReadAllText(Path.Combine(game.Dir, "firebase-database.json")))["users"][uid]["metadata"];
                Assert.Equal(new[] { 0, 0, 0 }, new[] { (int)meta["wins"], (int)meta["defeats"], (int)meta["draws"] });
                Assert.Equal("Player", (string)meta["username"]);

                // A second run in the same folder signs into the stored account without creating
                // another.
                output = game.Run("Map", "wait 1");
                Assert.DoesNotContain("User created", output);
                Assert.DoesNotContain("creating user", output);
                Assert.Contains("User signed in successfully: Player (" + uid + ")", output);
            }
        }

        [Fact]
        public void Job21_OfflineSignInEndsInAuthErrorAndWritesNothing()
        {
            using (var game = new Game())
            {
                var output = game.Run("Map", "online off", "wait 1", "screen");
                Assert.Contains("Google Play: authorized False", output);
                Assert.Contains("FirebaseAuthManager: OnSocialAuthStateChanged AuthError", output);
                Assert.DoesNotContain("signed in successfully", output);
                Assert.Contains("ProfileLoading: Loading...", Game.After(output, "screen"));
                // The failed offline sign-in leaves neither the auth file nor the database file
                // behind.
                Assert.False(File.Exists(Path.Combine(game.Dir, "firebase-auth.json")));
                Assert.False(File.Exists(Path.Combine(game.Dir, "firebase-database.json")));
            }
        }

        [Fact]
        public void Job22_ProfileAndTheTopAndNearLeaderboards()
        {
            using (var game = new Game())
            {
                // The server's existing users: user00..user10 with ratings 110, 105, 90, ... 10 (Formulas.UserRating).
                var users = new JObject();
                // User i gets 11 - i wins and i % 2 draws. These pair with the ratings expected at
                // 425; for example user01 has 10 wins and 1 draw and is rated 105.
                for (int i = 0; i < 11; i++)
                    users["user" + i.ToString("00")] = new JObject { ["metadata"] = new JObject { ["wins"] = 11 - i, ["defeats"] = 0, ["draws"] = i % 2, ["username"] = "User" + i.ToString("00") } };
                game.Write("firebase-database.json", new JObject { ["users"] = users }.ToString());

                var output = game.Run("Map", "wait 1", "screen", "click NearUsersButton", "screen");
                var top = Game.After(output, "screen");
                // The new player has no results, so every profile value reads 0. The top list
                // holds only the first ten users, User00 to User09.
                Assert.Equal(new[] { "Player" }, Texts(top, "UserName"));
                Assert.Contains("UserRating: Rating: 0", top);
                Assert.Contains("Wins: Wins: 0", top);
                Assert.Contains("Defeats: Defeats: 0", top);
                Assert.Contains("Draws: Draws: 0", top);
                Assert.Equal(Enumerable.Range(0, 10).Select(i => "User" + i.ToString("00")), Texts(top, "Name"));
                Assert.Equal(new[] { "110", "105", "90", "85", "70", "65", "50", "45", "30", "25" }, Texts(top, "Rating"));
                Assert.Equal(Enumerable.Range(1, 10).Select(i => i.ToString()), Texts(top, "Number"));

                var near = Game.After(output, "screen", 2);
                // Eleven users rank ahead of the player, so the player is 12th. The near list
                // shows ranks 8 to 12: the four users just above, then the player.
                Assert.Equal(new[] { "User07", "User08", "User09", "User10", "Player" }, Texts(near, "Name"));
                Assert.Equal(new[] { "8", "9", "10", "11", "12" }, Texts(near, "Number"));
                Assert.Contains("TopUsersButton [button]", near);
            }
        }

        /// <summary>Runs in the test's own process to change other users on the server: the near list follows the user's
        /// current rank only, not a rank the user had before.</summary>
        [Fact]
        public void Job22_TheNearListFollowsOnlyTheCurrentRank()
        {
            // Loading the Map in-process and running 1 s signs the user in, so
            // FirebaseUsersManager.Instance has a Current user.
            Host.Scenes.Register();
            SceneManager.LoadScene("Map");
            Host.Program.Run(1);
            var users = FirebaseDatabase.DefaultInstance.GetReferenceFromUrl(FirebaseConstants.GetUsersReferenceURL());
            // Overwrites a user's whole metadata with the given wins and no defeats or draws; the
            // uid doubles as the username.
            void Wins(string uid, int wins) => users.Child(uid + "/metadata").SetRawJsonValueAsync(new JObject { ["wins"] = wins, ["defeats"] = 0, ["draws"] = 0, ["username"] = uid }.ToString());
            var manager = FirebaseUsersManager.Instance;
            for (int i = 0; i < 11; i++) Wins("user" + i.ToString("00"), 11 - i);
            Wins(manager.Current.uid, 0);
            Host.Program.Run(0.2f);             // the user is last (rank 11)
            Wins(manager.Current.uid, 20);
            Host.Program.Run(0.2f);             // and now first
            Wins("user09", 1);                  // a change among the ranks near the old one
            Host.Program.Run(0.2f);
            // Now first, the user sees itself followed by the next five ranks. The change to
            // user09, near the old last place, did not pull the list back there.
            Assert.Equal(new[] { manager.Current.uid, "user00", "user01", "user02", "user03", "user04" }, manager.nearUsers.Select(u => u.uid));
        }
    }
}
