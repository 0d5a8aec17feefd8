/*
 * Base for options panels: closing one closes the whole parent Settings, and Save and Load are
 * hooks that copy values to and from RGD_Settings.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using UnityEngine.Rendering.PostProcessing;

public class OptionsMenuBox : MenuBox
{
	protected Settings settings;

    public override void Close()
	{
        if (settings == null)
            settings = GetComponentInParent<Settings>();

        settings.Close();
    }

    public virtual void Save(RGD_Settings settings)
    {

    }

    public virtual void Load(RGD_Settings settings)
    {

    }
}
