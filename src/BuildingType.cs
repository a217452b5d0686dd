/// <summary>
/// A building's kind, parsed from the SubType column.
/// </summary>
public enum BuildingType
{
    EmptySite,
    TownCenter,
    BaseTurret,
    ResourceSite,
    House,
    Barracks,
    SpawnPoint,
    FinalShip
}
