/*
 * Radar spawner spawn data; HasSpawnPosition counts Vector3.zero as unset, so a position exactly
 * at the origin reads as absent.
 */
using System;
using UnityEngine;

[System.Serializable]
public class RecieverInfo
{
    public RadarSpawner radarSpawner;
    public Transform spawnPoint;
    public Vector3 spawnPosition;

    public bool HasSpawnPoint { get { return spawnPoint != null; } }
    public bool HasSpawnPosition { get { return spawnPosition != Vector3.zero; } }
}
