/*
 * Stores one data row as JSON values keyed by column name and reads them back as strings, floats,
 * bools or string lists.
 */
using System.Collections.Generic;


public class Row
{
    private Dictionary<string, JSONObject> values = new Dictionary<string, JSONObject>();


    public Row()
    {
    }


    public void AddValue(string key, JSONObject obj)
    {
        // Dictionary.Add throws on a duplicate key, so each column can be added once.
        values.Add(key, obj);
    }


    /// <summary>
    /// 当值不存在时, 会找默认的defaultValue
    /// </summary>
    public string GetString(string key, string defaultStr = null)
    {
        // Indexing throws for a missing key; only a null or empty string falls back to defaultStr.
        string value = values[key].str;
        if (string.IsNullOrEmpty(value))
        {
            value = defaultStr;
        }

        return value;
    }


    public float GetFloat(string key)
    {
        float value = values[key].f;
        return value;
    }


    public bool GetBool(string key)
    {
        return values[key].b;
    }


    public List<string> GetStringList(string key)
    {
        var newList = new List<string>();
        // Each element's str is copied into a new list.
        var list = values[key].list;
        foreach (var item in list)
        {
            newList.Add(item.str);
        }

        return newList;
    }
}
