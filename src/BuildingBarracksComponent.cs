/// <summary>
/// Marks the barracks building.
/// </summary>
public class BuildingBarracksComponent : EntityComponentBase
{
    public BuildingBarracksComponent() { }
}
