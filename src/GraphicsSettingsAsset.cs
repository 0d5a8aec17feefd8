/*
 * Keeps texture and shadow settings in an asset and moves them both ways between the asset and
 * Unity's QualitySettings. ApplyGraphicsSettingsToEngine passes every stored field through the
 * setters, and each setter records the value on the asset and writes it to the engine.
 * CopyToCurrentQuality reads the engine's current values back into the fields.
 */
using UnityEngine;


[CreateAssetMenu(fileName = "GraphicsSettingsAsset", menuName = "Dravelin/GraphicsSettingsAsset", order = 1)]
public class GraphicsSettingsAsset : ScriptableObject
{
    public TextureQuality textureQuality;
    // Shadows
    public ShadowQuality shadowQuality;
    public ShadowCascadeType shadowCascadeType;
    public float shadowDistance;    

    public void ApplyGraphicsSettingsToEngine()
    {     
        SetTextureQuality(textureQuality);

        SetShadowQuality(shadowQuality);
        SetShadowCascade(shadowCascadeType);
        SetShadowDistance(shadowDistance);
    }
    public void CopyToCurrentQuality()
    {
        // Quality runs opposite to masterTextureLimit. Limit 0 gives enum value 3, and limit 3
        // gives value 0. SetTextureQuality applies the same mapping in reverse.
        textureQuality = (TextureQuality)(3 - QualitySettings.masterTextureLimit);

        shadowQuality = QualitySettings.shadows;
        shadowCascadeType = (ShadowCascadeType)QualitySettings.shadowCascades;
        shadowDistance = QualitySettings.shadowDistance;
    }

    public void SetTextureQuality(TextureQuality textureQuality)
    {
        this.textureQuality = textureQuality;

        QualitySettings.masterTextureLimit = 3 - (int)textureQuality;
    }

    #region Shadow
    public void SetShadowQuality(ShadowQuality quality)
    {
        this.shadowQuality = quality;

        QualitySettings.shadows = quality;
    }

    public void SetShadowCascade(ShadowCascadeType type)
    {
        shadowCascadeType = type;
        QualitySettings.shadowCascades = (int)type;
    }

    public void SetShadowDistance(float distance)
    {
        shadowDistance = distance;        
        QualitySettings.shadowDistance = distance;
    }    
    #endregion
}
