/*
 * Swaps a block's mesh whenever its health changes, picking the first listed mesh whose threshold
 * is at or below the current normalized health.
 */
using UnityEngine;
using System;
using Sirenix.OdinInspector;

[Serializable]
public class DamageConnection
{
    [Title("Mesh is visible when above this %")]
    [Range(0, 1)]
    public float damagePercent;
    public Mesh mesh;

}

[RequireComponent(typeof(Block))]
public class Block_DamageVisual : MonoBehaviour
{
    [SerializeField] private DamageConnection[] damageConnections;
    [SerializeField] private MeshFilter meshFilter;
    void Awake()
    {
        GetComponent<Block>().Action_OnHealthChange += OnHealthChange;
    }
    public void OnHealthChange(Block block)
    {
        for (int i = 0; i < damageConnections.Length; i++)
        {
            // Order matters: with thresholds 0.66, 0.33, 0 and health 0.5, the 0.33 mesh wins.
            if (damageConnections[i].damagePercent > block.NormalizedHealth)
                continue;

            meshFilter.sharedMesh = damageConnections[i].mesh;
            break;
        }
    }
}
