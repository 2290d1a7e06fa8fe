/*
 * Keeps the listeners added for each event class and calls them when an event of exactly that
 * class is triggered. The lookup uses the event's runtime type, so listeners of a base class do
 * not get events of its subclasses.
 */
using System;
using System.Collections.Generic;

namespace TaldaRio.Events
{
    /// <summary>
    /// Game-wide events by event class: listeners of a class get every event of that class that is triggered.
    /// </summary>
    public static class GlobalEventManager
    {
        private class Listener
        {
            public Delegate Handler;
            /// <summary>
            /// Invoke wraps the typed handler, and Handler is kept apart so RemoveListener can find
            /// it by delegate equality.
            /// </summary>
            public Action<BaseEvent> Invoke;
        }

        private static readonly Dictionary<Type, List<Listener>> listeners = new Dictionary<Type, List<Listener>>();

        public static void AddListener<T>(Action<T> handler) where T : BaseEvent
        {
            List<Listener> list;
            if (!listeners.TryGetValue(typeof(T), out list))
                listeners[typeof(T)] = list = new List<Listener>();
            list.Add(new Listener { Handler = handler, Invoke = e => handler((T)e) });
        }

        // The handler gets the next event of the class only
        public static void AddListenerOnce<T>(Action<T> handler) where T : BaseEvent
        {
            Action<T> once = null;
            once = e =>
            {
                // Removed before running, so an event triggered inside the handler does not reach
                // it again.
                RemoveListener(once);
                handler(e);
            };
            AddListener(once);
        }

        public static void RemoveListener<T>(Action<T> handler) where T : BaseEvent
        {
            List<Listener> list;
            if (listeners.TryGetValue(typeof(T), out list))
                list.RemoveAll(l => l.Handler.Equals(handler));
        }

        public static void TriggerEvent<T>(T evt) where T : BaseEvent
        {
            List<Listener> list;
            if (!listeners.TryGetValue(evt.GetType(), out list))
                return;

            // Iterates a copy, so handlers may add or remove listeners; those removed meanwhile
            // are skipped, and those added get only later events.
            foreach (var listener in list.ToArray())
            {
                if (list.Contains(listener))
                    listener.Invoke(evt);
            }
        }
    }
}
