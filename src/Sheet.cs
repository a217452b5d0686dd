/*
 * Builds a lookup from a JSON array of objects: each object's keys and values are copied in order
 * into a Row, which is stored under the object's Id string.
 */
using System.Collections.Generic;

/// <summary>
/// The rows of one data sheet by their Id column.
/// </summary>
public class Sheet
{
    private Dictionary<string, Row> rows = new Dictionary<string, Row>();

    public Sheet(JSONObject rowsJSON)
    {
        foreach (JSONObject rowJSON in rowsJSON.list)
        {
            Row row = new Row();
            for (int i = 0; i < rowJSON.keys.Count; i++)
            {
                row.AddValue(rowJSON.keys[i], rowJSON.list[i]);
            }
            // Dictionary.Add throws on a repeated Id, so every Id in a sheet must be unique.
            rows.Add(rowJSON["Id"].str, row);
        }
    }

    public bool HasRow(string uid)
    {
        return rows.ContainsKey(uid);
    }

    public Row GetRow(string uid)
    {
        // An unknown uid throws KeyNotFoundException; callers can check with HasRow first.
        return rows[uid];
    }
}
