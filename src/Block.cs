/*
 * Holds the state of one placed building piece: health, paint color, colliders that are switched
 * off while placing, overlap and stability checks, and save data. Awake must run before
 * SetInstanceColor and IsOverlapping, because it caches the OccupyingComponent they use. All
 * health changes pass through SetHealth, so Damage and Repair both notify Action_OnHealthChange
 * before a block at zero or below is removed over the network. Paint values go to every renderer
 * through one reused MaterialPropertyBlock.
 */
using Sirenix.OdinInspector;
using Steamworks;
using UnityEngine;


[RequireComponent(typeof(OccupyingComponent))]
public class Block : MonoBehaviour_ID
{
    [Title("Settings")]
    public RGDSortingOrder rgdSortingOrder = RGDSortingOrder.Block;
    /// <summary>
    /// Invoked whenever the health of this block changes
    /// </summary>
    public System.Action<Block> Action_OnHealthChange;
    [SerializeField] private int health = 100;
    [SerializeField] private int maxHealth = 100;
    public bool canBeRemoved = true;
    public bool snapsToQuads = true;
    public DPS dpsType;
    public Axis perpendicularAxis;
    public Item_Base buildableItem;
    public BlockCollisionMask blockCollisionMask;
    [FoldoutGroup("Rotate settings")]
    [SuffixLabel("Deg")]
    [ShowIf("isRotateable")]
    public float rotateAmount = 90;
    [FoldoutGroup("Pivot settings")]
    public Vector3 pivotOffset = Vector3.zero;

    /// <summary>
    /// This MonoBehaviour_Network is of the parent network creator object containing this Block Script
    /// </summary>
    public MonoBehaviour_Network networkedBehaviour;

    [Title("Build settings")]
    public bool paintable;
    public bool snapsToTopCollider;
    [FoldoutGroup("Rotate settings")]
    public bool isRotateable;
    [FoldoutGroup("Rotate settings"), ShowIf("isRotateable")]
    public bool canRotateFreely;
    [ShowIf("isRotateable"), FoldoutGroup("Rotate settings")]
    public bool forceRotationToQuadDirection;
    [Title("Flip pivot offset based on surface side"),FoldoutGroup("Pivot settings")]
    public bool flipPivot;

    [Title("Destroy setting"), Tooltip("Unique item name of item to return when the block is destroyed, leave empty if no item should be returned")]
    public Item_Base itemToReturnOnDestroy;

    [Title("On/Off colliders... Off when placing")]
    public Collider[] onoffColliders;

    [Space(20), HideInInspector]
    public OccupyingComponent occupyingComponent;

    [Title("Colliderprefab settings (If stablecomponent is set, colliderprefab will be ignored)")]
    public StableComponent stableComponent;
    public string colliderPrefabPoolname;
    [HideInInspector]
    public Transform colliderPrefab;
    MaterialPropertyBlock matPropBlock;
    ColorValue currentColorValue;
    /// <summary>
    /// Shared by all blocks and looked up lazily, in Start or on the first IsStable call.
    /// </summary>
    static ColliderPrefabEnabler colliderPrefabEnabler;

    public float NormalizedHealth
    {
        get
        {
            // The ratio is clamped to 0..1, so health 150 of 100 gives 1 and health -20 gives 0.
            return Mathf.Clamp((float)health / maxHealth, 0, 1);
        }
    }

    public int MaxHealth
    {
        get
        {
            return maxHealth;
        }
        set
        {
            maxHealth = value;
        }
    }

    public int Health
    {
        get
        {
            return health;
        }
    }

    protected virtual void Awake()
    {
        stableComponent = GetComponent<StableComponent>();
        occupyingComponent = GetComponent<OccupyingComponent>();
    }

    protected virtual void Start()
    {
        if (colliderPrefabEnabler == null)
        {
            colliderPrefabEnabler = ComponentManager<ColliderPrefabEnabler>.Value;
        }
    }
    /// <summary>
    /// Disables all onOff colliders.
    /// </summary>
    public void OnStartingPlacement()
    {
        // Null entries are logged and skipped instead of stopping the loop.
        foreach (var col in onoffColliders)
        {
            if (col != null)
                col.enabled = false;
            else
                Debug.Log("OnOffCollider is null on " + transform.name);
        }
    }
    /// <summary>
    /// Enables all onOff colliders and calls OnBlockPlaced on all sendMessageReceivers.
    /// </summary>
    public virtual void OnFinishedPlacement()
    {
        foreach (var col in onoffColliders)
        {
            if (col != null)
                col.enabled = true;
            else
                Debug.Log("OnOffCollider is null on " + transform.name);
        }

        // Reaches OnBlockPlaced on every component of this GameObject, and having no receiver
        // raises no error.
        SendMessage("OnBlockPlaced", SendMessageOptions.DontRequireReceiver);
    }

