/*
 * Keeps one multicast handler per notification type in a dictionary. Notify calls that handler
 * with the type and an argument object, and does nothing when none is set.
 */
using System.Collections.Generic;
using UnityEngine;

public class NotificationManager : MonoBehaviour
{
    public delegate void NotifyHandler(NotificationTypes type, object args);

    private Dictionary<NotificationTypes, NotifyHandler> _events = new Dictionary<NotificationTypes, NotifyHandler>();
    public virtual NotifyHandler this[NotificationTypes key]
    {
        get
        {
            // Reading an unknown key adds a null entry, so lookups never throw. Using += on the
            // indexer reads and then writes the entry.
            if(!_events.ContainsKey(key))
            {
                _events.Add(key, null);
            }
            return _events[key];
        }
        set
        {
            if(!_events.ContainsKey(key))
            {
                _events.Add(key, value);
            }
            else
            {
                _events[key] = value;
            }
        }
    }

    public void Notify(NotificationTypes type, object args)
    {
        if(this[type] != null)
        {
            this[type](type, args);
        }
    }
}
