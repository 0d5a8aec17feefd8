using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pool of prefab instances where an inactive object counts as free and an active one as in use.
/// Callers return an object by deactivating it.
/// </summary>
[System.Serializable]
public class ObjectPool
{
    [SerializeField]
    private GameObject objectPrefab;
    [SerializeField]
    private int initialPoolSize = 50;
    [SerializeField]
    private bool canGrow = true;
    [SerializeField]
    public int poolDuplicateIndex = 0;
    public string name;

    private List<GameObject> pool = new List<GameObject>();

    public List<GameObject> Objects
    {
        get { return pool; }
    }

    public void Initialize()
    {
        // With no prefab the pool stays empty; GetObject can then only grow.
        if (objectPrefab == null)
        {
            Debug.LogError("Could not instantiate pool prefab, prefab was null. Regarding: " + name);
            return;
        }

        for (int i = 0; i < initialPoolSize; i++)
        {
            AddObjectToPool();
        }
    }

    /// <summary>
    /// Returns the first inactive object in the pool. If no inactive objects are present we try adding a new object
    /// to the pool, if this fails, we return null.
    /// </summary>
    /// <param name="returnObjectActive"></param>
    /// <returns></returns>
    public GameObject GetObject(bool returnObjectActive)
    {
        // go through all object in pool searching for the first inactive one
        for (int i = 0; i < pool.Count; i++)
        {
            GameObject obj = pool[i];

            // Entries destroyed elsewhere compare equal to null in Unity. They are dropped, and i
            // is stepped back so the element shifted into slot i is not skipped.
            if (obj == null)
            {
                pool.RemoveAt(i);
                i--;
                continue;
            }

            if (!obj.activeSelf)
            {
                if (returnObjectActive)
                    obj.SetActive(true);
                return obj;
            }
        }

        // if we get here, no inactive objects are in the pool
        // we can optionally add more to the pool
        if (canGrow && objectPrefab != null)
        {
            var newObj = AddObjectToPool();

            if (returnObjectActive)
                newObj.SetActive(true);

            return newObj;
        }

        // nothing available and can't grow, return null
        return null;
    }

    /// <summary>
    /// New objects start inactive under the pool manager's transform, so they count as free until
    /// handed out.
    /// </summary>
    private GameObject AddObjectToPool()
    {
        GameObject obj = GameObject.Instantiate(objectPrefab, Vector3.zero, Quaternion.identity);
        pool.Add(obj);
        obj.transform.SetParent(PoolManager.Transform);
        obj.SetActive(false);

        return obj;
    }
}
