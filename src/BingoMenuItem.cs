/*
 * One cost ingredient tile inside a research entry: it shows the ingredient sprite and can mark it
 * as researched. While the tile is hovered, it pushes the ingredient into the local player's item
 * description, using the player reference cached on its parent ResearchMenuItem.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class BingoMenuItem : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    /// <summary>
    /// Assigned by ResearchMenuItem.SetItem. The hover handlers read and fill its localPlayer, so
    /// it must be set before the pointer reaches this tile.
    /// </summary>
    [HideInInspector]
    public ResearchMenuItem researchMenuItem;

    [SerializeField]
    private Image itemImage;
    [SerializeField]
    private GameObject researchCheckbox;

    private bool bingoState;
    private Item_Base bingoItem;

    public bool BingoState => bingoState;
    public Item_Base BingoItem { get => bingoItem; set => bingoItem = value; }

    public void SetBingoState(bool state)
    {
        bingoState = state;
        // Only true restores full opacity; false hides the checkbox but leaves the colour as it
        // was.
        if (BingoState)
            itemImage.color = Color.white;
        researchCheckbox.SetActive(state);
    }

    public void SetSprite(Sprite sprite)
    {
        itemImage.sprite = sprite;
        itemImage.color = new Color(1, 1, 1, 0.5f);
        researchCheckbox.SetActive(false);
    }

    void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
    {
        if (researchMenuItem.localPlayer == null)
        {
            researchMenuItem.localPlayer = ComponentManager<Network_Player>.Value;
        }
        researchMenuItem.localPlayer.Inventory.SetItemDescription(BingoItem);
    }

    void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
    {
        if (researchMenuItem.localPlayer == null)
        {
            researchMenuItem.localPlayer = ComponentManager<Network_Player>.Value;
        }
        researchMenuItem.localPlayer.Inventory.SetItemDescription(null);
    }
}
