/*
 * Hooks two MenuType handlers to CanvasHelper's static menu open and close events in Start and
 * unhooks them in OnDestroy, so those static events keep no destroyed component.
 */
using UnityEngine;

public class CanvasDisabler : MonoBehaviour
{

    private void Start()
    {
        CanvasHelper.MenuOpenEvent += CanvasHelper_MenuOpenEvent;
        CanvasHelper.MenuCloseEvent += CanvasHelper_MenuCloseEvent;
    }

    private void OnDestroy()
    {
        CanvasHelper.MenuOpenEvent -= CanvasHelper_MenuOpenEvent;
        CanvasHelper.MenuCloseEvent -= CanvasHelper_MenuCloseEvent;
    }

    private void CanvasHelper_MenuOpenEvent(MenuType menuType)
    {
    }

    private void CanvasHelper_MenuCloseEvent(MenuType menuType)
    {
    }

}
