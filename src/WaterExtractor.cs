/*
 * Hover-driven extraction station. While the mouse is over it, its BuildingUI cost display is
 * shown. While requirements are unmet, pressing Interact with a required hotbar item removes one
 * and records it, either as the cup or as another visible thatch child. Once requirements are met,
 * holding Interact fills extractionTimer, and reaching extractionTime clears the inserted items
 * and gives one water cup. The inventory reference is static and shared by every extractor.
 */
using UnityEngine;

public class WaterExtractor : MonoBehaviour {
	private static PlayerInventory inventory;
	[SerializeField]
	[Header("Finds extract items by child named: ExtractItemParent")]
	[Header("Item to extract from")]
	private float extractionTime = 5f;
	[SerializeField]
	private BuildingUI buildingUI;
	[SerializeField]
	private Animator anim;
	[SerializeField]
	private GameObject cup;
	private GameObject[] extractItems;

	private CanvasHelper canvas;
	private float extractionTimer;
	#region Unity
	protected virtual void Awake() {
		this.InitializeExtractItems();
		this.HideAllExtractItems();
	}
	protected virtual void Start() {
		this.canvas = ComponentManager<CanvasHelper>.Value;
		if (WaterExtractor.inventory == null) {
			WaterExtractor.inventory = ComponentManager<PlayerInventory>.Value;
		}
		this.buildingUI.Hide();
	}
	private void OnMouseOver() {
		// The first hovered frame only shows the UI and returns.
		if (!this.buildingUI.IsVisible) {
			this.buildingUI.Show();
			return;
		}
		if (this.buildingUI.cost.MeetsRequirements()) {
			if (MyInput.GetButton("Interact")) {
				this.extractionTimer += Time.deltaTime;
				if (this.extractionTimer >= this.extractionTime) {
					this.ExtractionComplete();
				}
				// The load circle shows timer over time: 2.5 s of 5 gives 0.5. Completion resets
				// the timer first, so the circle then shows 0.
				this.canvas.SetLoadCircle(this.extractionTimer / this.extractionTime);
			}
			else {
				this.extractionTimer = 0f;
				this.canvas.SetLoadCircle(false);
			}
		}
		else if (MyInput.GetButtonDown("Interact")) {
			ItemInstance selectedHotbarItem = WaterExtractor.inventory.GetSelectedHotbarItem();
			if (this.buildingUI.cost.RequiresItem(ItemManager.GetItemByIndex(selectedHotbarItem.UniqueIndex))) {
				WaterExtractor.inventory.RemoveSelectedHotSlotItem(1);
				if (selectedHotbarItem.UniqueName != "PlasticCup_Empty") {
					this.InsertItem();
				}
				else {
					this.buildingUI.cost.IncrementItem("PlasticCup_Empty", 1);
					this.cup.gameObject.SetActive(true);
				}
			}
		}
		// The press animation runs exactly while the timer is non-zero.
		this.anim.SetBool("Pressing", (this.extractionTimer != 0f));
	}
	private void OnMouseExit() {
		if (this.buildingUI.IsVisible) {
			this.buildingUI.Hide();
		}
		if (this.extractionTimer > 0f) {
			this.extractionTimer = 0f;
			this.canvas.SetLoadCircle(false);
			this.anim.SetBool("Pressing", false);
		}
	}
	#endregion
	/// <summary>
	/// Shows the first hidden child. If all are already shown, none changes, but the thatch count
	/// still rises.
	/// </summary>
	private void InsertItem() {
		for (int i = 0; i < this.extractItems.Length; i++) {
			if (!this.extractItems[i].gameObject.activeInHierarchy) {
				this.extractItems[i].gameObject.SetActive(true);
				break;
			}
		}
		this.buildingUI.cost.IncrementItem("Thatch", 1);
	}
	private void InitializeExtractItems() {
		// Requires a child named ExtractItemParent; each of its children is one visual slot.
		Transform extractItemParent = base.transform.Find("ExtractItemParent");
		this.extractItems = new GameObject[extractItemParent.childCount];
		for (int i = 0; i < this.extractItems.Length; i++) {
			this.extractItems[i] = extractItemParent.GetChild(i).gameObject;
		}
	}
	private void HideAllExtractItems() {
		for (int i = 0; i < this.extractItems.Length; i++) {
			this.extractItems[i].gameObject.SetActive(false);
		}
		// Only the thatch count is reset here; the cup count is reset separately in
		// ExtractionComplete.
		this.buildingUI.cost.SetAmount("Thatch", 0);
		this.cup.gameObject.SetActive(false);
	}
	private void ExtractionComplete() {
		this.extractionTimer = 0f;
		this.HideAllExtractItems();
		this.buildingUI.cost.SetAmount("PlasticCup_Empty", 0);
		WaterExtractor.inventory.AddItem("PlasticCup_Water", 1);
	}
}
