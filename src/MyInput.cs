/*
 * Answers game-wide key queries by identifier, looking each one up in a static dictionary of
 * Keybinds and checking its main and alternate keys with Unity's Input. Every query returns false
 * or 0 while the pause menu is the active menu. An identifier missing from the dictionary is
 * logged and treated as not pressed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using UnityEngine.UI;


/// <summary>
/// Applies certain overrides for certain needs
/// </summary>
public class MyInput : MonoBehaviour
{
    /// <summary>
    /// A list with all possible keybinds in the game, with the identifier as key
    /// </summary>
    public static Dictionary<string, Keybind> Keybinds = new Dictionary<string, Keybind>();

    /// <summary>
    /// Only the pause menu blocks input; any other active menu leaves queries working.
    /// </summary>
    public static bool CanGetInput => CanvasHelper.ActiveMenu != MenuType.PauseMenu;

    public static bool GetButtonDown(string identifier)
    {
        if (!CanGetInput) return false;

        Keybind keybind = IdentifierToKeybind(identifier);

        if(keybind == null)
        {
            return false;
        }

        // A key set to None is skipped, so a keybind with no alternate key reacts to its main key
        // alone.
        return ((keybind.MainKey != KeyCode.None && Input.GetKeyDown(keybind.MainKey)) ||
                (keybind.AltKey != KeyCode.None && Input.GetKeyDown(keybind.AltKey)));
    }

    public static bool GetButtonUp(string identifier)
    {
        if (!CanGetInput) return false;

        Keybind keybind = IdentifierToKeybind(identifier);

        if (keybind == null)
        {
            return false;
        }

        return ((keybind.MainKey != KeyCode.None && Input.GetKeyUp(keybind.MainKey)) ||
                (keybind.AltKey != KeyCode.None && Input.GetKeyUp(keybind.AltKey)));
    }

    public static bool GetButton(string identifier)
    {
        if (!CanGetInput) return false;

        Keybind keybind = IdentifierToKeybind(identifier);

        if (keybind == null)
        {
            return false;
        }

        return ((keybind.MainKey != KeyCode.None && Input.GetKey(keybind.MainKey)) ||
                (keybind.AltKey != KeyCode.None && Input.GetKey(keybind.AltKey)));
    }

    public static float GetAxis(string identifier)
    {
        if (!CanGetInput) return 0f;

        Keybind keybind = IdentifierToKeybind(identifier);

        if (keybind == null)
        {
            return 0f;
        }

        // The main key gives 1 and the alternate key gives -1; when both are held the main key
        // wins and the result is 1.
        if (keybind.MainKey != KeyCode.None && Input.GetKey(keybind.MainKey))
        {
            return 1f;
        }
        else if (keybind.AltKey != KeyCode.None && Input.GetKey(keybind.AltKey))
        {
            return -1f;
        }
        else
        {
            return 0f;
        }
    }

    private static Keybind IdentifierToKeybind(string identifier)
    {
        Keybind keybind = null;

        try
        {
            // A missing identifier throws here; the catch logs it and returns null, which every
            // caller turns into false or 0.
            keybind = Keybinds[identifier];
        }
        catch (Exception e)
        {
            Debug.LogWarning("Can't find keybind with identifier [" + identifier + "]");
            Debug.LogError(e);
        }

        return keybind;
    }
}
