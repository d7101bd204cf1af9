// The start: plays the Unity player's part. Registers the scenes (built in code), loads the first one,
// runs frames and reads the player's commands from standard input.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Program keeps one process-wide simulated clock in s_Simulated, so every caller of Step or
    /// Run, including the Pointer helpers, advances the same timeline.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Every frame advances the engine by this fixed 0.02 seconds, so one simulated second is
        /// 50 frames; Run converts seconds to frames with it.
        /// </summary>
        public const float FrameTime = 0.02f;

        /// <summary>
        /// The first argument names the starting scene, defaulting to Map. After a 0.1 second
        /// warm-up (5 frames), each input line is run as a command until quit or end of input. The
        /// process then exits with 0, or with 1 if the first load returns null.
        /// </summary>
        public static int Main(string[] args)
        {
            // Both the current thread and any new threads get the invariant culture, so command
            // numbers parse with '.' and printed vectors use it too.
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            Console.OutputEncoding = Encoding.UTF8;
            // Scenes must be registered before LoadSceneAsync can find the first one by name.
            Scenes.Register();
            string first = args.Length > 0 ? args[0] : "Map";
            if (UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(first) == null) return 1;
            Run(0.1f);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (!Command(line.Trim())) break;
                // Flushing after each command lets a process reading standard output see each
                // command's output before it sends the next line.
                Console.Out.Flush();
            }
            Engine.Quit();
            Console.Out.Flush();
            return 0;
        }

        /// <summary>Runs frames for that many seconds (unscaled, so a paused game still runs its frames).</summary>
        public static void Run(float seconds)
        {
            // The 1e-4 margin absorbs float drift from adding 0.02 repeatedly. For Run(0.1), t
            // reaches about 0.1 after 5 steps and stops instead of running a sixth. Run(0) runs no
            // frame.
            for (float t = 0; t < seconds - 1e-4f; t += FrameTime) Step();
        }

        static readonly System.Diagnostics.Stopwatch s_Clock = System.Diagnostics.Stopwatch.StartNew();
        static double s_Simulated;

        /// <summary>One frame; frames keep pace with the wall clock, as on a device (the code reads DateTime.Now too).</summary>
        public static void Step()
        {
            Engine.Frame(FrameTime);
            s_Simulated += FrameTime;
            // A positive value means the simulation is ahead of the wall clock. For example, after
            // 50 frames (1.0 s) with 0.7 s elapsed, the thread sleeps 0.3 s.
            var ahead = s_Simulated - s_Clock.Elapsed.TotalSeconds;
            if (ahead > 0.001) System.Threading.Thread.Sleep(TimeSpan.FromSeconds(ahead));
            else if (ahead < 0) s_Simulated -= ahead; // behind (start-up, a slow frame): no catching up, so `wait N` lasts N seconds of the wall clock too
        }

        static bool Command(string line)
        {
            // A blank or all-space line gives no words; it is neither echoed nor treated as quit.
            var a = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (a.Length == 0) return true;
            // Echoing the command marks where its output starts in the transcript.
            Console.WriteLine("> " + line);
            // Reads word i as a float; a missing or non-numeric word throws out of Command.
            Func<int, float> f = i => float.Parse(a[i], CultureInfo.InvariantCulture);
            switch (a[0])
            {
                case "quit": return false;
                case "wait": Run(f(1)); break;
                case "screen": Console.Write(Screen()); break;
                // Everything after the first space is the name, so names may contain spaces.
                case "click": Click(line.Substring(line.IndexOf(' ') + 1).Trim()); break;
                case "tap": Pointer.Tap(new Vector3(f(1), 0, f(2))); break;
                case "drag": Pointer.Drag(new Vector3(f(1), 0, f(2)), new Vector3(f(3), 0, f(4))); break;
                case "pinch":
                    // pinch cx cz d0 d1 puts two fingers d0 apart on a line along x through the
                    // centre, then moves them d1 apart. For example, pinch 0 0 4 2 moves the
                    // fingers from x=-2 and 2 to x=-1 and 1.
                    Vector3 centre = new Vector3(f(1), 0, f(2)), from = new Vector3(f(3) / 2, 0, 0), to = new Vector3(f(4) / 2, 0, 0);
                    Pointer.Pinch(centre - from, centre + from, centre - to, centre + to);
                    if (Camera.main != null) Console.WriteLine("Camera: " + Camera.main.transform.position);
                    break;
                case "online":
                    // Only the word off makes the network unreachable; any other word makes it
                    // reachable. One frame then runs so the game notices the change.
                    Application.internetReachability = a[1] == "off" ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
                    Run(FrameTime);
                    break;
                // Key names are matched to KeyCode ignoring case.
                case "key": Pointer.Key((KeyCode)Enum.Parse(typeof(KeyCode), a[1], true)); break;
                default: Console.WriteLine("Unknown command: " + a[0]); break;
            }
            return true;
        }

        static void Click(string name)
        {
            // NAME#N: the N-th active one of that name (copies of a prefab share their name).
            int hash = name.LastIndexOf('#'), n;
            // With no '#', a leading '#', or a non-integer suffix, the whole text is the name and
            // n is 1. For example, Buy#2 becomes name Buy with n=2.
            if (hash <= 0 || !int.TryParse(name.Substring(hash + 1), out n)) n = 1; else name = name.Substring(0, hash);
            var target = Engine.FindObjects(typeof(Selectable), false).Cast<Selectable>()
                .Where(s => s.name == name && (s is Button || s is Toggle)).ToList();
            // Only active, enabled matches are counted, so inactive copies of a prefab do not
            // shift the numbering. An n below 1 skips nothing and picks the first match.
            var sel = target.Where(s => s.isActiveAndEnabled).Skip(n - 1).FirstOrDefault();
            if (sel == null) { Console.WriteLine("click: no active button or toggle named " + name); return; }
            // A control that exists but is not interactable is reported and not pressed.
            if (!sel.IsInteractable()) { Console.WriteLine("click: " + name + " is not interactable"); return; }
            Pointer.PressUI(sel);
        }

        /// <summary>The active UI, in hierarchy order.</summary>
        public static string Screen()
        {
            var sb = new StringBuilder();
            // The DontDestroy scene is listed after the loaded scenes. ToList takes a snapshot of
            // the scenes and of each scene's roots.
            foreach (var scene in UnityEngine.Scenes.s_Loaded.Concat(new[] { UnityEngine.Scenes.s_DontDestroy }).ToList())
                foreach (var root in scene.roots.ToList())
                    foreach (var go in Engine.Subtree(root.gameObject))
                    {
                        // activeInHierarchy is false under an inactive parent, so a hidden panel's
                        // whole subtree is left out.
                        if (!go.activeInHierarchy) continue;
                        foreach (var c in go.GetComponents<Behaviour>())
                        {
                            if (!c.enabled) continue;
                            // Each enabled component adds at most one line, so an object with,
                            // say, a Text and a Button gives two lines. Animators are listed only
                            // on UI objects that have parameters; Int parameters are read as
                            // integers, and every other parameter type is read through GetBool.
                            if (c is Text t) sb.AppendLine(go.name + ": " + t.text);
                            else if (c is Toggle tg) sb.AppendLine(go.name + " [toggle" + (tg.IsInteractable() ? "" : " disabled") + (tg.isOn ? " on" : " off") + "]");
                            else if (c is Button b) sb.AppendLine(go.name + " [button" + (b.IsInteractable() ? "" : " disabled") + "]");
                            else if (c is Slider s) sb.AppendLine(go.name + " [slider " + s.value.ToString("0.##", CultureInfo.InvariantCulture) + "]");
                            else if (c is Image im && im.sprite != null) sb.AppendLine(go.name + " [image " + im.sprite.name + "]");
                            else if (c is Animator an && go.transform is RectTransform && an.parameterCount > 0)
                                sb.AppendLine(go.name + " [animator " + string.Join(" ", an.parameters.Select(p => p.name + "=" + (p.type == AnimatorControllerParameterType.Int ? an.GetInteger(p.name).ToString() : an.GetBool(p.name).ToString()))) + "]");
                        }
                    }
            return sb.ToString();
        }
    }
}
