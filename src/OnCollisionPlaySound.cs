using FMODUnity;
using UnityEngine;

/// <summary>
/// Plays a sound where this object hits something, while active.
/// </summary>
public class OnCollisionPlaySound : MonoBehaviour
{
    public bool active;
    [SerializeField, EventRef] private string eventRef_collision;

    private void OnCollisionEnter(Collision collision)
    {
        if (active)
            RuntimeManager.PlayOneShot(eventRef_collision, transform.position);
    }
}
