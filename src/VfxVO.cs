/// <summary>
/// Visual effect metadata row: a prefab name and a duration, parsed after the base fields.
/// </summary>
public class VfxVO : BaseVO
{
    public VfxVO() : base() { }

    public string Prefab { get; set; }
    public float Duration { get; set; }

    public override void ParseRow(Row row)
    {
        base.ParseRow(row);

        Prefab = row.GetString("Prefab");
        Duration = row.GetFloat("Duration");
    }
}
