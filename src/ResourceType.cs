/// <summary>
/// A stock kind; Nothing marks an idle villager.
/// </summary>
public enum ResourceType
{
    Nothing,
    Food,
    Wood,
    Gold
}
