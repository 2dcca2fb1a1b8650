using UnityEngine;

/// <summary>
/// EventTracker for keeping track of signed up events and gathering data about how often they are used.
/// Definately not necessary for the purposes of the assignment.  This is just for future use if we decided to trigger a ton of different message 
/// and wanted to keep track of how these messages play out
/// </summary>
public class EventTracker
{ 
    protected string m_messageName = "";
    protected int m_triggerCount = 0;

    /// <summary>
    /// The listener is added before registration, so a tracker refused as a duplicate still counts
    /// its own triggers.
    /// </summary>
    public EventTracker(string _eventName)
    {
        m_messageName = _eventName;
        Messenger.AddListener(_eventName, Trigger);
        EventManager.RegisterTracker(this);
    }

    public string eventName { get { return m_messageName; } }

    /// <summary>
    /// Debug messages and increment the number of times this event has been triggered.
    /// Then calls the empty OnTrigger method to allow child class to perform any extra
    /// functionality on the message being triggered.
    /// </summary>
    private void Trigger()
    {
        Debug.Log("Event '" + m_messageName + "' was triggered");
        // The count only grows; nothing here resets it.
        ++m_triggerCount;
        OnTrigger();
    }

    /// <summary>
    /// Runs after the count has been incremented.
    /// </summary>
    public virtual void OnTrigger()
    {

    }
}
