using System.Collections.Generic;

/// <summary>
/// Every loaded data sheet by name.
/// </summary>
public class Catalog
{
    private Dictionary<string, Sheet> sheets = new Dictionary<string, Sheet>();

    public Catalog() { }

    public void AddSheet(string sheetName, JSONObject rows)
    {
        sheets.Add(sheetName, new Sheet(rows));
    }

    public Sheet GetSheet(string sheetName)
    {
        return sheets[sheetName];
    }
}
