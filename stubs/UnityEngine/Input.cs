// Stand-in for UnityEngine.Input: answers from the device stand-in (InputFeed), sampled once a frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static HashSet<KeyCode> cur = new HashSet<KeyCode>(), prev = new HashSet<KeyCode>();
        static float mouseX, mouseY, scroll;

        public static bool GetKey(KeyCode key) => cur.Contains(key);
        public static bool GetKeyDown(KeyCode key) => cur.Contains(key) && !prev.Contains(key);
        public static bool GetKeyUp(KeyCode key) => !cur.Contains(key) && prev.Contains(key);
        public static bool anyKeyDown { get { foreach (KeyCode k in cur) if (!prev.Contains(k)) return true; return false; } }
        public static Vector3 mousePosition => InputFeed.mousePosition;
        public static string inputString => InputFeed.inputString;

        public static float GetAxis(string axisName)
        {
            switch (axisName)
            {
                case "Mouse X": return mouseX;
                case "Mouse Y": return mouseY;
                case "Mouse ScrollWheel": return scroll;
                // Horizontal and Vertical give the raw key state at once, with no smoothing, and
                // holding D with RightArrow gives 2. Unity smooths GetAxis and keeps each axis
                // within -1 to 1.
                case "Horizontal": return Pair(KeyCode.D, KeyCode.A) + Pair(KeyCode.RightArrow, KeyCode.LeftArrow);
                case "Vertical": return Pair(KeyCode.W, KeyCode.S) + Pair(KeyCode.UpArrow, KeyCode.DownArrow);
                default: throw new System.ArgumentException("Input Axis " + axisName + " is not setup.");
            }
        }
        static float Pair(KeyCode pos, KeyCode neg) => (GetKey(pos) ? 1 : 0) - (GetKey(neg) ? 1 : 0);

        public static bool GetButtonDown(string buttonName)
        {
            foreach (KeyCode k in ButtonKeys(buttonName)) if (GetKeyDown(k)) return true;
            return false;
        }
        static KeyCode[] ButtonKeys(string name)
        {
            switch (name)
            {
                case "Fire1": return new[] { KeyCode.Mouse0, KeyCode.LeftControl };
                case "Fire2": return new[] { KeyCode.Mouse1, KeyCode.LeftAlt };
                case "Fire3": return new[] { KeyCode.Mouse2, KeyCode.LeftShift };
                case "Jump": return new[] { KeyCode.Space };
                case "Submit": return new[] { KeyCode.Return, KeyCode.KeypadEnter };
                case "Cancel": return new[] { KeyCode.Escape };
                default: throw new System.ArgumentException("Input Button " + name + " is not setup.");
            }
        }

        internal static void BeginFrame()
        {
            prev = cur;
            cur = new HashSet<KeyCode>(InputFeed.held);
            cur.UnionWith(InputFeed.pressed);
            InputFeed.pressed.Clear();
            mouseX = InputFeed.dx; mouseY = InputFeed.dy; scroll = InputFeed.scroll;
            InputFeed.dx = InputFeed.dy = InputFeed.scroll = 0;
            InputFeed.inputString = InputFeed.typed; InputFeed.typed = "";
        }

        internal static void Reset() { cur.Clear(); prev.Clear(); mouseX = mouseY = scroll = 0; }
    }
}
