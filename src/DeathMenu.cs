using UnityEngine;

/// <summary>
/// The screen shown while the local player is dead; its button respawns at the nearest bed.
/// </summary>
public class DeathMenu : MonoBehaviour
{
    public void Button_Respawn()
    {
        ComponentManager<BedManager>.Value.Button_Respawn();
    }
}
