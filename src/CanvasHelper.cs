using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game canvas: opens and closes the menus (one at a time) and drives the HUD parts.
/// </summary>
public class CanvasHelper : MonoBehaviour
{
    public static MenuType ActiveMenu = MenuType.None;
    public static event Action<MenuType> MenuOpenEvent;
    public static event Action<MenuType> MenuCloseEvent;

    [SerializeField] private List<GameMenu> menus = new List<GameMenu>();

    [Header("HUD")]
    public DisplayTextManager displayTextManager;
    public UISlider_Stat healthSlider;
    public UISlider_Stat hungerSlider;
    public UISlider_Stat thirstSlider;
    [SerializeField] private UISlider fatigueSlider;
    [SerializeField] private Image loadCircle;
    [SerializeField] private FadePanel bloodSplatter;
    public InputField cheatInput;
    public GameObject binocularImage;
    public FadePanel genericBlackFade;

    private Coroutine bloodSplatterRoutine;

    /// <summary>
    /// A menu can be opened only while no other menu is open.
    /// </summary>
    public bool CanOpenMenu { get { return ActiveMenu == MenuType.None; } }

    private void Awake()
    {
        ComponentManager<CanvasHelper>.Value = this;
        // The static outlives the scene, so a game never starts in the menu the last one left open.
        ActiveMenu = MenuType.None;
    }

    public GameMenu GetMenu(MenuType menuType)
    {
        return menus.Find(m => m.menuType == menuType);
    }

    /// <summary>
    /// With closeOtherMenus false the menu does not open while another menu is open.
    /// </summary>
    public void OpenMenu(MenuType menuType, bool closeOtherMenus = true)
    {
        if (ActiveMenu == menuType)
            return;

        if (ActiveMenu != MenuType.None)
        {
            if (!closeOtherMenus)
                return;
            CloseMenu(ActiveMenu);
        }

        GameMenu menu = GetMenu(menuType);
        if (menu != null)
            menu.SetVisible(true);

        ActiveMenu = menuType;
        Helper.SetCursorVisibleAndLockState(true, CursorLockMode.None);
        MenuOpenEvent?.Invoke(menuType);
    }

    public void CloseMenu(MenuType menuType)
    {
        GameMenu menu = GetMenu(menuType);
        if (menu != null)
            menu.SetVisible(false);

        if (ActiveMenu != menuType)
            return;

        ActiveMenu = MenuType.None;
        Helper.SetCursorVisibleAndLockState(false, CursorLockMode.Locked);
        MenuCloseEvent?.Invoke(menuType);
    }

    public void CloseAllMenus()
    {
        foreach (GameMenu menu in menus)
            menu.SetVisible(false);

        if (ActiveMenu != MenuType.None)
            CloseMenu(ActiveMenu);
    }

    /// <summary>
    /// A value above zero also shows the circle; only SetLoadCircle(false) hides it.
    /// </summary>
    public void SetLoadCircle(float normalValue)
    {
        loadCircle.fillAmount = normalValue;
        if (normalValue > 0f)
            SetLoadCircle(true);
    }

    public void SetLoadCircle(bool visible)
    {
        if (loadCircle.gameObject.activeSelf != visible)
            loadCircle.gameObject.SetActive(visible);
    }

    public void SetFatigueSlider(float normalValue)
    {
        fatigueSlider.SetValue(normalValue);
    }

    public void SetFatigueSlider(bool visible)
    {
        if (fatigueSlider.gameObject.activeSelf != visible)
            fatigueSlider.gameObject.SetActive(visible);
    }

    /// <summary>
    /// Every hit restarts the splatter: fade in, stay, then fade out slowly.
    /// </summary>
    public void SetBloodSplatter(BloodSplatterAsset settings)
    {
        if (bloodSplatterRoutine != null)
            StopCoroutine(bloodSplatterRoutine);
        bloodSplatterRoutine = StartCoroutine(BloodSplatter(settings));
    }

    private IEnumerator BloodSplatter(BloodSplatterAsset settings)
    {
        yield return bloodSplatter.FadeToAlpha(1f, settings.fadeInSpeed);
        yield return new WaitForSeconds(settings.timeOnScreen);
        yield return bloodSplatter.FadeToAlpha(0f, settings.fadeOutSpeed);
        bloodSplatterRoutine = null;
    }
}
