/*
 * Routes events by EventID to callbacks held on a single MonoBehaviour dispatcher. Awake claims
 * the static Instance for the first dispatcher, and OnDestroy releases it only if this object
 * holds it. All callbacks for one ID are combined into one multicast delegate, which PostEvent
 * invokes with the given parameter. The extension methods let any MonoBehaviour reach Instance;
 * the parameter-taking PostEvent and RemoveListener return early when no dispatcher exists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace IxtaNix
{
    public class EventDispatcher : MonoBehaviour
    {
        /// <summary>
        /// Each value combines every callback registered for that ID, and becomes null once all of
        /// them have been removed.
        /// </summary>
        private Dictionary<EventID, Action<object>> _listeners = new Dictionary<EventID, Action<object>>();

        public static EventDispatcher Instance;
        /// <summary>
        /// Checks Instance, the field that Awake sets.
        /// </summary>
        public static bool HasInstance()
        {
            return Instance != null;
        }

        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
        }

        public void DestroySingleton()
        {
            Destroy(gameObject);
        }

        /// <summary>
        /// Clears Instance only when this object is the registered instance.
        /// </summary>
        private void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }

        public void RegisterListener(EventID eventID, Action<object> callback)
        {
            if (_listeners.ContainsKey(eventID))
            {
                _listeners[eventID] += callback;
            }
            else
            {
                // Adding null first makes the key present, so the following += can combine onto
                // it. Registering the same callback twice makes it run twice per post.
                _listeners.Add(eventID, null);
                _listeners[eventID] += callback;
            }            
        }

        /// <summary>
        /// Posting an ID that was never registered does nothing.
        /// </summary>
        public void PostEvent(EventID eventID, object param = null)
        {
            if (!_listeners.ContainsKey(eventID))
            {
                return;
            }

            Action<object> d = _listeners[eventID];

            if (d != null)
            {
                d(param);
            }
            else
            {
                // An entry emptied by RemoveListener is dropped here, on the next post, not at
                // removal time.
                _listeners.Remove(eventID);
            }
        }

        public void RemoveListener(EventID eventID, Action<object> callback)
        {
            if (_listeners.ContainsKey(eventID))
            {
                // Removing a callback that was never added leaves the delegate unchanged. The key
                // stays even when its delegate becomes null.
                _listeners[eventID] -= callback;

                Debug.Log("Remove listenr: " + eventID);
            }
        }

        public void ClearAllListener()
        {
            _listeners.Clear();
        }
    }

    public static class EventDispatcherExtension
    {
        /// <summary>
        /// The listener argument is not used; the callback goes straight to Instance.
        /// </summary>
        public static void RegisterListener(this MonoBehaviour listener, EventID eventID, Action<object> callback)
        {
            EventDispatcher.Instance.RegisterListener(eventID, callback);
        }

        public static void PostEvent(this MonoBehaviour listener, EventID eventID, object param)
        {
            // A missing dispatcher is logged and the event is dropped.
            if(EventDispatcher.Instance == null)
            {
                Debug.Log("Event Dispacher null: " + eventID);
                return;
            }
            EventDispatcher.Instance.PostEvent(eventID, param);
        }

        /// <summary>
        /// Unlike the overload above, this one posts to Instance without checking it for null
        /// first.
        /// </summary>
        public static void PostEvent(this MonoBehaviour sender, EventID eventID)
        {
            EventDispatcher.Instance.PostEvent(eventID, null);
        }

        public static void RemoveListener(this MonoBehaviour sender, EventID eventID, Action<object> callback)
        {
            if (EventDispatcher.Instance == null)
            {
                return;
            }
            EventDispatcher.Instance.RemoveListener(eventID, callback);
        }
    }
}
