using UnityEngine;

/// <summary>
/// One instance of T per scene, found on first use; a destroyed instance is looked up again.
/// </summary>
public class SingletonGeneric<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T singleton;

    public static T Singleton
    {
        get
        {
            if (singleton == null)
                singleton = FindObjectOfType<T>();
            return singleton;
        }
    }
}
