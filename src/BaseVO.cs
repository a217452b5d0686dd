/// <summary>
/// Base of the data rows: each sheet row has an Id column.
/// </summary>
public class BaseVO
{
    public BaseVO() { }

    public string Id { get; private set; }

    public virtual void ParseRow(Row row)
    {
        Id = row.GetString("Id");
    }

    public static T GetVO<T>(string uid) where T : BaseVO, new()
    {
        return MetadataManager.Instance.GetVO<T>(uid);
    }
}
