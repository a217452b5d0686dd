/// <summary>
/// A building's kind, data row and grid cell.
/// </summary>
public class BuildingComponent : EntityComponentBase
{
    public BuildingComponent() { }

    public int Row { get; private set; }
    public int Col { get; private set; }
    public BuildingType BuildingType { get; private set; }
    public EntityVO DataVO { get; set; }
    public bool IsTargetable { get; set; }

    /// <summary>
    /// Row and Col have private setters, so this call is the only way to place the building on the
    /// grid; no range is checked here.
    /// </summary>
    public void SetGridPosition(int row, int col)
    {
        Row = row;
        Col = col;
    }

    /// <summary>
    /// The type can change after creation only through this call.
    /// </summary>
    public void SetBuildingType(BuildingType buildingType)
    {
        BuildingType = buildingType;
    }
}
