using UnityEngine;

/// <summary>
/// Keeps an object's whole hierarchy alive across scene loads.
/// </summary>
public static class DontDestroyOnLoadManager
{
    public static void AddGameObject(GameObject gameObject)
    {
        // Only a root object can outlive the scene, so the object's root is kept.
        Object.DontDestroyOnLoad(gameObject.transform.root.gameObject);
    }
}
