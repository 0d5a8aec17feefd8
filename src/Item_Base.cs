/*
 * ScriptableObject asset describing one item kind. It holds its identity (unique name and index),
 * type, maximum uses and bar gradient, plus optional settings blocks for each feature. Initialize
 * sets these values only on its first call on an instance, and later calls are ignored. CompareTo
 * sorts items by unique index. The cookable and consumable settings classes expose their
 * serialized fields read-only and offer shallow copies through Clone.
 */
using System;
using UnityEngine;

[CreateAssetMenu(fileName = "Item_Base", menuName = "Dravelin/Item_Base", order = 1)]
public class Item_Base : ScriptableObject, IComparable<Item_Base> {
	public string UniqueName {
		get {
			return this.uniqueName;
		}
		private set {
			this.uniqueName = value;
		}
	}
	public int UniqueIndex {
		get {
			return this.uniqueIndex;
		}
		private set {
			this.uniqueIndex = value;
		}
	}
	public int MaxUses {
		get {
			return this.maxUses;
		}
	}
	public Gradient BarGradient {
		get {
			return this.barGradient;
		}
	}

	[SerializeField]
	private ItemType type;
	[SerializeField]
	private string uniqueName;
	[SerializeField]
	private int uniqueIndex;

	private bool hasBeenInitialized;

	[SerializeField]
	private Gradient barGradient;

	public ItemInstance_Cookable settings_cookable;
	public ItemInstance_Consumeable settings_consumeable;
	public ItemInstance_Usable settings_usable;
	public ItemInstance_Inventory settings_Inventory;
	public ItemInstance_Buildable settings_buildable;
	public ItemInstance_Equipment settings_equipment;
	public ItemInstance_Recipe settings_recipe;

	[SerializeField]
	private int maxUses = 1;

	public void Initialize(int uniqueIndex, string uniqueName, ItemType type, int maxUses) {
		if (this.hasBeenInitialized) {
			return;
		}
		this.hasBeenInitialized = true;
		this.uniqueIndex = uniqueIndex;
		this.uniqueName = uniqueName;
		this.type = type;
		this.maxUses = maxUses;
	}

	private void OnValidate() {
	}

	public int CompareTo(Item_Base other) {
		// Throws NullReferenceException if other is null.
		return this.uniqueIndex.CompareTo(other.uniqueIndex);
	}

	// Expose
	public ItemType GetType() {
		// This hides object.GetType. Calls made through an Item_Base reference return ItemType,
		// and calls made through object still return System.Type.
		return this.type;
	}
}

[Serializable]
public class ItemInstance_Cookable {
	public float CookingTime {
		get {
			return this.cookTime;
		}
	}
	public Cost CookingResult {
		get {
			return this.cookingResult;
		}
	}
	public int CookingSlotsRequired {
		get {
			return this.cookingSlotsRequired;
		}
	}

	[SerializeField]
	private Cost cookingResult;
	[SerializeField]
	private float cookTime = 1f; // Seconds
	[SerializeField]
	private int cookingSlotsRequired = 1;

	public ItemInstance_Cookable(int cookingSlotsRequired, float cookTime, Cost cookingResult) {
		this.cookingSlotsRequired = cookingSlotsRequired;
		this.cookTime = cookTime;
		this.cookingResult = cookingResult;
	}

	public ItemInstance_Cookable Clone() {
		// The copy is shallow, so the clone shares the same Cost instance as cookingResult.
		return (ItemInstance_Cookable)this.MemberwiseClone();
	}
}

[Serializable]
public class ItemInstance_Consumeable {
	public FoodType FoodType {
		get {
			return this.foodType;
		}
	}
	public float HungerYield {
		get {
			return this.hungerYield;
		}
	}
	public float ThirstYield {
		get {
			return this.thirstYield;
		}
	}
	public bool IsRaw {
		get {
			return this.isRaw;
		}
	}
	public Cost ItemAfterUse {
		get {
			return this.itemAfterUse;
		}
	}

	[SerializeField]
	private FoodType foodType; // Determines which filter will be used to absorb hunger & thirst
	[SerializeField]
	private float hungerYield;
	[SerializeField]
	private float thirstYield;
	[SerializeField]
	private Cost itemAfterUse;
	[SerializeField]
	private bool isRaw = true;

	public ItemInstance_Consumeable(float hungerYield, float thirstYield, bool isRaw, Cost itemAfterUse, FoodType foodType) {
		this.hungerYield = hungerYield;
		this.thirstYield = thirstYield;
		this.isRaw = isRaw;
		this.itemAfterUse = itemAfterUse;
		this.foodType = foodType;
	}

	public ItemInstance_Consumeable Clone() {
		// The copy is shallow, so the clone shares the same itemAfterUse Cost.
		return (ItemInstance_Consumeable)this.MemberwiseClone();
	}
}
