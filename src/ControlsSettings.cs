/*
 * Binds one row of the controls menu to a Keybind that has a main key and an alternate key.
 * Initialize stores the menu's colors and adds hover listeners to each key button's EventTrigger.
 * Set or SetDefaultKeys then supplies the Keybind and writes its keys into the labels. Clicking a
 * key starts a coroutine that waits for the next key press and stores it in the Keybind. Keybind
 * itself is a serializable pair of keys tagged with an identifier, written and read by entry name.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class KeybindInterface : MonoBehaviour
{
    [SerializeField] private KeyCode mainKeyDefault;
    [SerializeField] private KeyCode altKeyDefault;
    [Space(20)]
    [SerializeField] private KeyConnection mainKey;
    [SerializeField] private KeyConnection altKey;
    private Keybind keybind;
    private ColorBlock colorblock;
    [Tooltip("Used when saving and loading keybinds")]
    [SerializeField] private string identifier = string.Empty;

    public Keybind Keybind => keybind;
    public string Identifier => identifier;

    /// <summary>
    /// Shared by every row: while any row is waiting for a key, hover coloring is suppressed on all
    /// rows.
    /// </summary>
    public static bool AssigningKey = false;

    public void Initialize(ColorBlock colorblock)
    {
        this.colorblock = colorblock;

        if (mainKey.text != null)
        {
            mainKey.text.color = colorblock.normalColor;
        }

        if (altKey.text != null)
        {
            altKey.text.color = colorblock.normalColor;
        }

        if (mainKey.button != null)
        {
            // Assumes the button already carries an EventTrigger; entries are appended, so calling
            // Initialize twice adds a second set of listeners.
            EventTrigger trigger = mainKey.button.GetComponent<EventTrigger>();

            EventTrigger.Entry entry = new EventTrigger.Entry();
            entry.eventID = EventTriggerType.PointerEnter;
            entry.callback.AddListener((eventData) => { PointerEnter(mainKey); });
            trigger.triggers.Add(entry);

            entry = new EventTrigger.Entry();
            entry.eventID = EventTriggerType.PointerExit;
            entry.callback.AddListener((eventData) => { PointerExit(mainKey); });
            trigger.triggers.Add(entry);
        }

        if (altKey.button != null)
        {
            EventTrigger trigger = altKey.button.GetComponent<EventTrigger>();

            EventTrigger.Entry entry = new EventTrigger.Entry();
            entry.eventID = EventTriggerType.PointerEnter;
            entry.callback.AddListener((eventData) => { PointerEnter(altKey); });
            trigger.triggers.Add(entry);

            entry = new EventTrigger.Entry();
            entry.eventID = EventTriggerType.PointerExit;
            entry.callback.AddListener((eventData) => { PointerExit(altKey); });
            trigger.triggers.Add(entry);
        }
    }

    public void Set(Keybind keybind)
    {
        this.keybind = keybind;
        Refresh();
    }

    public void SetDefaultKeys()
    {
        // Builds a new Keybind, so anything still holding the previous instance keeps the old
        // keys.
        keybind = new Keybind(Identifier, mainKeyDefault, altKeyDefault);
        Refresh();
    }

    public void StartAssignMainKey()
    {
        StartCoroutine(AssignKey(KeybindKey.MainKey));
    }

    public void StartAssignAltKey()
    {
        StartCoroutine(AssignKey(KeybindKey.AltKey));
    }

    public void PointerEnter(KeyConnection key)
    {
        if (!AssigningKey)
        {
            key.text.color = colorblock.highlightedColor;
        }
    }

    public void PointerExit(KeyConnection key)
    {
        if (!AssigningKey)
        {
            key.text.color = colorblock.normalColor;
        }
    }

    private System.Collections.IEnumerator AssignKey(KeybindKey key)
    {
        AssigningKey = true;
        // The label shows a dash while the row waits for input.
        Text text = key == KeybindKey.AltKey ? altKey.text : mainKey.text;
        text.text = "-";
        text.color = colorblock.highlightedColor;

        while (true)
        {
            if (Input.anyKeyDown)
            {
                // Every KeyCode is checked, and each held key overwrites the previous one. With
                // several keys held, the one latest in enum order is kept; if none matches, the
                // keybind is left as it was.
                foreach (KeyCode kCode in System.Enum.GetValues(typeof(KeyCode)))
                {
                    if (Input.GetKey(kCode))
                    {
                        if (key == KeybindKey.MainKey)
                        {
                            keybind.MainKey = kCode;
                        }
                        else
                        {
                            keybind.AltKey = kCode;
                        }
                    }
                }

                // Escape and mouse buttons also count as key presses here and are stored like any
                // other key.
                Refresh();
                break;
            }

            // Waits one frame between checks, so the coroutine keeps running until some key goes
            // down.
            yield return null;
        }

        text.color = colorblock.normalColor;
        AssigningKey = false;
    }

    private void Refresh()
    {
        if (mainKey.text != null)
        {
            mainKey.text.text = keybind.MainKey.ToShortString();
        }

        if (altKey.text != null)
        {
            altKey.text.text = keybind.AltKey.ToShortString();
        }
    }
}

[System.Serializable]
public class Keybind : SerializableBehaviour
{
    private string identifier;
    private KeyCode mainKey;
    private KeyCode altKey;

    public Keybind(string identifier, KeyCode mainKey, KeyCode altKey = KeyCode.None)
    {
        this.identifier = identifier;
        this.mainKey = mainKey;
        this.altKey = altKey;
    }

    public Keybind(Keybind other)
    {
        identifier = other.identifier;
        mainKey = other.MainKey;
        altKey = other.AltKey;
    }

    public Keybind(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext sc) : base(info, sc)
    {
        // Read all the values in the same order as they were saved
        foreach (System.Runtime.Serialization.SerializationEntry entry in info)
        {
            // Entries are matched by name: names not listed are ignored, and a field with no entry
            // is not assigned by this loop.
            switch (entry.Name)
            {
                case "Identifier": identifier = (string)entry.Value; break;
                case "MainKey": mainKey = (KeyCode)entry.Value; break;
                case "AltKey": altKey = (KeyCode)entry.Value; break;
            }
        }
    }

    public KeyCode MainKey
    {
        get { return mainKey; }
        set { mainKey = value; }
    }

    public KeyCode AltKey
    {
        get { return altKey; }
        set { altKey = value; }
    }

    public string Identifier => identifier;

    public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext sc)
    {
        // The names written below must match the cases read in the deserialization constructor.
        base.GetObjectData(info, sc);

        // Write all the values that need to be saved
        info.AddValue("Identifier", identifier);
        info.AddValue("MainKey", mainKey);
        info.AddValue("AltKey", altKey);
    }

    [System.Runtime.Serialization.OnDeserializing]
    protected override void SetDefaults(System.Runtime.Serialization.StreamingContext sc)
    {
        base.SetDefaults(sc);
        // Marked OnDeserializing, so the serializer calls it while deserializing; it resets the
        // identifier to a fixed text and both keys to None.
        identifier = "Default settings";
        mainKey = KeyCode.None;
        altKey = KeyCode.None;
    }
}
