/*
 * Forwards collisions on this object to the assigned Throwable, but only while the throwable's
 * physics collider is enabled.
 */
using UnityEngine;

public class ThrowableImpactCheck : MonoBehaviour
{
    [SerializeField]
    private Throwable throwable;
    private int lastInstanceIDImpact = 0;

    private void OnCollisionEnter(Collision collision)
    {
        if (!throwable.throwablePhysicsCollider.enabled)
            return;

        throwable.OnThrowablePhysicsImpact(collision);
    }
}
