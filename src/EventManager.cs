/*
 * A publish-subscribe bus keyed by EventId: each id maps to a list of observer delegates, filled
 * by RegisterObserver and trimmed by UnregisterObserver. SendEvent calls the listed observers in
 * registration order on a snapshot of the list, and the typed overloads only wrap their values in
 * a fresh GameEvent before that same dispatch.
 */
using System.Collections.Generic;

public delegate void EventObserver(EventId eventId, GameEvent args);

/// <summary>
/// Global event bus. Observers may register or unregister while an event is being sent; the send
/// goes to the observers registered when it started.
/// </summary>
public class EventManager
{
    /// <summary>
    /// A list is created on the first registration for its id and kept even after it empties.
    /// </summary>
    private Dictionary<EventId, List<EventObserver>> observers = new Dictionary<EventId, List<EventObserver>>();

    #region Observers
    public void RegisterObserver(EventId eventId, EventObserver observer)
    {
        List<EventObserver> list;
        if (!observers.TryGetValue(eventId, out list))
        {
            list = new List<EventObserver>();
            observers.Add(eventId, list);
        }
        // A delegate added twice is called twice per send.
        list.Add(observer);
    }

    public void UnregisterObserver(EventId eventId, EventObserver observer)
    {
        List<EventObserver> list;
        if (observers.TryGetValue(eventId, out list))
        {
            // List.Remove drops only the first matching delegate, so one unregister undoes one
            // register; an id never registered is ignored.
            list.Remove(observer);
        }
    }
    #endregion

    #region Send
    public void SendEvent(EventId eventId, GameEvent args)
    {
        List<EventObserver> list;
        if (observers.TryGetValue(eventId, out list))
        {
            // ToArray copies the list, so changes made by observers during the loop don't break
            // it; an observer removed mid-send still gets this send.
            foreach (EventObserver observer in list.ToArray())
            {
                observer(eventId, args);
            }
        }
    }

    public void SendEvent(EventId eventId)
    {
        SendEvent(eventId, new GameEvent());
    }

    public void SendEvent(EventId eventId, bool value)
    {
        SendEvent(eventId, new GameEvent { BoolValue = value });
    }

    public void SendEvent(EventId eventId, int value)
    {
        SendEvent(eventId, new GameEvent { IntValue = value });
    }

    public void SendEvent(EventId eventId, string value)
    {
        SendEvent(eventId, new GameEvent { StringValue = value });
    }

    public void SendEvent(EventId eventId, Entity entity)
    {
        SendEvent(eventId, new GameEvent { Entity = entity });
    }

    /// <summary>
    /// Picked for any argument not matched by a more specific overload, which stores it as the
    /// Cookie.
    /// </summary>
    public void SendEvent(EventId eventId, object cookie)
    {
        SendEvent(eventId, new GameEvent { Cookie = cookie });
    }

    public void SendEvent(EventId eventId, Entity entity, string value)
    {
        SendEvent(eventId, new GameEvent { Entity = entity, StringValue = value });
    }

    public void SendEvent(EventId eventId, bool boolValue, string value)
    {
        SendEvent(eventId, new GameEvent { BoolValue = boolValue, StringValue = value });
    }

    public void SendEvent(EventId eventId, object cookie, string value)
    {
        SendEvent(eventId, new GameEvent { Cookie = cookie, StringValue = value });
    }
    #endregion
}
