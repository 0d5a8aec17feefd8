/*
 * Scene component holding the state of an object placement tool: the selected asset, raycast mask,
 * root transform, custom mode flag, the ghost preview, and the scale and rotate sensitivities. It
 * has no logic of its own.
 */
using UnityEngine;

public class ObjectPlacementScript : MonoBehaviour
{
    [HideInInspector]
    public LayerMask raycastMask;
    public ObjectPlacementAsset selectedAsset;
    [HideInInspector]
    public Transform root;
    [HideInInspector]
    public bool customMode;
    [HideInInspector]
    public Transform ghostParent;
    [HideInInspector]
    public PlacementGhost ghost = new PlacementGhost();
    [HideInInspector]
    public string assetPath;
    [HideInInspector]
    public float scaleSensitivity = 1f;
    [HideInInspector]
    public float rotateSensitivity = 2f;
}

public class PlacementGhost
{
    public Transform transform;
    public GameObject prefabObject;
}
