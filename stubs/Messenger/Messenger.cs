// Stand-in for the community "Advanced C# Messenger" (Messenger, Callback delegates): listeners by
// message name, Broadcast with 0-2 arguments, Cleanup; a listener or broadcast whose signature differs
// from the listeners already there is an exception. Not the community script.
using System;
using System.Collections.Generic;
using UnityEngine;

public delegate void Callback();
public delegate void Callback<T>(T arg1);
public delegate void Callback<T, U>(T arg1, U arg2);

public static class Messenger
{
    static readonly Dictionary<string, Delegate> s_listeners = new Dictionary<string, Delegate>();

    static Messenger() { EngineHost.Resetting += Cleanup; }

    public static void AddListener(string eventType, Callback handler) { Add(eventType, handler); }
    public static void AddListener<T>(string eventType, Callback<T> handler) { Add(eventType, handler); }
    public static void AddListener<T, U>(string eventType, Callback<T, U> handler) { Add(eventType, handler); }

    public static void Broadcast(string eventType) { Callback c = Listeners<Callback>(eventType); if (c != null) c(); }
    public static void Broadcast<T>(string eventType, T arg1) { Callback<T> c = Listeners<Callback<T>>(eventType); if (c != null) c(arg1); }
    public static void Broadcast<T, U>(string eventType, T arg1, U arg2)
    {
        Callback<T, U> c = Listeners<Callback<T, U>>(eventType);
        if (c != null) c(arg1, arg2);
    }

    /// <summary>Forgets every listener (MessengerHelper calls it when the scene goes).</summary>
    public static void Cleanup() { s_listeners.Clear(); }

    static void Add(string eventType, Delegate handler)
    {
        Delegate current;
        s_listeners.TryGetValue(eventType, out current);
        if (current != null && current.GetType() != handler.GetType())
            throw new ListenerException("Listener of type " + handler.GetType() + " added to message \"" + eventType +
                "\", whose listeners have type " + current.GetType());
        s_listeners[eventType] = Delegate.Combine(current, handler);
    }

    // The listeners of a message, or null when it has none; a different signature is an error.
    static T Listeners<T>(string eventType) where T : class
    {
        Delegate current;
        if (!s_listeners.TryGetValue(eventType, out current) || current == null) return null;
        T typed = current as T;
        if (typed == null)
            throw new BroadcastException("Message \"" + eventType + "\" broadcast as " + typeof(T) +
                ", but its listeners have type " + current.GetType());
        return typed;
    }

    public class ListenerException : Exception { public ListenerException(string message) : base(message) { } }
    public class BroadcastException : Exception { public BroadcastException(string message) : base(message) { } }
}
