/// <summary>
/// Marks an entity that belongs to a team.
/// </summary>
public class TeamComponent : EntityComponentBase
{
    public TeamComponent() { }
}
