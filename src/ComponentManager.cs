/*
 * Static per-type registry: each T gets one shared Value.
 */
using UnityEngine;

public class ComponentManager<T> : MonoBehaviour
{
    private static T component;

    public static T Value
    {
        get { return component; }
        set { component = value; }
    }
}
