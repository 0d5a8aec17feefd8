/*
 * Orbits an object horizontally around its parent's position, with a speed and direction chosen
 * once in Start; with no parent it stays still.
 */
using System;
using Sirenix.OdinInspector;
using UnityEngine;
using Random = UnityEngine.Random;

public class SeagullPoint : MonoBehaviour
{
    [SerializeField] private Interval_Float rotationSpeedInterval;

    [SerializeField, ReadOnly] private float rotationSpeed;
    [SerializeField] private int directionModifier;

    void Start()
    {
        directionModifier = Random.Range(0, 2) == 0 ? -1 : 1;
        rotationSpeed = rotationSpeedInterval.GetRandomValue();
    }

    void Update()
    {
        // RotateAround takes degrees, so this is degrees per second, and the sign sets the orbit
        // direction.
        var currRotateSpeed = rotationSpeed * directionModifier;

        if (transform.parent != null)
        {
            transform.RotateAround(transform.parent.position, Vector3.up, currRotateSpeed * Time.deltaTime);
        }
    }
}
