/*
 * Tracks whether this trigger overlaps a collider on a layer in edgeMask, and which one.
 */
using UnityEngine;

public class JumpOutOfWaterChecker : MonoBehaviour
{
    public bool isCloseToEdge = false;
    public LayerMask edgeMask;

    public GameObject edge;

    void OnTriggerStay(Collider other)
    {
        // Shifting 1 by the layer gives its mask bit; for example, layer 8 gives 256.
        if((1 << other.transform.gameObject.layer & edgeMask) != 0)
        {
            isCloseToEdge = true;
            edge = other.gameObject;
        }
    }

    void OnTriggerExit(Collider other)
    {
        if ((1 << other.transform.gameObject.layer & edgeMask) != 0)
        {
            isCloseToEdge = false;
            edge = null;
        }
    }
}
