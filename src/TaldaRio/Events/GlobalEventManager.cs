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
            public Action<BaseEvent> Invoke;
            public bool Once;
        }

        private static readonly Dictionary<Type, List<Listener>> listeners = new Dictionary<Type, List<Listener>>();

        public static void AddListener<T>(Action<T> handler) where T : BaseEvent
        {
            Add(handler, false);
        }

        public static void AddListenerOnce<T>(Action<T> handler) where T : BaseEvent
        {
            Add(handler, true);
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

            foreach (var listener in list.ToArray())
            {
                if (!list.Contains(listener))
                    continue;
                if (listener.Once)
                    list.Remove(listener);
                listener.Invoke(evt);
            }
        }

        private static void Add<T>(Action<T> handler, bool once) where T : BaseEvent
        {
            List<Listener> list;
            if (!listeners.TryGetValue(typeof(T), out list))
                listeners[typeof(T)] = list = new List<Listener>();
            list.Add(new Listener { Handler = handler, Invoke = e => handler((T)e), Once = once });
        }
    }
}
