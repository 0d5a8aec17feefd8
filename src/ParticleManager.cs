/*
 * Static front to the pool manager for particle effects: each PlaySystem overload takes a pooled
 * object and positions it before activating it, returning null when no object comes back. The pool
 * reference is set in Start, so calls must come after a ParticleManager has started.
 */
using UnityEngine;

public class ParticleManager : MonoBehaviour {

    private static PoolManager poolManager;

    private void Start() {
        poolManager = ComponentManager<PoolManager>.Value;
    }

    public static GameObject PlaySystem(string poolName, Vector3 position, bool activateSystem = true) {
        GameObject obj = poolManager.GetObject(poolName, false);

        if (obj != null) {
            obj.transform.position = position;

            if (activateSystem && !obj.activeSelf) {
                obj.SetActive(true);
            }
        }
        return obj;
    }

    public static GameObject PlaySystem(string poolName, Vector3 position, Quaternion rotation, bool activateSystem = true) {
        // Passes false so the rotation is applied before the object is switched on.
        GameObject obj = PlaySystem(poolName, position, false);
        if (obj != null) {
            obj.transform.rotation = rotation;

            if (activateSystem && !obj.activeSelf) {
                obj.SetActive(true);
            }
        }
        return obj;
    }

    public static GameObject PlaySystem(string poolName, Vector3 position, Transform parent, bool activateSystem = true) {
        // Here activation happens before parenting, unlike the rotation overload.
        GameObject obj = PlaySystem(poolName, position, activateSystem);
        if (obj != null) {
            obj.transform.SetParent(parent);
        }

        return obj;
    }
}
