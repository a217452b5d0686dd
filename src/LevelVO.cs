/// <summary>
/// A row of the Levels sheet: the level's prefab and the resources a new game starts with.
/// </summary>
public class LevelVO : BaseVO
{
    public LevelVO() : base() { }

    public string Prefab { get; private set; }
    public string StartingCostId { get; private set; }

    public override void ParseRow(Row row)
    {
        base.ParseRow(row);

        Prefab = row.GetString("Prefab");
        StartingCostId = row.GetString("StartingCostId");
    }
}
