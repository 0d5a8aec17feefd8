/*
 * Shows a collect prompt with the item count and Interact key while the local player hovers within
 * use distance and the child collector holds items, otherwise hides it.
 */
using UnityEngine;

public class ItemNet : PickupItem
{
	[HideInInspector]
	public ItemCollector itemCollector;
	CanvasHelper canvas;

	void Awake()
	{
		itemCollector = GetComponentInChildren<ItemCollector>();
	}

	public override void Start()
	{
		base.Start();
		canvas = ComponentManager<CanvasHelper>.Value;
	}

	void OnMouseOver()
	{
		if (Helper.LocalPlayerIsWithinDistance(transform.position, Player.UseDistance) && itemCollector.collectedItems.Count > 0)
		{
			// Set before GetTerm so the localized text can include the count.
			LocalizationParameters.itemCount = itemCollector.collectedItems.Count;
			canvas.displayTextManager.ShowText(Helper.GetTerm("Game/CollectItemCount"), MyInput.Keybinds["Interact"].MainKey); 
		}
		else
			canvas.displayTextManager.HideDisplayTexts();
	}
}
