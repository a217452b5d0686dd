/// <summary>
/// Sent as EntityTargetSet: Entity is the one doing the targeting.
/// </summary>
public class TargetSetEvent : GameEvent
{
    public TargetSetEvent() { }

    public Entity Target { get; set; }
}
