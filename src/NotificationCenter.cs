/*
 * A global message hub created on first use of DefaultCenter as a component on a new object kept
 * across scene loads. Observers register per name. PostNotification calls SendMessage with that
 * name on each observer's GameObject, so any component there with a method of that name runs.
 */
using UnityEngine;
using System.Collections.Generic;

public class NotificationCenter : MonoBehaviour
{
    private static NotificationCenter defaultCenter;

    private Dictionary<string, List<Component>> notifications = new Dictionary<string, List<Component>>();

    public static NotificationCenter DefaultCenter
    {
        get
        {
            // The Unity object check is also false for a destroyed instance, so a new one is made.
            if (!defaultCenter)
            {
                GameObject notificationObject = new GameObject("Default Notification Center");
                DontDestroyOnLoad(notificationObject);
                defaultCenter = notificationObject.AddComponent<NotificationCenter>();
            }

            return defaultCenter;
        }
    }

    public void AddObserver(Component observer, string name)
    {
        if (!notifications.ContainsKey(name))
        {
            notifications[name] = new List<Component>();
        }

        // Registering twice has no extra effect; each post reaches an observer once.
        if (!notifications[name].Contains(observer))
        {
            notifications[name].Add(observer);
        }
    }

    public void RemoveObserver(Component observer, string name)
    {
        if (notifications.ContainsKey(name))
        {
            notifications[name].Remove(observer);
        }
    }

    public void PostNotification(Component sender, string name)
    {
        if (!notifications.ContainsKey(name))
        {
            return;
        }

        // observers may remove themselves while they get it
        foreach (Component observer in notifications[name].ToArray())
        {
            // Destroyed observers are skipped but stay in the list.
            if (observer)
            {
                observer.gameObject.SendMessage(name);
            }
        }
    }
}
