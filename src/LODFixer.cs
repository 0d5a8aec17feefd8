/*
 * Builds a LODGroup's levels once from an inspector list of renderers and screen heights, then
 * removes this component. Awake rebinds every listed renderer to a same-named child of this
 * object, sets isDirty so the OnValidate rebuild actually runs, and then destroys the component.
 * Each level is forced at least 0.05 below the one before it.
 */
using UnityEngine;

[System.Serializable]
public class LODFixer_LOD
{
    [HideInInspector]
    public string name;
    public Renderer[] renderers;
    [Range(0, 1f)]
    public float screenHeight;
}

public class LODFixer : MonoBehaviour
{
    public LODFixer_LOD[] lods;

    LODGroup lodGroup;

    bool isDirty;

    void Awake()
    {
        isDirty = true;

        if (lodGroup == null)
            lodGroup = GetComponent<LODGroup>();

        foreach (var lod in lods)
        {
            for (int i = 0; i < lod.renderers.Length; i++)
            {
                // Transform.Find searches under this transform by name, so each listed renderer
                // needs a child with exactly that name.
                lod.renderers[i] = transform.Find(lod.renderers[i].transform.name).GetComponent<Renderer>();
            }
        }

        OnValidate();

        // Only this component is destroyed; the LODGroup keeps the levels that OnValidate just
        // set.
        Destroy(this);
    }
    
    void OnValidate()
    {
        if (!isDirty)
            return;

        isDirty = false;

        if (lodGroup == null)
            lodGroup = GetComponent<LODGroup>();

        LOD[] _lods = new LOD[lods.Length];

        for (int i = 0; i < _lods.Length; i++)
        {
            if (lods[i].renderers != null)
                _lods[i].renderers = lods[i].renderers;

            _lods[i].screenRelativeTransitionHeight = lods[i].screenHeight;

            // If this LOD SHOULD be lower than the previous, but higher, fix it by setting it to the previous - 0.05
            if (i != 0 && _lods[i].screenRelativeTransitionHeight > _lods[i - 1].screenRelativeTransitionHeight - 0.05f)
            {
                // Example: heights 0.6 then 0.58. Since 0.58 is above 0.55, it becomes 0.55, and
                // that value is also written back to the inspector entry.
                _lods[i].screenRelativeTransitionHeight = _lods[i - 1].screenRelativeTransitionHeight - 0.05f;
                lods[i].screenHeight = _lods[i].screenRelativeTransitionHeight;
            }
        }

        lodGroup.SetLODs(_lods);
    }
}
