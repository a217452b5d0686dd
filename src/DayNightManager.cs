/// <summary>
/// From the start of a game, alternates day and night with the lengths DebugEngine gives, sending
/// DayStarted at each day's start (the first at once in a new game) and NightStarted at nightfall.
/// </summary>
public class DayNightManager : ManagerBase, ISaveable
{
    private bool isDay;
    private float timer;

    public DayNightManager() { }

    public override void Initialize()
    {
        isDay = true;
        timer = 0;
    }

    public override void RegisterEvents()
    {
        ObserveEvent(EventId.GameStarted);
    }

    public override void OnEvent(EventId eventId, GameEvent args)
    {
        switch (eventId)
        {
            case EventId.GameStarted:
                if (!args.BoolValue)
                {
                    Initialize();
                    Context.Me.EventManager.SendEvent(EventId.DayStarted);
                }
                break;
        }
    }

    public override void DoUpdate(float dt)
    {
        timer += dt;
        if (isDay && timer >= DebugEngine.Instance.dayLength)
        {
            isDay = false;
            timer = 0;
            Context.Me.EventManager.SendEvent(EventId.NightStarted);
        }
        else if (!isDay && timer >= DebugEngine.Instance.nightLength)
        {
            isDay = true;
            timer = 0;
            Context.Me.EventManager.SendEvent(EventId.DayStarted);
        }
    }

    #region Save/Load
    public void Load(ES2Reader reader)
    {
        isDay = reader.Read<bool>();
        timer = reader.Read<float>();
    }

    public void Save(ES2Writer writer)
    {
        writer.Write<bool>(isDay);
        writer.Write<float>(timer);
    }
    #endregion
}
