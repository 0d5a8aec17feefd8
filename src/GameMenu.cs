using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One menu of the canvas: the objects shown while it is open.
/// </summary>
[System.Serializable]
public class GameMenu
{
    public MenuType menuType;
    public List<GameObject> menuObjects = new List<GameObject>();

    public void SetVisible(bool visible)
    {
        foreach (GameObject menuObject in menuObjects)
        {
            if (menuObject != null)
                menuObject.SetActive(visible);
        }
    }
}
