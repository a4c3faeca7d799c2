/*
 * Lets any MonoBehaviour call the shared dispatcher as this.RegisterListener, this.PostEvent and
 * this.RemoveListener. The receiver is ignored, so the registrations are not tied to the calling
 * object. Only the PostEvent overload that takes a parameter logs and returns when no dispatcher
 * exists.
 */
using System;
using UnityEngine;

namespace QuanoLio
{
    public static class EventDispatcherExtension
    {
        public static void RegisterListener(this MonoBehaviour listener, EventID eventID, Action<object> callback)
        {
            EventDispatcher.Instance.RegisterListener(eventID, callback);
        }

        public static void PostEvent(this MonoBehaviour listener, EventID eventID, System.Object param)
        {
            if (EventDispatcher.Instance == null)
            {
                Debug.Log("Event Dispacher null: " + eventID);
                return;
            }
            EventDispatcher.Instance.PostEvent(eventID, param);
        }

        public static void PostEvent(this MonoBehaviour sender, EventID eventID)
        {
            EventDispatcher.Instance.PostEvent(eventID);
        }

        public static void RemoveListener(this MonoBehaviour sender, EventID eventID, Action<object> callback)
        {
            EventDispatcher.Instance.RemoveListener(eventID, callback);
        }
    }
}
