using UnityEngine;
using UnityEngine.UI;

/* ***** Collider2DRaycastFilter *****

UI Raycast Filtering by Collider2D.

This component restricts raycasting of UI elements 
according to a Collider2D of this GameObject.

Use this as an ICanvasRaycastFilter property of UI element.
Also requires a Collider2D on the same GameObject.

The Collider2D is used only for checking overlap of the 
raycasting point. No actual Collider functionality like
OnMouse... functions does work.

*/

[RequireComponent(typeof(RectTransform), typeof(Collider2D))]
public class Collider2DRaycastFilter : MonoBehaviour, ICanvasRaycastFilter
{

    Collider2D myCollider;
    RectTransform rectTransform;

    void Awake()
    {
        myCollider = GetComponent<Collider2D>();
        rectTransform = GetComponent<RectTransform>();
    }

    /// <summary>
    /// A point counts as hitting the element only if it is inside the rect and also overlaps the
    /// Collider2D, so clicks outside a non-rectangular shape pass through.
    /// </summary>
    public bool IsRaycastLocationValid(Vector2 screenPos, Camera eventCamera)
    {

        /* Convert screenpoint to worldpoint in rectangle.

        */

        Vector3 worldPoint;
        bool isInsideRect = RectTransformUtility.ScreenPointToWorldPointInRectangle(
            rectTransform, screenPos, eventCamera, out worldPoint);
        if (isInsideRect)
        {
            isInsideRect = myCollider.OverlapPoint(worldPoint);
        }

        /* Return if the worldPoint is inside Collider2D or Not.
        
        */

        return isInsideRect;
    }
}
