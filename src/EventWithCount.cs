using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Custom UnityEvent class to count event listeners.
/// </summary>
public class EventWithCount : UnityEvent
{
    /// <summary>
    /// Number of event listeners.
    /// </summary>
    public int ListenerCount { get; private set; }

    /// <summary>
    /// Constructor.
    /// </summary>
    public EventWithCount()
    {
        // Starts at zero because only calls through this class are counted; listeners added
        // through the base type are not.
        ListenerCount = 0;
    }

    /// <summary>
    /// Custom call to add listeners and counter it.
    /// </summary>
    public void AddListener(UnityAction call)
    {
        base.AddListener(call);
        ListenerCount++;
    }

    /// <summary>
    /// Custom call to remove listeners and counter it.
    /// </summary>
    public void RemoveListener(UnityAction call)
    {
        base.RemoveListener(call);
        // Decrements even if the call was never registered, so the count can drop below the real
        // number or go negative.
        ListenerCount--;
    }
}
