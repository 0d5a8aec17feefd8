/*
 * Connects five volume sliders to FMOD Studio VCAs and to the saved audio settings. SettingStart
 * fetches the five VCA handles and subscribes every slider, so any slider change pushes all five
 * current values to the mixer. Load writes the saved fractions into the sliders and then applies
 * them, and Save copies the sliders' normalized values back into RGD_Settings.audio. SettingStart
 * has to run before anything reaches ApplyVolumeToMixer, because the VCA handles are only fetched
 * there.
 */
using FMOD.Studio;
using FMODUnity;
using UnityEngine;

public class AudioSettingsBox : OptionsMenuBox
{
    [Space(20)]
    [Header("Components")]
    [SerializeField] UISlider masterVolumeSlider;
    [SerializeField] UISlider musicVolumeSlider;
    [SerializeField] UISlider ambienceVolumeSlider;
    [SerializeField] UISlider sfxVolumeSlider;
    [SerializeField] UISlider uiVolumeSlider;

    /// <summary>
    /// Handles fetched by path in SettingStart; until then they hold default values.
    /// </summary>
    VCA VCA_Master;
    VCA VCA_Music;
    VCA VCA_Ambience;
    VCA VCA_SFX;
    VCA VCA_UI;
    /// <summary>
    /// Set to false by the first Load, so only that Load defers applying the volumes.
    /// </summary>
    bool firstTime = true;

    /// <summary>
    /// Stored volumes are fractions: the setter scales by the slider's MaxValue, e.g. 0.5 with a
    /// MaxValue of 10 sets the slider to 5, and the getter reads the slider back through
    /// NormalizedValue.
    /// </summary>
    public float MasterVolume
    {
        get
        {
            return masterVolumeSlider.NormalizedValue;
        }
        set
        {
            masterVolumeSlider.SetValue(masterVolumeSlider.MaxValue * value);
        }
    }

    public float MusicVolume
    {
        get
        {
            return musicVolumeSlider.NormalizedValue;
        }
        set
        {
            musicVolumeSlider.SetValue(musicVolumeSlider.MaxValue * value);
        }
    }

    public float AmbienceVolume
    {
        get
        {
            return ambienceVolumeSlider.NormalizedValue;
        }
        set
        {
            ambienceVolumeSlider.SetValue(ambienceVolumeSlider.MaxValue * value);
        }
    }

    public float SFXVolume
    {
        get
        {
            return sfxVolumeSlider.NormalizedValue;
        }
        set
        {
            sfxVolumeSlider.SetValue(sfxVolumeSlider.MaxValue * value);
        }
    }

    public float UIVolume
    {
        get
        {
            return uiVolumeSlider.NormalizedValue;
        }
        set
        {
            uiVolumeSlider.SetValue(uiVolumeSlider.MaxValue * value);
        }
    }

    public override void SettingStart()
    {
        base.SettingStart();

        VCA_Master = RuntimeManager.GetVCA("vca:/master");
        VCA_Music = RuntimeManager.GetVCA("vca:/music");
        VCA_Ambience = RuntimeManager.GetVCA("vca:/ambience");
        VCA_SFX = RuntimeManager.GetVCA("vca:/sfx");
        VCA_UI = RuntimeManager.GetVCA("vca:/ui");

        // The listener ignores the slider value and reapplies all five volumes, so one slider
        // change also rewrites the other four VCAs.
        masterVolumeSlider.SliderEvent.AddListener(a => OnSliderValueChanged());
        musicVolumeSlider.SliderEvent.AddListener(a => OnSliderValueChanged());
        ambienceVolumeSlider.SliderEvent.AddListener(a => OnSliderValueChanged());
        sfxVolumeSlider.SliderEvent.AddListener(a => OnSliderValueChanged());
        uiVolumeSlider.SliderEvent.AddListener(a => OnSliderValueChanged());
    }

    public override void Save(RGD_Settings settings)
    {
        base.Save(settings);

        settings.audio.masterVolume = MasterVolume;
        settings.audio.musicVolume = MusicVolume;
        settings.audio.ambienceVolume = AmbienceVolume;
        settings.audio.sfxVolume = SFXVolume;
        settings.audio.uiVolume = UIVolume;
    }

    public override void Load(RGD_Settings settings)
    {
        base.Load(settings);

        MasterVolume = settings.audio.masterVolume;
        MusicVolume = settings.audio.musicVolume;
        AmbienceVolume = settings.audio.ambienceVolume;
        SFXVolume = settings.audio.sfxVolume;
        UIVolume = settings.audio.uiVolume;

        // This is used to make sure the RuntimeManager.StudioSystem has been created
        if (firstTime)
        {
            firstTime = false;
            // Invoked by method name after 0.5 seconds, so renaming LateLoad breaks this call
            // without a compile error.
            Invoke("LateLoad", 0.5f);
        }
        else
        {
            ApplyVolumeToMixer();
        }
    }

    void LateLoad()
    {
        ApplyVolumeToMixer();
    }

    void ApplyVolumeToMixer()
    {
        // The normalized fraction goes straight to the VCA as its linear volume scale, e.g. 0.5
        // for half gain.
        VCA_Master.setVolume(MasterVolume);
        VCA_Music.setVolume(MusicVolume);
        VCA_Ambience.setVolume(AmbienceVolume);
        VCA_SFX.setVolume(SFXVolume);
        VCA_UI.setVolume(UIVolume);
    }

    void OnSliderValueChanged()
    {
        ApplyVolumeToMixer();
    }
}
