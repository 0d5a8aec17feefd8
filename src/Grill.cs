/*
 * Mouse enter and exit handlers that each check whether both serialized references, an Animator
 * and a CookingStand, are assigned.
 */
using UnityEngine;

public class Grill : MonoBehaviour
{
    [SerializeField] private Animator anim;
    [SerializeField] private CookingStand cookingStand;

    private void OnMouseEnter()
    {
        if (anim != null && cookingStand != null)
        {
        }
    }

    private void OnMouseExit()
    {
        if (anim != null && cookingStand != null)
        {
        }
    }
}
