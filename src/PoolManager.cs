using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;

/// <summary>
/// Holds named object pools; the same name may appear more than once, told apart by
/// poolDuplicateIndex.
/// </summary>
public class PoolManager : MonoBehaviour
{
    public static Transform Transform;

    [ListDrawerSettings(Expanded = true, ShowItemCount = true, ShowPaging = false)] 
    public List<ObjectPool> objectPools = new List<ObjectPool>();

    private void Awake()
    {
        // Registered in Awake so ParticleManager and others can find it from Start.
        ComponentManager<PoolManager>.Value = this;
        Transform = this.transform;

        foreach(ObjectPool objectPool in objectPools)   
        {
            objectPool.Initialize();
        }
    }

    /// <summary>
    /// Gets an object from the pool with the passed in name. poolDuplicateIndex = the pool we're gonna access if there are duplicate pools with the same name
    /// </summary>
    /// <param name="poolName">The name of the pool were passing over</param>
    /// <returns>An instanitiated object so that another class does not get a prefab</returns>
    public GameObject GetObject(string poolName, bool returnObjectActive = true, int poolDuplicateIndex = 0)
    {
        for(int i = 0; i < objectPools.Count; i++)  
        {
            ObjectPool pool = objectPools[i];

            if (pool.name == poolName && pool.poolDuplicateIndex == poolDuplicateIndex)
            {
                return pool.GetObject(returnObjectActive);
            }
        }

        Debug.Log("Tried to access pool with name [" + poolName + "] from pool manager but there was no pool with that name");
        return null;
    }

    /// <summary>
    /// Returns a copy of all pools that have the specified name
    /// </summary>
    /// <param name="poolName"></param>
    /// <returns></returns>
    public List<ObjectPool> GetPoolsByName(string poolName)
    {
        List<ObjectPool> pools = null;

        foreach (ObjectPool pool in objectPools)
        {
            if (pool.name == poolName)
            {
                if (pools == null) { pools = new List<ObjectPool>(); }
                pools.Add(pool);
            }
        }

        return pools;
    }


    /// <summary>
    /// Returns an object to this pool manager
    /// </summary>
    public static void ReturnObject(GameObject obj)
    {
        if(obj.transform.parent != Transform)
        {
            obj.transform.SetParent(Transform);
        }

        obj.SetActive(false);
    }

    /// <summary>
    /// Call this to get the total amount of duplicates of a pool given the name of that pool
    /// </summary>
    /// <returns></returns>
    public int GetDuplicatePoolCount(string poolName)
    {
        int count = 0;

        for(int i = 0; i < objectPools.Count; i++)
        {
            if(objectPools[i].name == poolName)
            {
                count++;
            }
        }

        return count;
    }
}
