// Starts the program as a player would (a fresh process each time), feeds it commands and returns what it printed.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public sealed class Game : IDisposable
    {
        /// <summary>The save folder (persistentDataPath), fresh for each test.</summary>
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "td-test-" + Guid.NewGuid().ToString("N"));

        public Game() { Directory.CreateDirectory(Dir); }
        public void Dispose() { try { Directory.Delete(Dir, true); } catch (IOException) { } }

        /// <summary>Runs the program on the scene with the commands (then quit) and returns its output.</summary>
        public string Run(string scene, params string[] commands)
        {
            var psi = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Host.dll") + "\" " + scene)
            {
                RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false,
                WorkingDirectory = Dir,
            };
            psi.Environment["PERSISTENT_DATA_PATH"] = Dir;
            using (var p = Process.Start(psi))
            {
                var err = p.StandardError.ReadToEndAsync();
                var output = p.StandardOutput.ReadToEndAsync();
                foreach (var c in commands) p.StandardInput.WriteLine(c);
                p.StandardInput.WriteLine("quit");
                p.StandardInput.Close();
                if (!p.WaitForExit(600000)) { p.Kill(true); throw new TimeoutException("the program did not end"); }
                var text = output.Result + err.Result;
                Assert.True(p.ExitCode == 0, "exit code " + p.ExitCode + "\n" + text);
                return text;
            }
        }

        public string Save { get { return File.ReadAllText(Path.Combine(Dir, "slot.save")); } }
        public void Write(string name, string text) { File.WriteAllText(Path.Combine(Dir, name), text); }

        /// <summary>What the command printed, up to the next command (the n-th time it was given).</summary>
        public static string After(string output, string command, int n = 1)
        {
            var parts = Regex.Split(output, "^> ", RegexOptions.Multiline);
            var hits = parts.Where(x => x.StartsWith(command + "\n") || x.StartsWith(command + "\r\n") || x == command).ToList();
            Assert.True(hits.Count >= n, "no output for '" + command + "'\n" + output);
            var s = hits[n - 1];
            return s.Substring(Math.Min(s.Length, command.Length + 1));
        }
    }
}
