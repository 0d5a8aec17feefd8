using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One pick-up pop-up: "+amount name" with the item's icon. It glides to the row its index gives
/// (0 at the bottom) and hides itself after showTime seconds.
/// </summary>
public class InventoryPickupMenuItem : MonoBehaviour
{
    [HideInInspector] public int index;
    [HideInInspector] public RectTransform rect;

    [SerializeField] private Image itemImage;
    [SerializeField] private Text itemText;
    [SerializeField] private float showTime = 3f;
    [SerializeField] private float moveSpeed = 10f;

    private float timer;

    private void Awake()
    {
        rect = GetComponent<RectTransform>();
    }

    private void Update()
    {
        Vector3 target = new Vector3(0, index * rect.sizeDelta.y, 0);
        rect.localPosition = Vector3.Lerp(rect.localPosition, target, Time.deltaTime * moveSpeed);

        timer -= Time.deltaTime;
        if (timer <= 0f)
        {
            gameObject.SetActive(false);
        }
    }

    public void SetItem(Item_Base item, int amount)
    {
        itemImage.sprite = item.settings_Inventory.Sprite;
        itemText.text = "+" + amount + " " + item.settings_Inventory.DisplayName;
        timer = showTime;
    }
}
