// Battle: set-up (job 6), waves (job 7), creeps and lives (job 8), pause and quit (job 12); each started from the Map as a player would.
using System.Text.RegularExpressions;
using TDCore;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Most tests run the game from the Map scene with a list of text commands and read its printed
    /// output back; one builds its objects in the test's own process instead.
    /// </summary>
    public class BattleTests
    {
        /// <summary>
        /// Every command list built by Play begins with these, so a test's own commands run 1.5 s
        /// after Level1 is started.
        /// </summary>
        static readonly string[] StartLevel1 = { "click Level1", "click ButtonStart", "wait 1.5" };

        /// <summary>
        /// The prefix goes first, then the test's commands: Play("screen") gives four commands, the
        /// last being screen.
        /// </summary>
        static string[] Play(params string[] commands)
        {
            var all = new string[StartLevel1.Length + commands.Length];
            StartLevel1.CopyTo(all, 0);
            commands.CopyTo(all, StartLevel1.Length);
            return all;
        }

        /// <summary>
        /// Reads the number on the first line that starts with the name and a colon, in multiline
        /// mode so ^ matches at each line start: "Build: 100" gives 100. With no such line the
        /// group is empty and int.Parse throws, failing the test.
        /// </summary>
        static int Value(string screen, string name) { return int.Parse(Regex.Match(screen, "^" + name + @": (\d+)", RegexOptions.Multiline).Groups[1].Value); }

        [Fact]
        public void StartingALevelHostsTheBattleAndGivesTheStartingResources()
        {
            using (var game = new Game())
            {
                var output = game.Run("Map", Play("screen"));
                Assert.Contains("Network Started", output);
                Assert.Contains("spawned as TeamA", output);
                var hud = Game.After(output, "screen");
                Assert.Contains("Build: 100", hud);   // LevelsInfo: Level1's initial resources
                Assert.Contains("Heart: 10", hud);
                Assert.Contains("PauseButton [button]", hud);
            }
        }

        [Fact]
        public void WavesStartEarlyForARewardOrByThemselves()
        {
            using (var game = new Game())
            {
                // Screens are taken at the first countdown, 4 s later after it ran out, 1.5 s
                // after that at the next countdown, just after the early click, and 4 s later.
                var output = game.Run("Map", Play("screen", "wait 4", "screen", "wait 1.5", "screen", "click WaveButton(Clone)", "wait 0.1", "screen", "wait 4", "screen"));
                var countdown = Game.After(output, "screen");
                Assert.Contains("WaveButton(Clone) [button]", countdown);
                var firstWave = Game.After(output, "screen", 2);      // the first countdown ran out: its wave started by itself
                Assert.DoesNotContain("WaveButton", firstWave);
                Assert.True(Value(firstWave, "Time") < Value(countdown, "Time"));
                var secondCountdown = Game.After(output, "screen", 3);
                Assert.Contains("WaveButton(Clone) [button]", secondCountdown);
                // A wave that starts by itself adds nothing to Build, which is still the starting
                // 100.
                Assert.Equal(100, Value(secondCountdown, "Build"));
                var early = Game.After(output, "screen", 4);         // called early: most of the early-start reward (10)
                Assert.InRange(Value(early, "Build"), 106, 110);
                Assert.True(Value(early, "Time") < Value(secondCountdown, "Time"));
                Assert.True(Value(Game.After(output, "screen", 5), "Heart") < 10);   // the creeps walked their path
            }
        }

        [Fact]
        public void EachCreepAtThePathsEndTakesAHeartAndNoHeartsLoses()
        {
            using (var game = new Game())
            {
                // Both waves are called early, each followed by 2.5 s; the third screen, 4 s
                // later, shows the defeat, and MenuButton then leads back to the map.
                var output = game.Run("Map", Play("click WaveButton(Clone)", "wait 2.5", "screen", "click WaveButton(Clone)", "wait 2.5", "screen",
                    "wait 4", "screen", "click MenuButton", "wait 1", "screen"));
                Assert.Contains("Heart: 10", Game.After(output, "screen"));
                Assert.Contains("Heart: 6", Game.After(output, "screen", 2));     // the first wave's 4 creeps are through
                var lost = Game.After(output, "screen", 3);
                Assert.Contains("Heart: 0", lost);
                Assert.Contains("Title: Defeat", lost);
                var map = Game.After(output, "screen", 4);
                // A lost level earns no stars and leaves the next level locked.
                Assert.Contains("Level1 [animator Stars=0 LastPassed=False]", map);
                Assert.Contains("Level2 [button disabled]", map);
            }
        }

        /// <summary>Turns, points and repeats show nothing the host prints, so this one runs the debug scene's battle in the test's own process.</summary>
        [Fact]
        public void UnitsTurnAtTheirAgentsSpeedPathsWithoutPointsGiveTheirDefaultAndRepeatsCountAgainWhenReused()
        {
            RestTests.StartDebugSceneHere();
            foreach (var type in new[] { typeof(Move), typeof(MoveVehicle) })
            {
                var move = (Move)new GameObject(type.Name).AddComponent(type);   // its agent turns 120 degrees a second
                move.MoveTo(new Vector3(5, 0, 0));                               // a quarter turn to its right
                Host.Program.Step();
                // At 120 degrees a second, a yaw of 1 to 10 degrees after one step holds for a
                // step between 1/120 s and 1/12 s: a turn begun but not finished.
                Assert.InRange(move.transform.eulerAngles.y, 1, 10);
            }

            var path = new GameObject("Path").AddComponent<TDCore.Path>();   // no points: the segment from (-1, 0, 0) to (1, 0, 0)
            Assert.Equal(Vector3.right, path.Finish);
            path.Points.Clear();
            // Clearing the points still leaves the default segment, whose first point is (-1, 0,
            // 0).
            Assert.Equal(Vector3.left, path[0]);
            Assert.Equal(-1, path.CreateNearest(new Vector3(0, 0, 3), 1));   // farther than the threshold
            // The point (0, 0, 0.5) is 0.5 from the segment, within the threshold of 1, and gives
            // 1 where the farther point gave -1.
            Assert.Equal(1, path.CreateNearest(new Vector3(0, 0, 0.5f), 1));

            var action = new GameObject("Unit").AddComponent<Counted>();
            var repeat = action.gameObject.AddComponent<Repeat>();
            repeat.period = 0.1f;
            repeat.times = 2;               // twice, 0.1 s apart
            for (int i = 0; i < 2; i++)     // and again when the unit is reused, as a pooled one is
            {
                // Disabling then enabling the component restarts it; each 0.5 s run leaves room
                // for both executions 0.1 s apart.
                repeat.enabled = false;
                repeat.enabled = true;
                Host.Program.Run(0.5f);
            }
            // Two rounds of two executions give 4; a count of 2 would mean the re-enabled
            // component did not run again.
            Assert.Equal(4, action.count);
        }

        /// <summary>
        /// Counts each call of Execute, which always returns true.
        /// </summary>
        class Counted : Executable { public int count; protected override bool Execute(Health unitHealth) { count++; return true; } }

        [Fact]
        public void PauseStopsTheBattleAndQuitReturnsToTheMap()
        {
            using (var game = new Game())
            {
                // The pause comes 1 s into the first wave; the dialog answers are No, which keeps
                // the battle, then Ok, which leaves it.
                var output = game.Run("Map", Play("click WaveButton(Clone)", "wait 1", "click PauseButton", "wait 0.1", "screen", "wait 4", "screen",
                    "click ResumeButton", "wait 3.5", "screen", "click PauseButton", "click QuitButton", "screen", "click ButtonNo", "wait 0.1", "screen",
                    "click QuitButton", "click ButtonOk", "wait 1", "screen"));
                var paused = Game.After(output, "screen");
                Assert.Contains("ResumeButton [button]", paused);
                var later = Game.After(output, "screen", 2);        // the creeps would have reached the end by now
                Assert.Contains("Heart: 10", later);
                // Time is unchanged across 4 s of pause, so the battle clock stopped.
                Assert.Equal(Value(paused, "Time"), Value(later, "Time"));
                var resumed = Game.After(output, "screen", 3);
                Assert.True(Value(resumed, "Heart") < 10);
                Assert.DoesNotContain("ResumeButton", resumed);
                var confirm = Game.After(output, "screen", 4);
                Assert.Contains("Title: Quit the level?", confirm);
                Assert.Contains("ButtonOk [button]", confirm);
                var kept = Game.After(output, "screen", 5);
                Assert.DoesNotContain("ButtonOk", kept);
                Assert.Contains("Heart:", kept);
                var map = Game.After(output, "screen", 6);
                Assert.Contains("Level1 [button]", map);
                Assert.DoesNotContain("Heart:", map);
            }
        }
    }
}
