/*
 * Settings asset describing how one kind of object is placed on a surface. It holds the prefab
 * choice, the offset from the surface, whether the object aligns to the surface normal, random
 * rotation and scale ranges, and fixed custom rotation and scale values. HasValidPrefab and Prefab
 * decide which prefab is used, and CopySettings duplicates a setup from another asset.
 */
using UnityEngine;

public class ObjectPlacementAsset : ScriptableObject
{
    public int sortingOrder;
    public string assetName;
    [HideInInspector]
    public string tmpAssetName;
    public string parentName;
    public GameObject[] prefabs;
    public float offsetFromSurface;
    public bool randomizePrefab;
    public GameObject defaultPrefab;
    public bool alignToNormal = true;
    public bool manipulateRotation;
    public Vector3 minRotationOffset = Vector3.zero;
    public Vector3 maxRotationOffset = Vector3.zero;
    public bool manipulateScale;
    public bool uniformScale = true;
    public Vector3 minScale = Vector3.one;
    public Vector3 maxScale = Vector3.one * 2.0f;
    public float minUniformScale = 1f;
    public float maxUniformScale = 1f;

    /// <summary>
    /// True as soon as defaultPrefab is set. Otherwise prefabs must be non-empty with no null
    /// entry, so one empty slot out of three makes it false.
    /// </summary>
    public bool HasValidPrefab
    {
        get
        {
            if (defaultPrefab != null)
                return true;
            if (prefabs == null || prefabs.Length <= 0)
                return false;
            for (int i = 0; i < prefabs.Length; i++)
            {
                if (prefabs[i] == null)
                    return false;
            }
            return true;
        }
    }

    /// <summary>
    /// With randomizePrefab, each read picks a uniformly random entry; the integer Random.Range
    /// excludes its upper bound, so three prefabs give index 0 to 2. An empty array gives null.
    /// Without randomizePrefab the result is defaultPrefab, whatever prefabs holds.
    /// </summary>
    public GameObject Prefab
    {
        get
        {
            if (randomizePrefab)
            {
                return prefabs != null && prefabs.Length > 0 ? prefabs[Random.Range(0, prefabs.Length)] : null;
            }
            return defaultPrefab;
        }
    }

    //Custom Models
    public float Custom_YRotation;
    public float Custom_ZRotation;
    public Vector3 Custom_Scale = Vector3.one;

    /// <summary>
    /// Copies every setting except sortingOrder, and copies the names only when copyName is set.
    /// Because prefabs is an array reference, both assets then share the same array.
    /// </summary>
    public void CopySettings(ObjectPlacementAsset otherAsset, bool copyName)
    {
        if (copyName)
        {
            assetName = otherAsset.assetName;
            tmpAssetName = otherAsset.tmpAssetName;
        }
        parentName = otherAsset.parentName;
        prefabs = otherAsset.prefabs;
        alignToNormal = otherAsset.alignToNormal;
        offsetFromSurface = otherAsset.offsetFromSurface;
        randomizePrefab = otherAsset.randomizePrefab;
        defaultPrefab = otherAsset.defaultPrefab;
        manipulateRotation = otherAsset.manipulateRotation;
        minRotationOffset = otherAsset.minRotationOffset;
        maxRotationOffset = otherAsset.maxRotationOffset;
        manipulateScale = otherAsset.manipulateScale;
        uniformScale = otherAsset.uniformScale;
        minScale = otherAsset.minScale;
        maxScale = otherAsset.maxScale;
        minUniformScale = otherAsset.minUniformScale;
        maxUniformScale = otherAsset.maxUniformScale;
        Custom_YRotation = otherAsset.Custom_YRotation;
        Custom_ZRotation = otherAsset.Custom_ZRotation;
        Custom_Scale = otherAsset.Custom_Scale;
    }
}
