/// <summary>
/// Sent as EntityAboutToDie: Entity is the one dying, Attacker the one that dealt the last blow.
/// </summary>
public class DamageReceivedEvent : GameEvent
{
    public DamageReceivedEvent() { }

    public Entity Attacker { get; set; }
}
