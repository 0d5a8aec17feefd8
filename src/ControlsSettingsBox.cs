/*
 * Connects the controls panel of the options menu to the stored controls settings: a sensitivity
 * slider, an invert-Y toggle and every KeybindInterface found beneath the panel. Save copies the
 * live slider and toggle values, plus each child's Keybind, into settings.controls. Load pushes
 * the stored values back into the widgets, matches saved keybinds to children by Identifier, and
 * rebuilds MyInput.Keybinds from the result. RGD_Settings_Controls is the serializable container,
 * written and read by entry names that must agree in both directions.
 */
using UnityEngine;
using UnityEngine.UI;
using Sirenix.OdinInspector;
using System.Runtime.Serialization;
using System.Security.Permissions;
using UnityEngine.Events;

public class ControlsSettingsBox : OptionsMenuBox
{
    [Header("Components")]
    [SerializeField] private Slider sensitivitySlider;
    [SerializeField] private Text sensitivityText;
    [SerializeField] private Toggle mouseInvertYToggle;
    [SerializeField] private ColorBlock colorblock;

    /// <summary>
    /// Reads and writes straight through the slider, so a value outside the slider's min/max range
    /// is clamped by the slider itself.
    /// </summary>
    public float MouseSensitivity { get { return sensitivitySlider.value; } set { sensitivitySlider.value = value; } }
    public bool InvertMouseY { get { return mouseInvertYToggle.isOn; } }

    /// <summary>
    /// Null until Start or the first Load, whichever runs first, fills it.
    /// </summary>
    private KeybindInterface[] keybindInterfaces;

    private void Start()
    {
        // Keeps the numeric label in step whenever the user drags the slider.
        sensitivitySlider.onValueChanged.AddListener(delegate { OnSensitivitySliderChange(); });
        InitializeKeybindInterfaces();
    }

    public override void Save(RGD_Settings settings)
    {
        base.Save(settings);

        RGD_Settings_Controls controlSettings = settings.controls;
        controlSettings.mouseSensitivity = MouseSensitivity;
        controlSettings.invertMouseY = InvertMouseY;

        // Rebuilt on each save in child order, so the array length equals the number of
        // KeybindInterface children found.
        controlSettings.keybinds = new Keybind[keybindInterfaces.Length];
        for (int i = 0; i < controlSettings.keybinds.Length; i++)
        {
            controlSettings.keybinds[i] = keybindInterfaces[i].Keybind;
        }
    }

    public override void Load(RGD_Settings settings)
    {
        base.Load(settings);

        RGD_Settings_Controls controlSettings = settings.controls;
        mouseInvertYToggle.isOn = controlSettings.invertMouseY;
        sensitivitySlider.value = controlSettings.mouseSensitivity;
        // Called directly so the label matches the loaded value even if the listener from Start is
        // not yet registered.
        OnSensitivitySliderChange();

        // Load can run before Start, so the child list is built here on demand.
        if (keybindInterfaces == null)
            InitializeKeybindInterfaces();

        // The global table is emptied and refilled from the panel, so after Load it holds one
        // entry per child interface.
        MyInput.Keybinds.Clear();
        for (int i = 0; i < keybindInterfaces.Length; i++)
        {
            KeybindInterface keybindInterface = keybindInterfaces[i];

            bool settingFound = false;
            // keybinds is null by default (see SetDefaults), and then every child falls through to
            // its default keys.
            if (controlSettings.keybinds != null)
            {
                for (int j = 0; j < controlSettings.keybinds.Length; j++)
                {
                    Keybind keybind = controlSettings.keybinds[j];
                    // Matched by Identifier, not by position, so a saved array in another order or
                    // with missing or extra entries still loads; the first match wins.
                    if (keybindInterface.Identifier == keybind.Identifier)
                    {
                        settingFound = true;
                        keybindInterface.Set(keybind);
                        break;
                    }
                }
            }

            if (!settingFound)
                keybindInterface.SetDefaultKeys();

            MyInput.Keybinds.Add(keybindInterface.Identifier, keybindInterface.Keybind);
        }
    }

    public override void Update()
    {
        base.Update();
    }

    private void InitializeKeybindInterfaces()
    {
        // Includes bindings on inactive children too, so the table is filled while the panel is closed.
        keybindInterfaces = GetComponentsInChildren<KeybindInterface>(true);

        for (int i = 0; i < keybindInterfaces.Length; i++)
        {
            keybindInterfaces[i].Initialize(colorblock);
        }
    }

    public void OnSensitivitySliderChange()
    {
        // One decimal place, e.g. a value of 1 is shown as 1.0.
        sensitivityText.text = sensitivitySlider.value.ToString("F1");
    }
}

/// <summary>
/// The Settings class that inherits the BinaryFormatter's ISerializable interface
/// </summary>
[System.Serializable]
public class RGD_Settings_Controls : SerializableBehaviour
{
    #region Variables
    /// <summary>
    /// mouseSensitivity indicates the sensitivity of the mouse in value (not stored as percentage)
    /// invertMouseY is a boolean used to check if the top of the mouse is inverted
    /// keybinds holds the key bindings
    /// </summary>
    public float mouseSensitivity;
    public bool invertMouseY;
    public Keybind[] keybinds;
    #endregion

    #region Constructors
    /// <summary>
    /// Default Constructor
    /// </summary>
    public RGD_Settings_Controls() { SetDefaults(new StreamingContext()); }

    /// <summary>
    /// Deserialization Constructor
    /// </summary>
    public RGD_Settings_Controls(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
        // Walks every stored entry by name; unknown names are skipped, and an absent name leaves
        // its field as SetDefaults set it when the formatter ran it through OnDeserializing.
        SerializationInfoEnumerator infoEnumerator = info.GetEnumerator();
        while (infoEnumerator.MoveNext())
        {
            SerializationEntry entry = infoEnumerator.Current;

            switch (entry.Name)
            {
                case ("MouseSensitivity"):
                    mouseSensitivity = (float)entry.Value;
                    break;
                case ("InvertMouseY"):
                    invertMouseY = (bool)entry.Value;
                    break;
                case ("Keybinds"):
                    keybinds = (Keybind[])entry.Value;
                    break;
            }
        }
    }
    #endregion

    #region Methods
    /// <summary>
    /// ISerializable inherited function that sets important data that getDeserialized again later when needed
    /// </summary>
    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);
        // These key strings must match the case labels in the deserialization constructor, or the
        // value is dropped on load.
        info.AddValue("MouseSensitivity", mouseSensitivity);
        info.AddValue("InvertMouseY", invertMouseY);
        info.AddValue("Keybinds", keybinds);
    }

    /// <summary>
    /// Deserialize function that sets default values again when recreating from serialized data
    /// </summary>
    [OnDeserializing()]
    protected override void SetDefaults(StreamingContext sc)
    {
        // Also run by the default constructor, so a fresh object has sensitivity 1, no inversion
        // and no saved keybinds.
        mouseSensitivity = 1.0f;
        invertMouseY = false;
        keybinds = null;
    }
    #endregion
}
#region References
/*
    https://msdn.microsoft.com/en-us/library/system.runtime.serialization.iserializable.aspx
*/
#endregion
