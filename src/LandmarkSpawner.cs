/*
 * Base for landmark spawners. Awake caches the required ObjectSpawner, Start subscribes OnSpawn to
 * its spawn callback, and each spawned object that carries a Landmark then has ResetPickups
 * called.
 */
using UnityEngine;

[RequireComponent(typeof(ObjectSpawner))]
public class LandmarkSpawner : MonoBehaviour
{
    [HideInInspector]
    public ObjectSpawner spawner;

    protected virtual void Awake()
    {
        spawner = GetComponent<ObjectSpawner>();
    }

    protected virtual void Start()
    {
        spawner.spawnCallStack += OnSpawn;
    }

    protected virtual void OnSpawn(GameObject obj)
    {
        if(obj != null)
        {
            Landmark l = obj.GetComponent<Landmark>();
            if(l != null)
            {
                l.ResetPickups();
            }
        }
    }
}
