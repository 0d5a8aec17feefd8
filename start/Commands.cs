/*
 * Turns one typed line into an action on the running game and returns the text to print. Run
 * splits the line into words, skips blank lines and lines starting with '#', and hands the words
 * to Act, which returns text to print or null to ask Run for one frame afterwards. Objects are
 * named by slash paths, which Find resolves and PathOf writes back in a form Find accepts. Show
 * and Describe build text reports of the screen, HUD, inventory, other players and single objects.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The typed commands: the player's keyboard, mouse and pointer, waiting, and what the player sees.
/// Every command but show, find, wait, frames and quit runs one frame after acting.
/// </summary>
public static class Commands
{
    /// <summary>
    /// Numbers are parsed and printed with the invariant culture, so "0.5" reads the same whatever
    /// the machine's locale.
    /// </summary>
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

    public static string Run(string line)
    {
        // A null separator array splits on any whitespace, and RemoveEmptyEntries drops the gaps
        // left by repeated spaces.
        string[] w = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0 || w[0].StartsWith("#")) return "";
        try
        {
            string result = Act(w, line.Trim());
            // An empty string from Act prints nothing and adds no frame; the commands that run
            // frames themselves rely on this.
            if (result == null) { EngineHost.Frame(); return ""; }
            return result;
        }
        catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException || e is OverflowException)
        {
            // Bad arguments become an error line and no frame runs. A missing word gives
            // IndexOutOfRangeException, a bad number gives FormatException or OverflowException,
            // and an unknown key name gives ArgumentException.
            return "error: " + e.Message;
        }
        catch (Exception e)
        {
            // As the engine does with an exception in an event handler: logged, and the frame goes on.
            Debug.LogException(e);
            EngineHost.Frame();
            return "";
        }
    }

    // Returns null when the command wants the usual one frame after it.
    static string Act(string[] w, string line)
    {
        switch (w[0])
        {
            case "key":
                // Key names are parsed against KeyCode ignoring case, so "space" and "Space" name
                // the same key.
                KeyCode key = Key(w[2]);
                if (w[1] == "down") InputFeed.Hold(key);
                else if (w[1] == "up") InputFeed.Release(key);
                else return "error: key down|up <KeyCode>";
                return null;
            case "press": InputFeed.Press(Key(w[1])); return null;
            case "mouse": InputFeed.MoveMouse(Num(w[1]), Num(w[2])); return null;
            case "scroll": InputFeed.Scroll(Num(w[1])); return null;
            case "look": return Look(Path(w, line));
            // The pointer enters the object before the click, as a real mouse hovers first. The
            // result of entering is ignored, and only the click decides success.
            case "click": { GameObject go = Path(w, line); PointerFeed.Enter(go); return PointerFeed.Click(go) ? null : Fail("click", go); }
            case "enter": { GameObject go = Path(w, line); return PointerFeed.Enter(go) ? null : Fail("enter", go); }
            case "exit": { GameObject go = Path(w, line); return PointerFeed.Exit(go) ? null : Fail("exit", go); }
            case "down": { GameObject go = Path(w, line); return PointerFeed.Down(go, PointerEventData.InputButton.Left) ? null : Fail("down", go); }
            case "up": { GameObject go = Path(w, line); return PointerFeed.Up(go, PointerEventData.InputButton.Left) ? null : Fail("up", go); }
            case "rdown": { GameObject go = Path(w, line); return PointerFeed.Down(go, PointerEventData.InputButton.Right) ? null : Fail("rdown", go); }
            case "rup": { GameObject go = Path(w, line); return PointerFeed.Up(go, PointerEventData.InputButton.Right) ? null : Fail("rup", go); }
            case "type":
            {
                GameObject go = Find(w[1]);
                // The text is whatever follows the path word in the raw line, so its spacing is
                // kept. For "type Chat/Input hello  world" the path ends at index 15 and the text
                // is "hello  world".
                string text = line.Substring(line.IndexOf(w[1], line.IndexOf(' ')) + w[1].Length).Trim();
                if (!PointerFeed.Type(go, text)) return Fail("type", go);
                PointerFeed.Submit(go);
                return null;
            }
            case "set": return SetValue(Find(w[1]), w[2]);
            case "overlay":
                if (w[1] != "join") return "error: overlay join <steam id>";
                // The id must parse as a 64-bit unsigned number; anything else throws, and Run
                // reports the error.
                return Steamworks.SteamSettings.JoinFriend(new Steamworks.CSteamID(ulong.Parse(w[2], Inv))) ? null : "error: no game to join";
            // wait and frames advance the engine themselves and return an empty string, so Run
            // adds no further frame.
            case "wait": EngineHost.RunSeconds(Num(w[1])); return "";
            case "frames": EngineHost.RunFrames(int.Parse(w[1], Inv)); return "";
            case "quit": Application.Quit(); EngineHost.Frame(); return "";
            case "show": return Show();
            case "find": return Describe(Path(w, line));
            default: return "error: unknown command " + w[0];
        }
    }

    static KeyCode Key(string name) => (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
    static float Num(string s) => float.Parse(s, Inv);
    /// <summary>
    /// The path is everything after the first space, so it may contain spaces: "click Canvas/Pause
    /// Menu" looks up "Canvas/Pause Menu".
    /// </summary>
    static GameObject Path(string[] w, string line) => Find(line.Substring(line.IndexOf(' ') + 1).Trim());
    /// <summary>
    /// A null object means the path matched nothing; otherwise PointerFeed refused the action on
    /// the object it found.
    /// </summary>
    static string Fail(string what, GameObject go) => go == null ? "error: no such object" : "error: can't " + what + " " + PathOf(go);

    // ---- objects by path ----
    /// <summary>
    /// GameObject names joined by '/' from a root; "Name[i]" picks the i-th child of that name,
    /// and a clone matches without its "(Clone)". Active objects are preferred.
    /// </summary>
    public static GameObject Find(string path)
    {
        // Roots are objects without a parent. FindObjectsOfTypeAll also returns assets. A root
        // that is active itself but not active in the hierarchy belongs to no loaded scene, such
        // as a prefab asset, so it is dropped, while inactive scene roots stay.
        List<Transform> level = Resources.FindObjectsOfTypeAll<Transform>()
            .Where(t => t.parent == null && (t.gameObject.activeInHierarchy || !t.gameObject.activeSelf)).ToList();
        GameObject found = null;
        foreach (string part in path.Trim('/').Split('/'))
        {
            string name = part;
            int index = -1;
            // "Name[i]" is split at the last '[': "Slot[2]" gives the name "Slot" and index 2, and
            // a non-number between the brackets throws FormatException.
            if (part.EndsWith("]") && part.Contains("["))
            {
                name = part.Substring(0, part.LastIndexOf('['));
                index = int.Parse(part.Substring(name.Length + 1, part.Length - name.Length - 2), Inv);
            }
            List<Transform> matches = level.Where(t => t.name == name || t.name == name + "(Clone)").ToList();
            // Without an index, active matches are sorted first and the first is taken; OrderBy is
            // stable, so the earlier object wins among equals. With an index, the matches keep the
            // order in which they were found.
            if (index < 0) { matches = matches.OrderBy(t => t.gameObject.activeInHierarchy ? 0 : 1).ToList(); index = 0; }
            if (index >= matches.Count) return null;
            found = matches[index].gameObject;
            // The next part is looked for only among this object's direct children.
            level = found.transform.Cast<Transform>().ToList();
        }
        return found;
    }

    // The path Find takes back: "[i]" is added where siblings share the name.
    static string PathOf(GameObject go)
    {
        // Walks from the object up to its root, putting each name in front. An index is added only
        // where the parent has more than one child with that exact name; for example, the second
        // of two "Slot" children becomes "Slot[1]". A root never gets an index.
        string path = null;
        for (Transform t = go.transform; t != null; t = t.parent)
        {
            string part = t.name;
            if (t.parent != null)
            {
                List<Transform> same = t.parent.Cast<Transform>().Where(c => c.name == t.name).ToList();
                if (same.Count > 1) part += "[" + same.IndexOf(t) + "]";
            }
            path = path == null ? part : part + "/" + path;
        }
        return path;
    }

    static string Describe(GameObject go)
    {
        if (go == null) return "not found";
        // The report holds the path, then every component with disabled behaviours marked, the
        // world position, the direct children, and a value line only when Value finds something.
        StringBuilder sb = new StringBuilder(PathOf(go) + (go.activeInHierarchy ? "" : " (inactive)") + "\n  components:");
        foreach (Component c in go.GetComponents<Component>())
            sb.Append(" " + c.GetType().Name + (c is Behaviour b && !b.enabled ? "(disabled)" : ""));
        sb.Append("\n  position: " + go.transform.position + "\n  children:");
        foreach (Transform child in go.transform) sb.Append(" " + child.name + (child.gameObject.activeSelf ? "" : "(inactive)"));
        string value = Value(go);
        return sb + (value != "" ? "\n  value: " + value : "");
    }

    // ---- acting like the mouse ----
    // Turns the local player's body (yaw) and camera (pitch) to face the object, as mouse movement would.
    static string Look(GameObject target)
    {
        if (target == null) return "error: no such object";
        Network_Player player = ComponentManager<Network_Player>.Value;
        // When a body is found, it turns about the vertical axis and the camera pitches about its
        // own right axis. Without the player's look scripts, the main camera is turned directly.
        Transform body = player != null && player.PlayerScript != null && player.PlayerScript.mouseLookXScript != null ? player.PlayerScript.mouseLookXScript.transform : null;
        Transform cam = player != null && player.PlayerScript != null && player.PlayerScript.mouseLookYScript != null ? player.PlayerScript.mouseLookYScript.transform
            : Camera.main != null ? Camera.main.transform : null;
        if (cam == null) return "error: no camera";
        Vector3 dir = target.transform.position - cam.position;
        // A target at the camera's own position gives no direction, so nothing turns, but the
        // usual frame still runs.
        if (dir.sqrMagnitude < 1e-8f) return null;
        if (body != null)
        {
            Vector3 flatTo = new Vector3(dir.x, 0f, dir.z), flatFwd = new Vector3(body.forward.x, 0f, body.forward.z);
            // Yaw uses only the horizontal parts. When either is near zero, as for a target
            // straight above or below, the body keeps its heading.
            if (flatTo.sqrMagnitude > 1e-8f && flatFwd.sqrMagnitude > 1e-8f)
                body.rotation = Quaternion.AngleAxis(Vector3.SignedAngle(flatFwd, flatTo, Vector3.up), Vector3.up) * body.rotation;
            Vector3 right = cam.right;
            // Removing the part of dir along the camera's right axis leaves it in the plane the
            // camera pitches in, so turning about that axis lines the camera's forward up with the
            // target.
            Vector3 onPlane = dir - right * Vector3.Dot(dir, right);
            cam.rotation = Quaternion.AngleAxis(Vector3.SignedAngle(cam.forward, onPlane, right), right) * cam.rotation;
        }
        else cam.rotation = Quaternion.LookRotation(dir, Vector3.up);
        return null;
    }

    // Sets a slider, dropdown, toggle or input field the way dragging, choosing or typing would.
    static string SetValue(GameObject go, string value)
    {
        if (go == null) return "error: no such object";
        if (!PointerFeed.Reachable(go)) return "error: can't reach " + PathOf(go);
        // Each value is set through the component's property, which fires its onValueChanged as a
        // user change would. bool.Parse takes "true" or "false" in any case; anything else throws
        // FormatException, which Run reports.
        if (go.GetComponent<Slider>() is Slider slider) slider.value = Num(value);
        else if (go.GetComponent<Dropdown>() is Dropdown dropdown) dropdown.value = int.Parse(value, Inv);
        else if (go.GetComponent<Toggle>() is Toggle toggle) toggle.isOn = bool.Parse(value);
        else return "error: nothing to set on " + PathOf(go);
        return null;
    }

    static string Value(GameObject go)
    {
        // The first matching component decides the result: texts in quotes, a slider's number, a
        // dropdown's index with its option text when that index exists, a toggle's on or off, or a
        // button's non-empty child labels. Anything else gives an empty string.
        if (go.GetComponent<Text>() is Text text) return "\"" + text.text + "\"";
        if (go.GetComponent<TMPro.TMP_Text>() is TMPro.TMP_Text tmp) return "\"" + tmp.text + "\"";
        if (go.GetComponent<InputField>() is InputField field) return "\"" + field.text + "\"";
        if (go.GetComponent<Slider>() is Slider slider) return slider.value.ToString(Inv);
        if (go.GetComponent<Dropdown>() is Dropdown dropdown)
            return dropdown.value + (dropdown.value < dropdown.options.Count ? " (" + dropdown.options[dropdown.value].text + ")" : "");
        if (go.GetComponent<Toggle>() is Toggle toggle) return toggle.isOn ? "on" : "off";
        if (go.GetComponent<Button>() is Button button)
            return "button \"" + string.Join(" | ", go.GetComponentsInChildren<Text>().Select(t => t.text).Where(t => t != ""))
                + "\"" + (button.interactable ? "" : " (disabled)");
        return "";
    }

    // ---- what the player sees ----
    static string Show()
    {
        StringBuilder sb = new StringBuilder();
        sb.AppendLine("scene: " + SceneManager.GetActiveScene().name + (EngineHost.QuitRequested ? " (quit)" : ""));
        sb.AppendLine("menu: " + CanvasHelper.ActiveMenu);
        Settings settings = ComponentManager<Settings>.Value;
        // Open menu boxes are gathered without options boxes or Settings; Settings is added back
        // only while it reports itself open.
        List<GameObject> open = UnityEngine.Object.FindObjectsOfType<MenuBox>()
            .Where(b => b.IsOpen && !(b is OptionsMenuBox) && !(b is Settings)).Select(b => b.gameObject).ToList();
        if (settings != null && settings.IsOpen) open.Add(settings.gameObject);
        StartMenuScreen start = UnityEngine.Object.FindObjectOfType<StartMenuScreen>();
        // Widget lines follow only when the start screen or an open box exists, with the start
        // screen first.
        if (start != null || open.Count > 0)
        {
            sb.AppendLine("boxes: " + string.Join(", ", open.Select(g => g.name)));
            if (start != null) Widgets(start.gameObject, sb, true);
            foreach (GameObject box in open) Widgets(box, sb, false);
        }
        DisplayTextManager texts = ComponentManager<DisplayTextManager>.Value;
        // The display texts are read by reflection from a private list, taking each entry's own
        // text field and skipping null entries.
        if (texts != null) sb.AppendLine("texts: " + string.Join(" | ", ((System.Collections.IList)Prefabs.Field(texts, "displayTexts").GetValue(texts))
            .Cast<object>().Where(t => t != null).Select(t => Prefabs.Field(t, "text").GetValue(t))));
        // Each active notification prints its identifier followed by its non-empty child texts.
        List<string> notes = UnityEngine.Object.FindObjectsOfType<Notification>().Where(n => n.active)
            .Select(n => n.identifier + " " + string.Join(" ", n.GetComponentsInChildren<Text>().Select(t => t.text).Where(t => t != ""))).ToList();
        if (notes.Count > 0) sb.AppendLine("notifications: " + string.Join(" | ", notes));
        Network_Player player = ComponentManager<Network_Player>.Value;
        if (player != null)
        {
            PlayerStats stats = player.Stats;
            if (stats != null)
                sb.AppendLine(string.Format(Inv, "hud: health {0:0.#}/{1:0.#} hunger {2:0.#}/{3:0.#} thirst {4:0.#}/{5:0.#} oxygen {6:0.#}/{7:0.#}",
                    stats.stat_health.Value, stats.stat_health.Max, stats.stat_hunger.Value, stats.stat_hunger.Max,
                    stats.stat_thirst.Value, stats.stat_thirst.Max, stats.stat_oxygen.Value, stats.stat_oxygen.Max));
            PlayerInventory inventory = player.Inventory;
            if (inventory != null && inventory.hotbar != null)
            {
                int selected = inventory.hotbar.GetSelectedSlotIndex();
                // The first hotslotCount slots are the hotbar, with the selected one starred, as
                // in "*0:<name>x3 1:-". The inventory line numbers the remaining slots on from
                // hotslotCount and drops the empty ones, whose text ends in ":-".
                sb.AppendLine("hotbar: " + string.Join(" ", inventory.allSlots.Take(inventory.hotslotCount)
                    .Select((s, i) => (i == selected ? "*" : "") + i + ":" + Item(s))));
                sb.AppendLine("inventory: " + string.Join(" ", inventory.allSlots.Skip(inventory.hotslotCount)
                    .Select((s, i) => i + inventory.hotslotCount + ":" + Item(s)).Where(s => !s.EndsWith(":-"))));
            }
            Vector3 p = player.transform.position;
            sb.AppendLine(string.Format(Inv, "player: ({0:0.##}, {1:0.##}, {2:0.##})", p.x, p.y, p.z));
        }
        // Every Network_Player except the local one is listed with its Steam persona name and its
        // position to two decimals.
        List<string> others = UnityEngine.Object.FindObjectsOfType<Network_Player>().Where(o => o != player)
            .Select(o => Steamworks.SteamFriends.GetFriendPersonaName(o.steamID) + string.Format(Inv, " ({0:0.##}, {1:0.##}, {2:0.##})",
                o.transform.position.x, o.transform.position.y, o.transform.position.z)).ToList();
        if (others.Count > 0) sb.AppendLine("others: " + string.Join(" | ", others));
        return sb.ToString().TrimEnd();
    }

    static string Item(Slot slot) => slot == null || slot.IsEmpty ? "-" : slot.itemInstance.UniqueName + "x" + slot.itemInstance.Amount;

    // The texts, fields and buttons a box shows, by path ("start" lists only its own, not its boxes').
    static void Widgets(GameObject root, StringBuilder sb, bool skipBoxes)
    {
        // Inactive branches are skipped, and with skipBoxes set, nested MenuBox children are left
        // out because they are listed as boxes of their own. A control prints its value and its
        // children are not walked, so a button's label is not listed again. A plain non-empty Text
        // prints, and its children are still walked.
        void Walk(Transform t)
        {
            if (!t.gameObject.activeInHierarchy || (skipBoxes && t != root.transform && t.GetComponent<MenuBox>() != null)) return;
            if (t.GetComponent<Button>() != null || t.GetComponent<Slider>() != null || t.GetComponent<Dropdown>() != null
                || t.GetComponent<Toggle>() != null || t.GetComponent<InputField>() != null)
            { sb.AppendLine("  " + PathOf(t.gameObject) + " = " + Value(t.gameObject)); return; }
            if (t.GetComponent<Text>() is Text text && text.text != "") sb.AppendLine("  " + PathOf(t.gameObject) + " = \"" + text.text + "\"");
            foreach (Transform c in t) Walk(c);
        }
        Walk(root.transform);
    }
}
