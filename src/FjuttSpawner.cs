/*
 * Landmark spawner that, once its ObjectSpawner reports a removed spawn, destroys its own
 * GameObject and sets the static landmarkRemoved flag, which all instances share; a NewSave scene
 * event clears the flag.
 */
using UnityEngine;

public class FjuttSpawner : LandmarkSpawner, SceneEventInterface
{
    public static bool landmarkRemoved = false;
    public FjuttSpawner() { }

    protected override void Start()
    {
        base.Start();
        spawner.OnRemoveSpawn += OnRemoveSpawn;
    }

    public void OnSceneEvent(SceneEvent sceneEvent)
    {
        if(sceneEvent == SceneEvent.NewSave)
        {
            landmarkRemoved = false;
        }
    }


    void OnRemoveSpawn(GameObject obj)
    {
        Destroy(this.gameObject);
        landmarkRemoved = true;
    }
}
