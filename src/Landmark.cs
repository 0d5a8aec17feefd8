/*
 * Tracks a set of pickup items placed under a landmark so they can all be switched back on later.
 * On JoinGame it collects every child PickupItem, including inactive ones, and adds itself once to
 * WorldManager.AllLandmarks. Only the host then gives each networked item a fresh object index and
 * starts tracking it. ResetPickups and the position lookup both call Initialize first if the scene
 * event has not run yet.
 */
using System;
using UnityEngine;

public class Landmark : MonoBehaviour, SceneEventInterface
{
    public Action OnLandmarkReset;

    [Sirenix.OdinInspector.Title("WE set this manually, must be unique for every landmark")]
    public uint uniqueLandmarkIndex;

    [HideInInspector]
    public PickupItem[] items;

    private bool initialized;

    public void OnSceneEvent(SceneEvent sceneEvent)
    {
        if (sceneEvent == SceneEvent.JoinGame)
        {
            Initialize();
        }
    }

    private void Initialize()
    {
        initialized = true;

        // Passing true includes inactive children, so items that were already picked up
        // (deactivated) stay in the list and can be reactivated.
        items = transform.GetComponentsInChildren<PickupItem>(true);

        if (!WorldManager.AllLandmarks.Contains(this))
        {
            WorldManager.AllLandmarks.Add(this);
        }

        Dravelin_Network network = ComponentManager<Dravelin_Network>.Value;

        if (network == null)
        {
            Debug.LogError("Could not assign indexes to " + transform.name + " because Dravelin_Network was not found", gameObject);
            return;
        }

        // Clients stop here, so only the host hands out object indexes.
        if (!Dravelin_Network.IsHost)
            return;

        AssignItemIndexes();
    }

    //We can't have networked pickup items in the landmarks, since they will not exist in the inventory when we actually want to "collect" this item in the future, instead the reference to the item is in the landmark...
    //Resetting reactivates all pickup items of this landmark
    public void ResetPickups()
    {
        if (!initialized)
            Initialize();

        if (OnLandmarkReset != null)
            OnLandmarkReset();

        // The event is also broadcast by name to every component on this GameObject, so scripts
        // there can react without subscribing to the Action.
        SendMessage("OnLandmarkReset", SendMessageOptions.DontRequireReceiver);

        if (items != null)
        {
            foreach (PickupItem item in items)
            {
                item.gameObject.SetActive(true);
            }
        }
    }

    public PickupItem GetLandmarkItemByLocalPosition(Vector3 localPosition)
    {
        if(!initialized)
            Initialize();

        if (items != null)
        {
            // Items are identified by their position relative to the landmark root. The first item
            // within 0.01 units of the given position is returned, and null is returned if none is
            // that close.
            const float indexPrecision = 0.01f;

            foreach (PickupItem item in items)
            {
                Vector3 relativeItemPosition = Helper.GetLocalPositionComparedToRoot(this.transform, item.transform);
                float dist = Vector3.Distance(localPosition, relativeItemPosition);

                if (dist <= indexPrecision)
                    return item;
            }
        }

        return null;
    }

    public void AssignItemIndexes()
    {
        for (int i = 0; i < this.items.Length; i++)
        {
            PickupItem item = this.items[i];
            if (item == null)
                continue;

            if (item.networkID != null)
            {
                // Each networked item gets a new index from SaveAndLoad on every call, so calling
                // this again renumbers all of them.
                item.networkID.ObjectIndex = SaveAndLoad.GetUniqueObjectIndex();
                PickupObjectManager.StartTrackingPickup(item.networkID);
            }
        }
    }
}
