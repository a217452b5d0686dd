/// <summary>
/// Holds a cost as whole food, wood and gold amounts, read from a data row by truncating float
/// columns after the base fields parse.
/// </summary>
public class CostVO : BaseVO
{
    public int Food
    {
        get;
        set;
    }


    public int Wood
    {
        get;
        set;
    }


    public int Gold
    {
        get;
        set;
    }


    public override void ParseRow(Row row)
    {
        base.ParseRow(row);
        Food = (int)row.GetFloat("Food");
        Wood = (int)row.GetFloat("Wood");
        Gold = (int)row.GetFloat("Stone");
    }
}
