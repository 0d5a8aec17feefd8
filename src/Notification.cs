/*
 * Base notification whose active flag tells NotificationManager when it has finished; subclasses
 * add the visible part.
 */
using Steamworks;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

public class Notification : MonoBehaviour
{
    public string identifier;
    [ReadOnly] public bool active;

    public virtual void Show()
    {
        active = true;
    }

    public virtual void Hide()
    {
        active = false;
    }
}
