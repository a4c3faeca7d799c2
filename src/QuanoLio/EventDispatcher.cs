/*
 * Routes events keyed by EventID to one multicast Action<object> per ID, held by a dispatcher that
 * the first instance to wake publishes as the static Instance. RegisterListener combines callbacks
 * with +=, RemoveListener subtracts them with -=, and PostEvent invokes the combined delegate
 * synchronously with its parameter. An ID whose delegate became null after its callbacks were
 * removed is dropped from the dictionary on the next post to it.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

namespace QuanoLio
{

    public class EventDispatcher : MonoBehaviour
    {
        // Event delegate method
        private Dictionary<EventID, Action<object>> _listeners = new Dictionary<EventID, Action<object>>();

        public static EventDispatcher Instance = null;

        /// <summary>
        /// True while a dispatcher is Instance.
        /// </summary>
        public static bool HasInstance()
        {
            return (Instance != null);
        }

        void Awake()
        {
            // A later dispatcher does not replace Instance; it keeps its own separate listener
            // table.
            if (Instance == null)
            {
                Instance = this;
            }
        }

        public void DestroySingleton()
        {
            Destroy(this.gameObject);
        }

        void OnDestroy()
        {
            // A duplicate being destroyed leaves the live dispatcher as Instance.
            if (Instance == this)
            {
                Instance = null;
            }
        }

        // Register new listener
        public void RegisterListener(EventID eventID, Action<object> callback)
        {
            if (_listeners.ContainsKey(eventID))
            {
                _listeners[eventID] += callback;
            }
            else
            {
                // Adding null first and then using += turns the entry into the callback itself,
                // since combining with null yields the other delegate.
                _listeners.Add(eventID, null);
                _listeners[eventID] += callback;
            }
        }

        // Post a request
        public void PostEvent(EventID eventID, System.Object param = null)
        {
            if (!_listeners.ContainsKey(eventID))
            {
                return;
            }

            var callbackLst = _listeners[eventID];
            if (callbackLst != null)
            {
                // Callbacks run in registration order; an exception in one stops the ones after
                // it.
                callbackLst(param);
            }
            else
            {
                // Reached when every callback was removed and the delegate became null; the empty
                // entry is discarded here.
                _listeners.Remove(eventID);
            }
        }

        // Remove a listener
        public void RemoveListener(EventID eventID, Action<object> callback)
        {
            if (_listeners.ContainsKey(eventID))
            {
                // Removes the last matching registration; a callback that was never added leaves
                // the delegate unchanged.
                _listeners[eventID] -= callback;
                Debug.Log("Remove listenr: " + eventID);
            }
        }

        // Clear all listener
        public void ClearAllListener()
        {
            _listeners.Clear();
        }
    }
}
