/*
 * Holds the four settings sections (controls, audio, graphics and character) as one object that is
 * written and read through custom serialization, keyed by entry name.
 */
using UnityEngine;

/// <summary>
/// Contains all the Settings that will be saved onto the disk
/// </summary>
[System.Serializable]
public class RGD_Settings : SerializableBehaviour
{
    public RGD_Settings_Controls controls;
    public RGD_Settings_Audio audio;
    public RGD_Settings_Graphics graphics;
    public RGD_Settings_Character character;

    /// <summary>
    /// A fresh instance starts with every section set to its own default object.
    /// </summary>
    public RGD_Settings() => SetDefaults(new System.Runtime.Serialization.StreamingContext());

    public RGD_Settings(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext sc) : base(info, sc)
    {
        // Read all the values in the same order as they were saved
        foreach (System.Runtime.Serialization.SerializationEntry entry in info)
        {
            // Sections are picked by name; an unlisted name is ignored, and a section with no
            // entry is not assigned by this loop.
            switch (entry.Name)
            {
                case "Controls":    controls = (RGD_Settings_Controls)entry.Value;      break;
                case "Audio":       audio = (RGD_Settings_Audio)entry.Value;            break;
                case "Graphics":    graphics = (RGD_Settings_Graphics)entry.Value;      break;
                case "Character":   character = (RGD_Settings_Character)entry.Value;    break;
            }
        }
    }

    public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext sc)
    {
        // Base data is written first; the four names below must match the cases in the
        // deserialization constructor, or that section is not restored.
        base.GetObjectData(info, sc);

        // Write all the values that need to be saved
        info.AddValue("Controls", controls);
        info.AddValue("Audio", audio);
        info.AddValue("Graphics", graphics);
        info.AddValue("Character", character);
    }

    [System.Runtime.Serialization.OnDeserializing]
    protected override void SetDefaults(System.Runtime.Serialization.StreamingContext sc)
    {
        base.SetDefaults(sc);
        // Also run from the parameterless constructor, so default sections are created in one
        // place.
        controls = new RGD_Settings_Controls();
        audio = new RGD_Settings_Audio();
        graphics = new RGD_Settings_Graphics();
        character = new RGD_Settings_Character();
    }
}
