/*
 * A world-space build panel that can be shown or hidden and, with billboarding on, turns every
 * frame to face the player. The player transform is found once and stored in a static field shared
 * by all instances. Show does nothing while any menu is open.
 */
using UnityEngine;

public class BuildingUI : MonoBehaviour
{
    public CostCollection cost;

    private static Transform player;

    private bool isVisible;
    public bool IsVisible { get { return isVisible; } private set { isVisible = value; } }

    [SerializeField]
    private bool bilboard = true;

    protected virtual void Start()
    {
        if (player == null)
        {
            player = FindObjectOfType<Player>().transform;
        }
    }

    protected virtual void Update()
    {
        if (!IsVisible) { return; }

        if (bilboard)
        {
            // Forward points from the player toward this object.
            transform.rotation = Quaternion.LookRotation(transform.position - player.position);
        }
    }

    public virtual void Show()
    {
        if (CanvasHelper.ActiveMenu != MenuType.None) { return; }

        gameObject.SetActive(true);

        IsVisible = true;
    }

    public void Hide()
    {
        gameObject.SetActive(false);

        IsVisible = false;
    }
}
