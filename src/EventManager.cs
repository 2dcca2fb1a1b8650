using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// This class mostly exists to organize the EventTrackers and give us tracking information on who uses the Messenger and how much
/// </summary>
public class EventManager
{

    /// <summary>
    /// Keyed by event name. A name holds at most one tracker, and the first one registered keeps
    /// the slot.
    /// </summary>
    public static Dictionary<string, EventTracker> m_events = new Dictionary<string, EventTracker>();

    public static void RegisterTracker(EventTracker tracker)
    {
        if (!m_events.ContainsKey(tracker.eventName))
            m_events.Add(tracker.eventName, tracker);
        else
            Debug.LogWarning("Tried To Register '" + tracker.eventName + "'.  That event is already registered");
    }

    public static void UnRegisterTracker(EventTracker tracker)
    {
        if (m_events.ContainsKey(tracker.eventName))
            m_events.Remove(tracker.eventName);
        else
            Debug.LogWarning("Tried To UnRegister '" + tracker.eventName + "'.  No event by this name to UnRegister.");
    }

    /// <summary>
    /// Returns null, with a warning, when no tracker has this name, so callers must check the
    /// result.
    /// </summary>
    public static EventTracker GetTracker(string message)
    {
        if (m_events.ContainsKey(message))
            return m_events[message];

        Debug.LogWarning("No event named '" + message + "' is registered with the EventManager");
        return null;
    }
}
