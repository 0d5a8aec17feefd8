/*
 * Holds a rope reference; its per-frame update does nothing.
 */
using UnityEngine;
using Obi;

public class Testing2 : MonoBehaviour
{
    public ObiRope rope;

    void Update ()
    {
        
    }
}
