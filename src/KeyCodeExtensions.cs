/*
 * Turns a Unity KeyCode into a short label for on-screen key hints.
 */
using UnityEngine;

public static class KeyCodeExtensions
{
    /// <summary>
    /// A short label for a key, e.g. "1" for Alpha1, "LShift" for LeftShift, "LMB" for Mouse0.
    /// </summary>
    public static string ToShortString(this KeyCode key)
    {
        switch (key)
        {
            case KeyCode.None: return string.Empty;
            case KeyCode.Mouse0: return "LMB";
            case KeyCode.Mouse1: return "RMB";
            case KeyCode.Mouse2: return "MMB";
            case KeyCode.Escape: return "Esc";
            case KeyCode.Return: return "Enter";
            case KeyCode.Backspace: return "Back";
            case KeyCode.Delete: return "Del";
        }

        // Other keys fall back to the enum name with a prefix shortened. For example Keypad5
        // becomes Num5 and RightControl becomes RCtrl. A name matching no prefix, such as Space,
        // is returned unchanged.
        string name = key.ToString();
        if (name.StartsWith("Alpha"))
            return name.Substring(5);
        if (name.StartsWith("Keypad"))
            return "Num" + name.Substring(6);
        // Any Left or Right key is shortened this way, so LeftArrow becomes LArrow.
        if (name.StartsWith("Left"))
            return "L" + name.Substring(4).Replace("Control", "Ctrl");
        if (name.StartsWith("Right"))
            return "R" + name.Substring(5).Replace("Control", "Ctrl");
        return name;
    }
}
