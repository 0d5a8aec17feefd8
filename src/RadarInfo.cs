/*
 * Serializable pair of a 2D direction toward a target and a length to it.
 */
using UnityEngine;

[System.Serializable]
public class RadarInfo
{
    public Vector2 dirToTarget;
    public float lengthToTarget;
}
