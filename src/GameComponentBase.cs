using System.Collections.Generic;

/// <summary>
/// Common base of managers, entity components, AI actions and screens: the lifecycle Context and
/// SpawnManager drive, and ObserveEvent, which routes an event to OnEvent and remembers it so
/// UnregisterEvents can take it back.
/// </summary>
public class GameComponentBase
{
    private List<EventId> observedEvents = new List<EventId>();

    public virtual void Initialize() { }

    public virtual void RegisterEvents() { }

    public virtual void OnEvent(EventId eventId, GameEvent args) { }

    public virtual void DoUpdate(float dt) { }

    public virtual void Destroy() { }

    protected void ObserveEvent(EventId eventId)
    {
        observedEvents.Add(eventId);
        Context.Me.EventManager.RegisterObserver(eventId, OnEvent);
    }

    public void UnregisterEvents()
    {
        foreach (EventId eventId in observedEvents)
        {
            Context.Me.EventManager.UnregisterObserver(eventId, OnEvent);
        }
        observedEvents.Clear();
    }
}
