// Stand-in for Unity's UnityEngine.Input (with Touch, TouchPhase, KeyCode): touches, mouse and keys fed by the host through internal methods, per-frame states cleared at the end of each frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public enum TouchType { Direct, Indirect, Stylus }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 rawPosition { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
        public TouchType type { get; set; }
        public float pressure { get; set; }
    }

    public static class Input
    {
        static readonly List<Touch> s_Touches = new List<Touch>();
        static readonly HashSet<int> s_EndNextFrame = new HashSet<int>();
        static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>(), s_Down = new HashSet<KeyCode>(), s_Up = new HashSet<KeyCode>(), s_ReleaseNextFrame = new HashSet<KeyCode>();
        static Vector3 s_Mouse;
        static readonly bool[] s_MouseHeld = new bool[3], s_MouseDown = new bool[3], s_MouseUp = new bool[3], s_MouseUpNextFrame = new bool[3];

        static Input() { Engine.EndOfFrame += EndFrame; }

        /// <summary>As in Unity, the first touch also drives the mouse (position and button 0).</summary>
        public static bool simulateMouseWithTouches = true;
        public static int touchCount { get { return s_Touches.Count; } }
        public static Touch[] touches { get { return s_Touches.ToArray(); } }
        public static Touch GetTouch(int index) { return s_Touches[index]; }

        static bool Sim { get { return simulateMouseWithTouches && s_Touches.Count > 0; } }
        public static Vector3 mousePosition { get { return Sim ? (Vector3)s_Touches[0].position : s_Mouse; } }
        /// <summary>
        /// Apart from the touch simulation, buttons read as up: no method here ever sets
        /// s_MouseHeld, s_MouseDown or s_MouseUpNextFrame to true, unlike Unity, which reports the
        /// real mouse.
        /// </summary>
        public static bool GetMouseButton(int button) { return s_MouseHeld[button] || button == 0 && Sim && s_Touches[0].phase != TouchPhase.Ended && s_Touches[0].phase != TouchPhase.Canceled; }
        public static bool GetMouseButtonDown(int button) { return s_MouseDown[button] || button == 0 && Sim && s_Touches[0].phase == TouchPhase.Began; }
        public static bool GetMouseButtonUp(int button) { return s_MouseUp[button] || button == 0 && Sim && (s_Touches[0].phase == TouchPhase.Ended || s_Touches[0].phase == TouchPhase.Canceled); }
        /// <summary>
        /// Only keys given to PressKey count, so GetKey(KeyCode.Mouse0) is not tied to the mouse
        /// here, unlike Unity.
        /// </summary>
        public static bool GetKey(KeyCode key) { return s_Held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return s_Up.Contains(key); }

        // ---- fed by the host ----

        /// <summary>A finger goes down (phase Began this frame).</summary>
        internal static void TouchDown(int fingerId, Vector2 position)
        {
            s_Touches.RemoveAll(t => t.fingerId == fingerId);
            // tapCount is always 1 here; Unity counts quick successive taps.
            s_Touches.Add(new Touch { fingerId = fingerId, position = position, rawPosition = position, tapCount = 1, phase = TouchPhase.Began, pressure = 1f, deltaTime = Time.deltaTime });
        }

        /// <summary>A finger moves (phase Moved, or still Began if it went down this frame).</summary>
        internal static void TouchMove(int fingerId, Vector2 position)
        {
            int i = s_Touches.FindIndex(t => t.fingerId == fingerId);
            if (i < 0) return;
            var t2 = s_Touches[i];
            t2.deltaPosition += position - t2.position;
            t2.position = position;
            if (t2.phase != TouchPhase.Began) t2.phase = TouchPhase.Moved;
            s_Touches[i] = t2;
        }

        /// <summary>A finger lifts (phase Ended; deferred to the next frame if it went down this frame).</summary>
        internal static void TouchUp(int fingerId)
        {
            int i = s_Touches.FindIndex(t => t.fingerId == fingerId);
            if (i < 0) return;
            if (s_Touches[i].phase == TouchPhase.Began) { s_EndNextFrame.Add(fingerId); return; }
            var t2 = s_Touches[i]; t2.phase = TouchPhase.Ended; s_Touches[i] = t2;
        }


        /// <summary>The key is down for this frame (GetKeyDown, GetKey) and released the next (GetKeyUp).</summary>
        internal static void PressKey(KeyCode key)
        {
            if (s_Held.Add(key)) s_Down.Add(key);
            s_ReleaseNextFrame.Add(key);
        }


        /// <summary>Run by the engine after each frame (Engine.EndOfFrame): drops ended touches, turns Began/Moved into Stationary, clears Down/Up flags and applies deferred releases.</summary>
        internal static void EndFrame()
        {
            for (int i = s_Touches.Count - 1; i >= 0; i--)
            {
                var t = s_Touches[i];
                if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled)
                {
                    if (i == 0 && simulateMouseWithTouches) s_Mouse = t.position;
                    s_Touches.RemoveAt(i);
                    continue;
                }
                t.phase = s_EndNextFrame.Remove(t.fingerId) ? TouchPhase.Ended : TouchPhase.Stationary;
                t.deltaPosition = Vector2.zero;
                s_Touches[i] = t;
            }
            s_Down.Clear(); s_Up.Clear();
            foreach (var k in s_ReleaseNextFrame) if (s_Held.Remove(k)) s_Up.Add(k);
            s_ReleaseNextFrame.Clear();
            for (int b = 0; b < 3; b++)
            {
                s_MouseDown[b] = s_MouseUp[b] = false;
                if (s_MouseUpNextFrame[b]) { s_MouseUpNextFrame[b] = s_MouseHeld[b] = false; s_MouseUp[b] = true; }
            }
        }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Exclaim = 33, DoubleQuote = 34, Hash = 35, Dollar = 36, Percent = 37, Ampersand = 38, Quote = 39, LeftParen = 40, RightParen = 41,
        Asterisk = 42, Plus = 43, Comma = 44, Minus = 45, Period = 46, Slash = 47,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Colon = 58, Semicolon = 59, Less = 60, Equals = 61, Greater = 62, Question = 63, At = 64,
        LeftBracket = 91, Backslash = 92, RightBracket = 93, Caret = 94, Underscore = 95, BackQuote = 96,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        LeftCurlyBracket = 123, Pipe = 124, RightCurlyBracket = 125, Tilde = 126, Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadPeriod = 266, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15,
        Numlock = 300, CapsLock, ScrollLock, RightShift, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt, RightCommand, LeftCommand,
        LeftWindows = 311, RightWindows, AltGr, Help = 315, Print, SysReq, Break, Menu,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
        JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3,
    }
}
