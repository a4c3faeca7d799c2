/*
 * Singleton hub mapping each EventID to a multicast Action<object>. Components register callbacks,
 * and posting an ID calls every callback for it synchronously with one object argument. The first
 * dispatcher to run Awake becomes Instance. The extension methods let any MonoBehaviour reach
 * Instance, and their first argument is not used.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MATH_JALNENIX
{
    public class EventDispatcher : MonoBehaviour
    {
        /// <summary>
        /// Each value is a combined delegate. Removing every callback leaves a null value, which
        /// PostEvent deletes the next time that ID is posted.
        /// </summary>
        private Dictionary<EventID, Action<object>> _listeners = new Dictionary<EventID, Action<object>>();

        public static EventDispatcher Instance;

        public static bool HasInstance()
        {
            return Instance != null;
        }

        void Awake()
        {
            // A later dispatcher does not replace Instance and is not destroyed here.
            if (Instance == null)
            {
                Instance = this;
            }
        }

        public void DestroySingleton()
        {
            Destroy(this.gameObject);
        }

        /// <summary>
        /// Only the dispatcher that is Instance clears it; a duplicate leaves it to the live one.
        /// </summary>
        void OnDestroy()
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
                // Adding null first lets += work on the new key, since null plus a callback yields
                // that callback.
                _listeners.Add(eventID, null);
                _listeners[eventID] += callback;
            }

        }

        public void PostEvent(EventID eventID, object param = null)
        {
            if (!_listeners.ContainsKey(eventID))
            {
                return;
            }

            Action<object> d = _listeners[eventID];

            if (d != null)
            {
                // Callbacks run in registration order, and an exception in one stops those after
                // it.
                d(param);
            }
            else
            {
                _listeners.Remove(eventID);
            }
        }



        public void RemoveListener(EventID eventID, Action<object> callback)
        {
            if (_listeners.ContainsKey(eventID))
            {
                // Removing a callback that was never added leaves the delegate unchanged; the log
                // line is written either way.
                _listeners[eventID] -= callback;
                Debug.Log("Remove listenr: " + eventID.ToString());
            }
        }

        public void ClearAllListener()
        {
            _listeners.Clear();
        }
    }
    //=========

    public static class EventDispatcherExtension
    {
        public static void RegisterListener(this MonoBehaviour listener, EventID eventID, System.Action<object> callback)
        {
            // Needs a live dispatcher, because Instance is dereferenced without a check.
            EventDispatcher.Instance.RegisterListener(eventID, callback);
        }

        public static void PostEvent(this MonoBehaviour listener, EventID eventID, object param)
        {
            // A missing dispatcher is logged and the event is dropped.
            if (EventDispatcher.Instance == null)
            {
                Debug.Log("Event Dispacher null: " + eventID.ToString());
                return;
            }
            EventDispatcher.Instance.PostEvent(eventID, param);
        }

        public static void PostEvent(this MonoBehaviour sender, EventID eventID)
        {
            // Unlike the overload with a parameter, this one does not check Instance for null.
            EventDispatcher.Instance.PostEvent(eventID, null);
        }

        public static void RemoveListener(this MonoBehaviour sender, EventID eventID, System.Action<object> callback)
        {
            // Returning quietly lets listeners unregister after the dispatcher is gone, for
            // example during scene teardown.
            if (EventDispatcher.Instance == null)
            {
                return;
            }
            EventDispatcher.Instance.RemoveListener(eventID, callback);
        }
    }
}