    public void Damage(int damage)
    {
        // There is no lower bound: 30 health taking 50 damage becomes -20 and triggers removal in
        // SetHealth.
        SetHealth(health - damage);
    }

    public void SetHealth(int newHealth)
    {
        health = newHealth;

        //notifies the health change listeners
        if (Action_OnHealthChange != null)
        {
            // Listeners run before the removal check, so they also see a final value of zero or
            // below.
            Action_OnHealthChange(this);
        }

        //remove block when health is <=0
        if (health <= 0)
        {
            BlockCreator.RemoveBlockNetwork(this);
            return;
        }
    }

    /// <summary>
    /// Checks if this block is colliding with another block using the occupyingcomponent
    /// </summary>
    /// <returns></returns>
    public OverlappType IsOverlapping()
    {
        if (occupyingComponent == null)
            return OverlappType.None;
        return occupyingComponent.IsCollidingWithOtherBlocks(blockCollisionMask, this);
    }

    public void Repair(int amount)
    {
        // Capped at maxHealth: 80 health repaired by 50 becomes 100. The new value is then set
        // locally and sent to the other peers.
        int newHealth = health + amount;
        if (newHealth > maxHealth)
            newHealth = maxHealth;

        SetHealth(newHealth);
        BlockCreator.UpdateHealthNetwork(this);
    }

    public bool CanBeRepaired()
    {
        return health < maxHealth;
    }

    public void SetInstanceColor(ColorValue colorValue)
    {
        // Stored before the renderers are updated, so HasColor and GetUniqueColorIndex report it.
        currentColorValue = colorValue;
        //set instance color
        if (matPropBlock == null)
        {
            matPropBlock = new MaterialPropertyBlock();
        }

        for (int i = 0; i < occupyingComponent.renderers.Length; i++)
        {
            Renderer rend = occupyingComponent.renderers[i];
            // Reads each renderer's current block first, so properties other than these four are
            // kept when the reused block is written back.
            rend.GetPropertyBlock(matPropBlock);
            // Color index 0 turns the paint switch off; any other index turns it on.
            matPropBlock.SetFloat("_PaintSwitch", colorValue.uniqueColorIndex == 0 ? 0 : 1);
            matPropBlock.SetFloat("_Hue", currentColorValue.hue);
            matPropBlock.SetFloat("_Saturation", currentColorValue.saturation);
            matPropBlock.SetFloat("_Value", currentColorValue.value);
            rend.SetPropertyBlock(matPropBlock);
        }
    }

    public bool HasColor(ColorValue colorValue)
    {
        // A block that was never painted counts as having color index 0.
        if (currentColorValue == null)
        {
            if (colorValue.uniqueColorIndex == 0)
            {
                return true;
            }
            return false;
        }
        return currentColorValue.uniqueColorIndex == colorValue.uniqueColorIndex;
    }

    public uint GetUniqueColorIndex()
    {
        if (currentColorValue == null)
            return 0;
        return currentColorValue.uniqueColorIndex;
    }

    public bool IsStable()
    {
        if (stableComponent != null)
            return stableComponent.IsStable();

        if (colliderPrefabEnabler == null)
        {
            colliderPrefabEnabler = ComponentManager<ColliderPrefabEnabler>.Value;
        }

        // The collider prefab is attached only for the check, and detached again afterwards when
        // it was not already attached, so the block's earlier state is kept.
        bool hasColliderPrefab = colliderPrefab != null;
        if (!hasColliderPrefab)
        {
            //Toggle the colliderprefab
            colliderPrefabEnabler.AttachColliderPrefab(this);
        }

        bool isStable = stableComponent.IsStable();

        if (!hasColliderPrefab)
        {
            colliderPrefabEnabler.DetachColliderPrefab(this);
        }

        return isStable;
    }

    public bool IsWalkable()
    {
        // True for exactly three item unique indices.
        return buildableItem.UniqueIndex == 2
            || buildableItem.UniqueIndex == 1
            || buildableItem.UniqueIndex == 8;
    }

    public override RGD Serialize_Save()
    {
        //dont save networked blocks as it will be handled by the network creator parent
        if (networkedBehaviour == null && buildableItem != null)
        {
            return new RGD_Block(RGDType.Block, this);
        }
        else
        {
            return null;
        }
    }
}
