/*
 * Drives the graphics panel: each widget callback writes straight to Unity's QualitySettings,
 * Screen, Application or the shared PostProcessingProfile. Save reads those live values into
 * settings.graphics, and Load pushes stored values back into both the engine and the widgets.
 * SettingStart builds the dropdown options and snapshots the profile's chromatic aberration,
 * vignette and colour grading so they can be restored whenever the lobby scene loads. Outside the
 * lobby, SettingsUpdate switches volumetric lighting and sky fog on the local player's camera as
 * the player goes fully under or fully out of the water. RGD_Settings_Graphics is the serialized
 * form, keyed by entry names.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.PostProcessing;
using System;
using System.Runtime.Serialization;
using Sirenix.OdinInspector;
using UnityEngine.SceneManagement;

public class GraphicsSettingsBox : OptionsMenuBox
{
    [Header("Components")]
    [SerializeField] private Dropdown resolutionDropdown;
    [SerializeField] private Dropdown waterQualityDropdown;
    [SerializeField] private Dropdown qualitySettingsDropdown;
    [SerializeField] private Dropdown textureQualityDropdown;
    [SerializeField] private Dropdown shadowTypeDropdown;
    [SerializeField] private Dropdown shadowCascadeDropdown;
    [SerializeField] private Dropdown shadowResolutionDropdown;
    [SerializeField] private Dropdown fpsCapDropdown;
    [SerializeField] private Toggle vsyncToggle;
    [SerializeField] private Toggle aoToggle;
    [SerializeField] private Toggle aaToggle;
    [SerializeField] private Slider shadowDistanceSlider;

    public Slider FOVSlider;
    public PostProcessingProfile postEffects;
    public bool aberationEnabled;
    public bool vignetteEnabled;
    /// <summary>
    /// When false, SettingsUpdate leaves the camera's volumetric lighting and fog alone entirely.
    /// </summary>
    public bool disableEffectsUnderwater = true;

    /// <summary>
    /// Snapshot taken by SavePostEffectSettings and written back by LoadPostEffectSettings on each
    /// lobby load.
    /// </summary>
    private ChromaticAberrationModel.Settings aberationSettings;
    private VignetteModel.Settings vignetteSettings;
    private ColorGradingModel.Settings colorGradingSettings;
    private AzureSkyFogScattering skyFog;
    private VolumetricLightRenderer volumetricLightRenderer;
    private UltimateWater.Water water;

    /// <summary>
    /// Looked up lazily and cached; it stays null while no Water object exists, which is how
    /// water-quality changes are skipped where there is no water.
    /// </summary>
    public UltimateWater.Water PlaywayWater
    {
        get
        {
            if (water == null)
                water = FindObjectOfType<UltimateWater.Water>();
            return water;
        }
    }
    private Network_Player localPlayer;
    /// <summary>
    /// Holds the settings between Load and the delayed SetResolutionLate call.
    /// </summary>
    private RGD_Settings lastLoadedSetting;

    public override void SettingStart()
    {
        Initialize();

        SavePostEffectSettings();

        // Unsubscribed in OnDestroy, so a destroyed panel is not called on later scene loads.
        SceneManager.sceneLoaded += SceneManager_sceneLoaded;
    }

    public override void SettingsUpdate()
    {
        base.Update();

        if (!Dravelin_Network.InLobbyScene)
        {
            if (disableEffectsUnderwater)
            {
                // Frames before the player exists only try to fetch it; the work starts on the
                // frame after it is found.
                if (localPlayer == null)
                {
                    localPlayer = ComponentManager<Network_Player>.Value;
                    return;
                }
                // Partial submersion changes neither component, so at the water line both keep the
                // state they had when last fully in or out.
                UltimateWater.SubmersionState submersionState = localPlayer.Controller.SubmersionState;
                // A missing renderer is fetched this frame and acted on from the next frame
                // onward.
                if (volumetricLightRenderer == null)
                {
                    volumetricLightRenderer = GetComponentOnCamera<VolumetricLightRenderer>();
                }
                else if (!VolumetricLightingEnabled(qualitySettingsDropdown.value))
                {
                    if (volumetricLightRenderer.enabled)
                        volumetricLightRenderer.enabled = false;
                }
                else if (submersionState == UltimateWater.SubmersionState.Full)
                {
                    if (volumetricLightRenderer.enabled)
                        volumetricLightRenderer.enabled = false;
                }
                else if (submersionState == UltimateWater.SubmersionState.None)
                {
                    if (!volumetricLightRenderer.enabled)
                        volumetricLightRenderer.enabled = true;
                }

                // Fog follows submersion alone, with no quality check, and is fetched lazily in
                // the same way as the renderer.
                if (skyFog == null)
                {
                    skyFog = localPlayer.Camera.GetComponent<AzureSkyFogScattering>();
                }
                else if (submersionState == UltimateWater.SubmersionState.Full)
                {
                    if (skyFog.enabled)
                        skyFog.enabled = false;
                }
                else if (submersionState == UltimateWater.SubmersionState.None)
                {
                    if (!skyFog.enabled)
                        skyFog.enabled = true;
                }
            }
        }
    }

    private void SceneManager_sceneLoaded(Scene scene, LoadSceneMode mode)
    {
        // Reapplies the snapshot from SettingStart each time the lobby loads, undoing any changes
        // made since to the profile's aberration, vignette and grading.
        if (scene.name == ComponentManager<Dravelin_Network>.Value.lobbySceneName)
        {
            LoadPostEffectSettings();
        }
    }

    void OnDestroy()
    {
        SceneManager.sceneLoaded -= SceneManager_sceneLoaded;
    }

    public override void Save(RGD_Settings settings)
    {
        base.Save(settings);

        // Reads the live engine value rather than the dropdown, so changes made elsewhere are
        // saved too. Water quality is the level chosen: the lobby has no water to set it on.
        settings.graphics.overallQuality = QualitySettings.GetQualityLevel();
        settings.graphics.waterQuality = waterQualityDropdown.value;

        settings.graphics.resolutionIndex = resolutionDropdown.value;
        // Width, height and refresh rate are stored, but Load restores the resolution by
        // resolutionIndex alone.
        settings.graphics.resolutionWidth = Screen.currentResolution.width;
        settings.graphics.resolutionHeight = Screen.currentResolution.height;
        settings.graphics.resolutionRefreshRate = Screen.currentResolution.refreshRate;
        settings.graphics.vsync = QualitySettings.vSyncCount;

        settings.graphics.ambientOcclusion = postEffects.ambientOcclusion.enabled;
        settings.graphics.antialiasing = postEffects.antialiasing.enabled;

        settings.graphics.textureQuality = QualitySettings.masterTextureLimit;
        settings.graphics.shadowType = QualitySettings.shadows;
        settings.graphics.shadowCascades = QualitySettings.shadowCascades;
        settings.graphics.shadowDistance = QualitySettings.shadowDistance;
        settings.graphics.shadowResolution = QualitySettings.shadowResolution;

        settings.graphics.fpsIndex = fpsCapDropdown.value;
        // Truncated to int, e.g. 72.6 is saved as 72.
        settings.graphics.FOVValue = (int)FOVSlider.value;
    }

    public override void Load(RGD_Settings settings)
    {
        base.Load(settings);

        // Options must exist before values are assigned, since a dropdown value is limited to its
        // option range.
        Initialize();

        qualitySettingsDropdown.value = settings.graphics.overallQuality;
        qualitySettingsDropdown.RefreshShownValue();
        if (QualitySettings.GetQualityLevel() != settings.graphics.overallQuality)
            QualitySettings.SetQualityLevel(settings.graphics.overallQuality);

        waterQualityDropdown.value = settings.graphics.waterQuality;
        waterQualityDropdown.RefreshShownValue();
        // Water quality reaches the water system only if a Water object exists; otherwise only the
        // dropdown keeps the value until the next save.
        if (PlaywayWater != null && UltimateWater.WaterQualitySettings.Instance.GetQualityLevel() != waterQualityDropdown.value)
            UltimateWater.WaterQualitySettings.Instance.SetQualityLevel(waterQualityDropdown.value);

        // With no resolutions reported yet the dropdown would be empty, so the apply is retried
        // once, 0.15 seconds later, by method name; the string must match SetResolutionLate.
        if (Screen.resolutions.Length == 0)
        {
            lastLoadedSetting = settings;
            Invoke("SetResolutionLate", 0.15f);
        }
        else
        {
            SetResolution(settings);
        }

        if (QualitySettings.vSyncCount != settings.graphics.vsync)
            QualitySettings.vSyncCount = settings.graphics.vsync;
        // Any nonzero vSyncCount shows as on; OnVsyncChange only ever writes 0 or 1.
        vsyncToggle.isOn = settings.graphics.vsync != 0;

        if (postEffects.ambientOcclusion.enabled != settings.graphics.ambientOcclusion)
            postEffects.ambientOcclusion.enabled = settings.graphics.ambientOcclusion;
        aoToggle.isOn = settings.graphics.ambientOcclusion;

        if (postEffects.antialiasing.enabled != settings.graphics.antialiasing)
            postEffects.antialiasing.enabled = settings.graphics.antialiasing;
        aaToggle.isOn = settings.graphics.antialiasing;

        // Inverse of OnTextureQualityChange: a stored masterTextureLimit of 1 (the default) gives
        // option 2, and 0 gives option 3.
        textureQualityDropdown.value = Mathf.Abs(settings.graphics.textureQuality - 3);
        textureQualityDropdown.RefreshShownValue();
        // Enum values double as dropdown indices, so the option order must follow ShadowQuality
        // and ShadowResolution.
        shadowTypeDropdown.value = (int)settings.graphics.shadowType;
        shadowTypeDropdown.RefreshShownValue();
        shadowResolutionDropdown.value = (int)settings.graphics.shadowResolution;
        shadowResolutionDropdown.RefreshShownValue();
        // Maps a cascade count back to its option: 4 gives 2, 2 gives 1 and 0 gives 0, the reverse
        // of DropDownToCascade.
        shadowCascadeDropdown.value = settings.graphics.shadowCascades > 0 ? settings.graphics.shadowCascades / 2 : 0;
        shadowCascadeDropdown.RefreshShownValue();
        shadowDistanceSlider.value = settings.graphics.shadowDistance;

        fpsCapDropdown.value = settings.graphics.fpsIndex;
        fpsCapDropdown.RefreshShownValue();

        FOVSlider.value = settings.graphics.FOVValue;
    }

    public void OnQualityChange()
    {
        // Switching level applies that level's own engine values, so the panel's texture and
        // shadow choices are laid on top straight after.
        QualitySettings.SetQualityLevel(qualitySettingsDropdown.value);
        ApplyCustomProperties();

        ApplyVolumetricLightingProperties(qualitySettingsDropdown.value);
    }

    public void OnResolutionChange()
    {
        if (Screen.resolutions.Length == 0)
            return;

        // Falls back to the last listed resolution when the dropdown index is outside
        // Screen.resolutions.
        Resolution resolution = Screen.resolutions[Screen.resolutions.Length - 1];
        if (resolutionDropdown.value >= 0 && resolutionDropdown.value < Screen.resolutions.Length)
        {
            resolution = Screen.resolutions[resolutionDropdown.value];
        }
        // Keeps the current fullscreen mode; only size and refresh rate change.
        Screen.SetResolution(resolution.width, resolution.height, Screen.fullScreen, resolution.refreshRate);
    }

    public void OnVsyncChange()
    {
        QualitySettings.vSyncCount = vsyncToggle.isOn ? 1 : 0;
    }

    public void OnAOChange()
    {
        postEffects.ambientOcclusion.enabled = aoToggle.isOn;
    }

    public void OnAAChange()
    {
        postEffects.antialiasing.enabled = aaToggle.isOn;
    }

    public void OnWaterQualityChange()
    {
        if (PlaywayWater != null)
            UltimateWater.WaterQualitySettings.Instance.SetQualityLevel(waterQualityDropdown.value);
    }

    public void OnTextureQualityChange()
    {
        // Options 0 to 3 map to masterTextureLimit 3 to 0, e.g. option 3 gives limit 0, full-size
        // textures.
        QualitySettings.masterTextureLimit = 3 - textureQualityDropdown.value;
    }

    public void OnShadowTypeChange()
    {
        QualitySettings.shadows = (ShadowQuality)shadowTypeDropdown.value;
    }

    public void OnShadowCascadeChange()
    {
        // An option beyond 2 matches no case and leaves the cascade count unchanged, whereas
        // DropDownToCascade treats it as 4.
        switch (shadowCascadeDropdown.value)
        {
            case (0):
                QualitySettings.shadowCascades = 0;
                break;
            case (1):
                QualitySettings.shadowCascades = 2;
                break;
            case (2):
                QualitySettings.shadowCascades = 4;
                break;
        }
    }

    public void OnShadowDistanceChange()
    {
        QualitySettings.shadowDistance = shadowDistanceSlider.value;
    }

    public void OnShadowResolutionChange()
    {
        QualitySettings.shadowResolution = (ShadowResolution)shadowResolutionDropdown.value;
    }

    public void OnFPSCapChange()
    {
        // 60 is kept for an index outside 0 to 4; option 4 gives -1, which removes the explicit
        // cap.
        int targetFrameRate = 60;
        switch (fpsCapDropdown.value)
        {
            case (0):
                targetFrameRate = 30;
                break;
            case (1):
                targetFrameRate = 60;
                break;
            case (2):
                targetFrameRate = 90;
                break;
            case (3):
                targetFrameRate = 120;
                break;
            case (4):
                targetFrameRate = -1;
                break;
        }

        if (Application.targetFrameRate != targetFrameRate)
            Application.targetFrameRate = targetFrameRate;

        // Written to GameManager on every call, even when Application already held the value.
        GameManager.targetFrameRate = targetFrameRate;
    }

    public void OnFOVSliderChange()
    {
        // If no player is found, the camera is left untouched until a later change.
        if (localPlayer == null)
            localPlayer = ComponentManager<Network_Player>.Value;

        if (localPlayer != null)
            localPlayer.Camera.fieldOfView = FOVSlider.value;
    }

    private void Initialize()
    {
        InitializeResolutions();
        InitializeDropdowns();
    }

    private void InitializeDropdowns()
    {
        // Only empty dropdowns are filled by their localization component, so the repeated
        // Initialize calls from Load keep existing options.
        if (qualitySettingsDropdown.options.Count == 0)
            qualitySettingsDropdown.GetComponent<LocalizeDropdownDravelin>().UpdateLocalization();
        if (waterQualityDropdown.options.Count == 0)
            waterQualityDropdown.GetComponent<LocalizeDropdownDravelin>().UpdateLocalization();
        if (shadowCascadeDropdown.options.Count == 0)
            shadowCascadeDropdown.GetComponent<LocalizeDropdownDravelin>().UpdateLocalization();
        if (shadowResolutionDropdown.options.Count == 0)
            shadowResolutionDropdown.GetComponent<LocalizeDropdownDravelin>().UpdateLocalization();
        if (shadowTypeDropdown.options.Count == 0)
            shadowTypeDropdown.GetComponent<LocalizeDropdownDravelin>().UpdateLocalization();
        if (textureQualityDropdown.options.Count == 0)
            textureQualityDropdown.GetComponent<LocalizeDropdownDravelin>().UpdateLocalization();
        if (fpsCapDropdown.options.Count == 0)
            fpsCapDropdown.GetComponent<LocalizeDropdownDravelin>().UpdateLocalization();
    }

    private void InitializeResolutions()
    {
        // Built once from Screen.resolutions in the same order, so a dropdown index is also an
        // index into Screen.resolutions while that list stays the same.
        if (resolutionDropdown.options.Count == 0)
        {
            List<string> resolutionOptions = new List<string>();

            for (int i = 0; i < Screen.resolutions.Length; i++)
            {
                Resolution res = Screen.resolutions[i];
                resolutionOptions.Add(res.ToString());
            }
            resolutionDropdown.AddOptions(resolutionOptions);
        }
    }

    void SetResolutionLate()
    {
        SetResolution(lastLoadedSetting);
    }

    void SetResolution(RGD_Settings settings)
    {
        // The default index of -1, or any index past the list, selects the last option.
        if (settings.graphics.resolutionIndex >= 0 && settings.graphics.resolutionIndex < resolutionDropdown.options.Count)
        {
            resolutionDropdown.value = settings.graphics.resolutionIndex;
        }
        else
        {
            resolutionDropdown.value = resolutionDropdown.options.Count - 1;
        }

        resolutionDropdown.RefreshShownValue();
        OnResolutionChange();
    }

    bool ResolutionExists(int width, int height, int refreshRate, ref int resolutionIndex)
    {
        for (int j = 0; j < Screen.resolutions.Length; j++)
        {
            Resolution res = Screen.resolutions[j];
            if (res.width == width && res.height == height && res.refreshRate == refreshRate)
            {
                resolutionIndex = j;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Called from SettingStart, so the snapshot is the profile's state at that moment.
    /// </summary>
    private void SavePostEffectSettings()
    {
        aberationEnabled = postEffects.chromaticAberration.enabled;
        vignetteEnabled = postEffects.vignette.enabled;

        aberationSettings = postEffects.chromaticAberration.settings;
        vignetteSettings = postEffects.vignette.settings;
        colorGradingSettings = postEffects.colorGrading.settings;
    }

    private void LoadPostEffectSettings()
    {
        postEffects.chromaticAberration.enabled = aberationEnabled;
        postEffects.vignette.enabled = vignetteEnabled;

        postEffects.chromaticAberration.settings = aberationSettings;
        postEffects.vignette.settings = vignetteSettings;
        postEffects.colorGrading.settings = colorGradingSettings;
    }

    /// <summary>
    /// Replays the panel's texture and shadow choices over whatever SetQualityLevel just applied.
    /// </summary>
    private void ApplyCustomProperties()
    {
        QualitySettings.masterTextureLimit = 3 - textureQualityDropdown.value;
        QualitySettings.shadows = (ShadowQuality)shadowTypeDropdown.value;
        QualitySettings.shadowCascades = DropDownToCascade(shadowCascadeDropdown.value);
        QualitySettings.shadowDistance = shadowDistanceSlider.value;
        QualitySettings.shadowResolution = (ShadowResolution)shadowResolutionDropdown.value;
    }

    private void ApplyVolumetricLightingProperties(int qualitySettingsValue)
    {
        if (volumetricLightRenderer == null)
            volumetricLightRenderer = GetComponentOnCamera<VolumetricLightRenderer>();

        if (volumetricLightRenderer != null)
        {
            bool enabled = VolumetricLightingEnabled(qualitySettingsValue);
            // Levels 3 and 4 render volumetrics at full resolution; every other level uses half.
            VolumetricLightRenderer.VolumtericResolution volumeResolution = VolumetricLightRenderer.VolumtericResolution.Half;
            switch (qualitySettingsValue)
            {
                case 3:
                    volumeResolution = VolumetricLightRenderer.VolumtericResolution.Full;
                    break;
                case 4:
                    volumeResolution = VolumetricLightRenderer.VolumtericResolution.Full;
                    break;
                default:
                    break;
            }

            if (volumetricLightRenderer.enabled != enabled)
                volumetricLightRenderer.enabled = enabled;
            if (volumetricLightRenderer.Resolution != volumeResolution)
                volumetricLightRenderer.Resolution = volumeResolution;
        }
    }

    private bool VolumetricLightingEnabled(int qualitySettingsValue)
    {
        // Levels 2, 3 and 4 enable volumetric lighting; 0 and 1 turn it off.
        return qualitySettingsValue >= 2;
    }

    private int DropDownToCascade(int dropDownValue)
    {
        if (dropDownValue == 0)
            return 0;
        else if (dropDownValue == 1)
            return 2;
        else
            return 4;
    }

    /// <summary>
    /// Gives default(T), null for component types, when the player or its camera is missing, so
    /// callers try again later.
    /// </summary>
    private T GetComponentOnCamera<T>()
    {
        Network_Player localPlayer = ComponentManager<Network_Player>.Value;
        if (localPlayer == null || localPlayer.Camera == null)
            return default(T);

        return localPlayer.Camera.GetComponent<T>();
    }
}

/// <summary>
/// The Settings class that inherits the BinaryFormatter's ISerializable interface
/// </summary>
[System.Serializable]
public class RGD_Settings_Graphics : SerializableBehaviour
{
    #region Variables
    /// <summary>
    /// Overall quality of the game, (Low, Med)etc.
    /// </summary>
    public int overallQuality;
    public int waterQuality;
    /// <summary>
    /// -1 by default, meaning no stored choice; SetResolution then picks the last option.
    /// </summary>
    public int resolutionIndex;
    public int resolutionWidth;
    public int resolutionHeight;
    public int resolutionRefreshRate;

    public int vsync;
    public bool ambientOcclusion;
    public bool antialiasing;

    /// <summary>
    /// Holds QualitySettings.masterTextureLimit, not the dropdown index.
    /// </summary>
    public int textureQuality;
    public ShadowQuality shadowType;
    public ShadowResolution shadowResolution;
    /// <summary>
    /// A cascade count (0, 2 or 4), not a dropdown index.
    /// </summary>
    public int shadowCascades;
    public float shadowDistance;

    /// <summary>
    /// Index into the FPS dropdown; OnFPSCapChange turns it into a frame rate.
    /// </summary>
    public int fpsIndex;
    public int FOVValue;
    #endregion

    #region Constructors
    /// <summary>
    /// Default Constructor
    /// </summary>
    public RGD_Settings_Graphics() { SetDefaults(new StreamingContext()); }

    /// <summary>
    /// Deserialization Constructor
    /// </summary>
    public RGD_Settings_Graphics(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
        // Entries are matched by name; an absent name leaves its field at the value SetDefaults
        // gave it under OnDeserializing.
        SerializationInfoEnumerator infoEnumerator = info.GetEnumerator();
        while (infoEnumerator.MoveNext())
        {
            SerializationEntry entry = infoEnumerator.Current;

            switch (entry.Name)
            {
                // overallQuality is stored under Quality and shadowCascades under ShadowCascade;
                // renaming a key on only one side loses the value.
                case ("Quality"):
                    overallQuality = (int)entry.Value;
                    break;
                case ("ResolutionWidth"):
                    resolutionWidth = (int)entry.Value;
                    break;
                case ("ResolutionHeight"):
                    resolutionHeight = (int)entry.Value;
                    break;
                case ("ResolutionRefreshRate"):
                    resolutionRefreshRate = (int)entry.Value;
                    break;
                case ("VSync"):
                    vsync = (int)entry.Value;
                    break;
                case ("AmbientOcclusion"):
                    ambientOcclusion = (bool)entry.Value;
                    break;
                case ("Antialiasing"):
                    antialiasing = (bool)entry.Value;
                    break;
                case ("WaterQuality"):
                    waterQuality = (int)entry.Value;
                    break;
                case ("TextureQuality"):
                    textureQuality = (int)entry.Value;
                    break;
                case ("ShadowType"):
                    shadowType = (ShadowQuality)entry.Value;
                    break;
                case ("ShadowCascade"):
                    shadowCascades = (int)entry.Value;
                    break;
                case ("ShadowDistance"):
                    shadowDistance = (float)entry.Value;
                    break;
                case ("ShadowResolution"):
                    shadowResolution = (ShadowResolution)entry.Value;
                    break;
                case ("FPSIndex"):
                    fpsIndex = (int)entry.Value;
                    break;
                case ("ResolutionIndex"):
                    resolutionIndex = (int)entry.Value;
                    break;
                case ("FOVValue"):
                    FOVValue = (int)entry.Value;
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
        // Each key here must match a case label in the deserialization constructor.
        info.AddValue("Quality", overallQuality);
        info.AddValue("WaterQuality", waterQuality);
        info.AddValue("ResolutionWidth", resolutionWidth);
        info.AddValue("ResolutionHeight", resolutionHeight);
        info.AddValue("ResolutionRefreshRate", resolutionRefreshRate);
        info.AddValue("VSync", vsync);
        info.AddValue("AmbientOcclusion", ambientOcclusion);
        info.AddValue("Antialiasing", antialiasing);
        info.AddValue("TextureQuality", textureQuality);
        info.AddValue("ShadowType", shadowType);
        info.AddValue("ShadowCascade", shadowCascades);
        info.AddValue("ShadowDistance", shadowDistance);
        info.AddValue("ShadowResolution", shadowResolution);
        info.AddValue("FPSIndex", fpsIndex);
        info.AddValue("ResolutionIndex", resolutionIndex);
        info.AddValue("FOVValue", FOVValue);
    }

    /// <summary>
    /// Deserialize function that sets default values again when recreating from serialized data
    /// </summary>
    [OnDeserializing()]
    protected override void SetDefaults(StreamingContext sc)
    {
        // Base defaults run first, then these; the default constructor calls this too, so new and
        // partly loaded settings share the same starting values.
        base.SetDefaults(sc);

        overallQuality = 2;
        waterQuality = 2;
        vsync = 0;
        resolutionWidth = -1;
        resolutionHeight = -1;
        resolutionRefreshRate = -1;
        ambientOcclusion = true;
        antialiasing = true;
        textureQuality = 1;
        shadowType = ShadowQuality.All;
        shadowCascades = 4;
        shadowDistance = 150f;
        shadowResolution = ShadowResolution.High;
        fpsIndex = 1;
        resolutionIndex = -1;
        FOVValue = 50;
    }
    #endregion
}

#region References
/*
    https://msdn.microsoft.com/en-us/library/system.runtime.serialization.iserializable.aspx
*/
#endregion
