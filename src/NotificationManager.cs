/*
 * Registers itself as the shared NotificationManager and plays queued notifications one at a time.
 * ShowNotification enqueues the entry with a matching identifier, and Update shows the next one
 * once the current one reports inactive.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NotificationManager : MonoBehaviour
{
    Notification currentNotification;

    [SerializeField] List<Notification> notifications = new List<Notification>();
    [SerializeField] Queue<Notification> notificationQue = new Queue<Notification>();

    void Awake ()
    {
        ComponentManager<NotificationManager>.Value = this;
    }

     void Update()
     {
        if (notificationQue.Count == 0)
            return;

        if (currentNotification == null)
        {
            currentNotification = notificationQue.Dequeue();
            currentNotification.Show();
        }

        // Remove when it is done
        if (!currentNotification.active)
            currentNotification = null;
     }

    public Notification ShowNotification (string identifier)
    {
        // The first entry with this identifier is used, and the same instance can be queued
        // several times.
        Notification notification = notifications.Find(n => n.identifier == identifier);

        if (notification == null)
        {
            Debug.LogWarning("Can't find notification with identifier " + identifier);
            return null;
        }

        notificationQue.Enqueue(notification);
        return notification;
	}
}
