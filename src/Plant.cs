using Steamworks;
using UnityEngine;

/// <summary>
/// A crop growing in a cropplot slot. It grows from startScale to full size over growTime seconds
/// while its slot is watered. The host completes it when the time is reached and tells the
/// clients; only then is it fully grown.
/// </summary>
public class Plant : MonoBehaviour
{
    [Tooltip("The seed item that grows into this plant")]
    public Item_Base item;
    public PickupItem pickupComponent;
    public bool harvestable = true;
    [SerializeField] private float growTime = 600f;
    [SerializeField] private float startScale = 0.1f;

    [HideInInspector] public int plantationSlotIndex;
    [HideInInspector] public Cropplot cropplot;

    private float growTimer;
    private bool complete;
    private Vector3 fullScale;

    public float GrowTimer { get { return growTimer; } }

    private void Awake()
    {
        fullScale = transform.localScale;
        UpdateScale();
    }

    public virtual void Start()
    {
        UpdateScale();
    }

    private void Update()
    {
        if (complete || cropplot == null || !cropplot.plantationSlots[plantationSlotIndex].CanGrow)
            return;

        IncrementGrowTimer(Time.deltaTime);

        if (Dravelin_Network.IsHost && growTimer >= growTime)
        {
            Network_Player localPlayer = ComponentManager<Network_Player>.Value;
            localPlayer.Network.RPC(new Message_Plant_Complete(Messages.PlantManager_PlantComplete, localPlayer.PlantManager, cropplot, this), Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
            cropplot.SetPlantComplete(plantationSlotIndex);
        }
    }

    public bool FullyGrown()
    {
        return complete;
    }

    public virtual void Complete()
    {
        complete = true;
        SetGrowTimer(growTime);
    }

    public void SetGrowTimer(float seconds)
    {
        growTimer = Mathf.Clamp(seconds, 0f, growTime);
        UpdateScale();
    }

    public void IncrementGrowTimer(float seconds)
    {
        SetGrowTimer(growTimer + seconds);
    }

    /// <summary>
    /// Frees the slot, which dries out; removing the plant object is left to the pickup manager.
    /// </summary>
    public void PullRoots()
    {
        if (cropplot == null)
            return;

        PlantationSlot slot = cropplot.plantationSlots[plantationSlotIndex];
        slot.busy = false;
        slot.plant = null;
        slot.RemoveWater();
        cropplot = null;
    }

    private void UpdateScale()
    {
        transform.localScale = Vector3.Lerp(fullScale * startScale, fullScale, growTimer / growTime);
    }
}
