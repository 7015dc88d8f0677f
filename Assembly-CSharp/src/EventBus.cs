/*
 * Keeps one multicast delegate per event type. Raise looks it up by the exact type argument T, so
 * raising a derived event does not reach listeners added for its base type.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Raise hands an event to every listener added for its type.
/// </summary>
public static class EventBus
{
    private static readonly Dictionary<Type, Delegate> listeners = new Dictionary<Type, Delegate>();

    public static void AddListener<T>(Action<T> listener) where T : GameEvent {
        listeners.TryGetValue(typeof(T), out Delegate current);
        // Combine with a missing entry returns the listener alone; adding one listener twice makes
        // it run twice.
        listeners[typeof(T)] = Delegate.Combine(current, listener);
    }

    public static void RemoveListener<T>(Action<T> listener) where T : GameEvent {
        if (listeners.TryGetValue(typeof(T), out Delegate current)) {
            // Removing the last listener leaves a null entry, which Raise skips.
            listeners[typeof(T)] = Delegate.Remove(current, listener);
        }
    }

    public static void Raise<T>(T e) where T : GameEvent {
        if (listeners.TryGetValue(typeof(T), out Delegate current)) {
            (current as Action<T>)?.Invoke(e);
        }
    }
}
