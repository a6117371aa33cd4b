using System;
using System.Collections.Generic;

namespace FS.Events
{
    /// <summary>
    /// Event bus keyed by event type. Handlers run synchronously in subscription order over a
    /// snapshot, so a handler may fire, subscribe or unsubscribe while it runs. A null handler
    /// changes nothing.
    /// </summary>
    public static class EventManager
    {
        private static readonly Dictionary<Type, Delegate> handlers = new Dictionary<Type, Delegate>();

        public static void Subscribe<T>(Action<T> handler) where T : Event
        {
            lock (handlers)
            {
                handlers.TryGetValue(typeof(T), out Delegate current);
                handlers[typeof(T)] = Delegate.Combine(current, handler);
            }
        }

        public static void Unsubscribe<T>(Action<T> handler) where T : Event
        {
            lock (handlers)
            {
                if (handlers.TryGetValue(typeof(T), out Delegate current))
                {
                    handlers[typeof(T)] = Delegate.Remove(current, handler);
                }
            }
        }

        public static void FireEvent<T>(T evnt) where T : Event
        {
            Delegate snapshot;
            lock (handlers)
            {
                handlers.TryGetValue(typeof(T), out snapshot);
            }
            (snapshot as Action<T>)?.Invoke(evnt);
        }
    }
}
