/*
 * Per-item build data: the block prefabs an item can place, chosen by DPS type through
 * GetBlockPrefab, plus placement flags and the current Y rotation.
 */
using UnityEngine;

[System.Serializable]
public class ItemInstance_Buildable
{
    [SerializeField] private Block[] blockPrefabs;
    [SerializeField] private bool reselectOnBuild;
    [SerializeField] private bool placeable;
    [HideInInspector] public float currentRotationY;

    public ItemInstance_Buildable(Block defaultBuildablePrefab, bool reselectOnBuild, bool placeable)
    {
        blockPrefabs = new Block[1];
        blockPrefabs[0] = defaultBuildablePrefab;
        this.reselectOnBuild = reselectOnBuild;
        this.placeable = placeable;
    }

    public bool ReselectOnBuild { get { return reselectOnBuild; } }
    public bool Placeable { get { return placeable; } }

    public ItemInstance_Buildable Clone()
    {
        // This is a shallow copy, so the clone shares the blockPrefabs array but keeps its own
        // currentRotationY.
        return (ItemInstance_Buildable)this.MemberwiseClone();
    }

    public Block GetBlockPrefab(DPS type)
    {
        if (blockPrefabs == null || blockPrefabs.Length <= 0)
            return null;

        if (type == DPS.None)
            return blockPrefabs[0];

        for (int i = 0; i < blockPrefabs.Length; i++)
        {
            DPS dps = blockPrefabs[i].dpsType;
            // FloorAndCeiling accepts the first Floor or Ceiling prefab: for example, [Wall,
            // Floor] returns Floor. If nothing matches, the method returns null.
            if (dps == type || (type == DPS.FloorAndCeiling && (dps == DPS.Ceiling || dps == DPS.Floor)))
                return blockPrefabs[i];
        }

        return null;
    }
}
