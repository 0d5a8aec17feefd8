/*
 * One planting spot: tracks whether it is occupied, its plant and its water state, and mirrors the
 * water state onto the renderer's "_Wet" shader value. A plant grows only while the slot is busy,
 * holds a plant and is watered.
 */
using UnityEngine;

[System.Serializable]
public class PlantationSlot
{
    [HideInInspector] public bool busy;
    [HideInInspector] public Plant plant;
    [HideInInspector] public bool hasWater;

    public Transform transform;
    public Renderer renderer;

    private MaterialPropertyBlock materialProp;
    public bool CanGrow { get { return busy && plant != null && hasWater; } }

    public void AddWater(bool playEffects = true)
    {
        this.hasWater = true;
        if (renderer != null)
        {
            if (materialProp == null)
                materialProp = new MaterialPropertyBlock();
            // Reading the existing block first keeps the renderer's other per-renderer properties
            // while only "_Wet" changes; the block is created on first use.
            this.renderer.GetPropertyBlock(materialProp);
            this.materialProp.SetFloat("_Wet", 1);
            renderer.SetPropertyBlock(materialProp);
        }

        if (playEffects)
            ParticleManager.PlaySystem("WaterPlant", this.transform.position, Quaternion.LookRotation(this.transform.up), true);
    }

    public void RemoveWater()
    {
        this.hasWater = false;
        if (renderer != null)
        {
            if (materialProp == null)
                materialProp = new MaterialPropertyBlock();
            this.renderer.GetPropertyBlock(materialProp);
            this.materialProp.SetFloat("_Wet", 0);
            renderer.SetPropertyBlock(materialProp);
        }
    }
}
