/*
 * Routes named game events between components through two static registries, one for events
 * without arguments and one for events carrying an int. Subscribing creates a name's event the
 * first time that name is used. Triggering or unsubscribing a name that nobody subscribed to does
 * nothing. Both registries are shared by every caller for the life of the program.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Concrete subclass of UnityEvent&lt;int&gt;, the type stored for int events.
/// </summary>
public class UnityEventInt : UnityEvent<int> {}

public static class EventAggregator
{
    /// <summary>
    /// Keyed by event name; default string keys match exactly and are case-sensitive.
    /// </summary>
    private static Dictionary<string, UnityEvent> _events = new Dictionary<string, UnityEvent>();
    private static Dictionary<string, UnityEventInt> _eventsInt = new Dictionary<string, UnityEventInt>();

    public static void SubscribeToEvent(string eventName, UnityAction subscriber)
    {
        UnityEvent thisEvent = null;
        // A known name gains another listener; otherwise its event is created with this listener
        // as the first.
        if(_events.TryGetValue(eventName, out thisEvent))
        {
            thisEvent.AddListener(subscriber);
        }
        else
        {
            thisEvent = new UnityEvent();
            thisEvent.AddListener(subscriber);
            _events.Add(eventName, thisEvent);
        }
    }

    public static void SubscribeToIntEvent(string eventName, UnityAction<int> subscriber)
    {
        UnityEventInt thisEvent = null;
        if(_eventsInt.TryGetValue(eventName, out thisEvent))
        {
            thisEvent.AddListener(subscriber);
        }
        else
        {
            thisEvent = new UnityEventInt();
            thisEvent.AddListener(subscriber);
            _eventsInt.Add(eventName, thisEvent);
        }
    }

    /// <summary>
    /// Removing from a name never subscribed to is ignored, so callers need not track what they
    /// registered.
    /// </summary>
    public static void UnsubscribeFromEvent(string eventName, UnityAction listener)
    {
        if (_events == null) return;

        UnityEvent thisEvent = null;
        if (_events.TryGetValue(eventName, out thisEvent))
        {
            thisEvent.RemoveListener(listener);
        }
    }

    public static void UnsubscribeFromIntEvent(string eventName, UnityAction<int> listener)
    {
        if (_eventsInt == null) return;

        UnityEventInt thisEvent = null;
        if (_eventsInt.TryGetValue(eventName, out thisEvent))
        {
            thisEvent.RemoveListener(listener);
        }
    }

    /// <summary>
    /// Calls all listeners of the name at once, before returning; a name with no event is ignored.
    /// </summary>
    public static void TriggerEvent(string eventName)
    {
        UnityEvent thisEvent = null;
        if (_events.TryGetValue(eventName, out thisEvent))
        {
            thisEvent.Invoke();
        }
    }

    public static void TriggerIntEvent(string eventName, int eventArgs)
    {
        UnityEventInt thisEvent = null;
        if (_eventsInt.TryGetValue(eventName, out thisEvent))
        {
            thisEvent.Invoke(eventArgs);
        }
    }
}
