/*
 * Base for menu panels: open and closed are simply the GameObject's active state, and Escape
 * closes a box unless a key is being assigned.
 */
using UnityEngine;

public class MenuBox : MonoBehaviour
{
    public virtual bool IsOpen
    {
        get
        {
            return gameObject.activeInHierarchy;
        }
    }

    public virtual void SettingStart()
    {
    }

    public virtual void SettingsUpdate()
    {
    }

    /// <summary>
    /// Subclasses that override Update must call base.Update to keep Escape closing them.
    /// </summary>
    public virtual void Update()
    {
        if (KeybindInterface.AssigningKey)
            return;

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Close();
        }
    }

    public virtual void Open()
    {
        gameObject.SetActive(true);
    }

    public virtual void Close()
    {
        gameObject.SetActive(false);
    }

    public virtual void Toggle()
    {
        if (gameObject.activeInHierarchy)
            Close();
        else
            Open();
    }
}
