// Engine host API (no engine counterpart): the device stand-in the start feeds; Input reads it each frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class InputFeed
    {
        internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), pressed = new HashSet<KeyCode>();
        internal static float dx, dy, scroll;
        internal static string typed = "", inputString = "";
        internal static Vector3 mousePosition;

        public static void Hold(KeyCode key) => held.Add(key);
        public static void Release(KeyCode key) => held.Remove(key);
        /// <summary>Down for the next frame, up the frame after.</summary>
        public static void Press(KeyCode key) => pressed.Add(key);
        public static void MoveMouse(float deltaX, float deltaY) { dx += deltaX; dy += deltaY; }
        public static void Scroll(float amount) => scroll += amount;
        public static void Type(string text) => typed += text;

        internal static void Reset()
        {
            held.Clear(); pressed.Clear(); dx = dy = scroll = 0; typed = inputString = ""; mousePosition = Vector3.zero;
            Input.Reset();
        }
    }
}
