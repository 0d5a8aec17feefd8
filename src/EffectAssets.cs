/*
 * Holds tunable effect values as editor-created assets. One asset holds the blood splatter screen
 * time and fade speeds. The other holds camera shake settings, and its ShakerInstance property
 * turns them into a CameraShakeInstance with the position and rotation influence copied on.
 */
using UnityEngine;
using EZCameraShake;

#region Body Effects
[CreateAssetMenu(fileName = "BloodSplatterAsset", menuName = "Dravelin/BloodSplatterAsset", order = 1)]
public class BloodSplatterAsset : ScriptableObject
{
    public float timeOnScreen = 2.0f;
    public float fadeInSpeed = 6.0f; // fast fade in on hit
    public float fadeOutSpeed = 0.3f; // slow fade out after stop of continues hit
}
#endregion


#region Camera Effects
[CreateAssetMenu(fileName = "CameraShakeAsset", menuName = "Dravelin/CameraShakeAsset", order = 1)]
public class CameraShakerAsset : ScriptableObject
{
    public float magnitude;
    public float roughness;

    public float fadeInTime;
    public float fadeOutTime;

    public Vector3 positionInfluence;
    public Vector3 rotationInfluence;

    public CameraShakeInstance ShakerInstance
    {
        get
        {
            // Each read builds a separate instance, so changing the asset only affects shakes
            // requested afterwards.
            return new CameraShakeInstance(magnitude, roughness, fadeInTime, fadeOutTime)
            {
                PositionInfluence = this.positionInfluence,
                RotationInfluence = this.rotationInfluence
            };
        }
    }
}
#endregion
