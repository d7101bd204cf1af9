// The player's fingers and keyboard: turns the host's tap, drag, pinch, click and key commands into Input and EventSystem state.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    public static class Pointer
    {
        static Vector2 ToScreen(Vector3 world)
        {
            var cam = Camera.main;
            if (cam == null) return new Vector2(UnityEngine.Screen.width / 2f, UnityEngine.Screen.height / 2f);
            return cam.WorldToScreenPoint(world);
        }

        /// <summary>A finger down and up on a UI control: the EventSystem sees the pointer over it and the control is pressed.</summary>
        public static void PressUI(Selectable target)
        {
            var pos = new Vector2(UnityEngine.Screen.width / 2f, UnityEngine.Screen.height / 2f);
            EventSystem.pointerOverUI = true;
            if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(target.gameObject);
            Input.TouchDown(0, pos);
            Program.Step();
            Input.TouchUp(0);
            target.Press();
            Program.Step();
            EventSystem.pointerOverUI = false;
            Program.Step();
        }

        public static void Tap(Vector3 world)
        {
            Input.TouchDown(0, ToScreen(world));
            Program.Step();
            Input.TouchUp(0);
            Program.Step();
            Program.Step();
        }

        public static void Drag(Vector3 from, Vector3 to)
        {
            Vector2 a = ToScreen(from), b = ToScreen(to);
            Input.TouchDown(0, a);
            Program.Step();
            const int steps = 10;
            for (int i = 1; i <= steps; i++)
            {
                Input.TouchMove(0, Vector2.Lerp(a, b, i / (float)steps));
                Program.Step();
            }
            Input.TouchUp(0);
            Program.Step();
            Program.Step();
        }

        /// <summary>Two fingers down at a0 and b0, moved together to a1 and b1, lifted.</summary>
        public static void Pinch(Vector3 a0, Vector3 b0, Vector3 a1, Vector3 b1)
        {
            Vector2 sa = ToScreen(a0), sb = ToScreen(b0), ea = ToScreen(a1), eb = ToScreen(b1);
            Input.TouchDown(0, sa);
            Input.TouchDown(1, sb);
            Program.Step();
            const int steps = 10;
            for (int i = 1; i <= steps; i++)
            {
                Input.TouchMove(0, Vector2.Lerp(sa, ea, i / (float)steps));
                Input.TouchMove(1, Vector2.Lerp(sb, eb, i / (float)steps));
                Program.Step();
            }
            Input.TouchUp(0);
            Input.TouchUp(1);
            Program.Step();
            Program.Step();
        }

        public static void Key(KeyCode key)
        {
            Input.PressKey(key);
            Program.Step();
            Program.Step();
        }
    }
}
