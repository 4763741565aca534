/*
 * Keeps one multicast delegate per event name in a static dictionary that the whole program
 * shares. AddListener combines a handler into it, and RemoveListener takes one out. DispatchEvent
 * casts the delegate to the Action type that matches its arguments and invokes it.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Named events between parts that do not hold each other: a dispatch reaches every listener of
/// the name with the same arguments.
/// </summary>
public static class Messenger
{
    private static readonly Dictionary<string, Delegate> listeners = new Dictionary<string, Delegate>();

    public static void AddListener(string eventName, Action handler) { Add(eventName, handler); }
    public static void AddListener<T>(string eventName, Action<T> handler) { Add(eventName, handler); }
    public static void AddListener<T, U>(string eventName, Action<T, U> handler) { Add(eventName, handler); }

    public static void RemoveListener(string eventName, Delegate handler)
    {
        // Removing the last handler leaves a null entry, which dispatch treats as having no
        // listeners.
        if (listeners.TryGetValue(eventName, out Delegate current)) listeners[eventName] = Delegate.Remove(current, handler);
    }

    public static void DispatchEvent(string eventName)
    {
        (Get(eventName) as Action)?.Invoke();
    }

    /// <summary>
    /// The cast gives null when nothing is listening or when the listeners have another signature.
    /// For example, DispatchEvent&lt;int&gt; never reaches an Action&lt;float&gt;.
    /// </summary>
    public static void DispatchEvent<T>(string eventName, T arg)
    {
        (Get(eventName) as Action<T>)?.Invoke(arg);
    }

    public static void DispatchEvent<T, U>(string eventName, T arg1, U arg2)
    {
        (Get(eventName) as Action<T, U>)?.Invoke(arg1, arg2);
    }

    private static void Add(string eventName, Delegate handler)
    {
        // Delegate.Combine needs all handlers of a name to share one delegate type, so adding an
        // Action<int> to a name that holds an Action throws ArgumentException.
        listeners[eventName] = Delegate.Combine(Get(eventName), handler);
    }

    private static Delegate Get(string eventName)
    {
        return listeners.TryGetValue(eventName, out Delegate handler) ? handler : null;
    }
}
