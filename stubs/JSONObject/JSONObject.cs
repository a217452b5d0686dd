// Stand-in for the JSONObject library: the members the game reads, parsed with System.Text.Json.
using System.Collections.Generic;
using System.Text.Json;

public class JSONObject
{
    public string str;
    public float f;
    public bool b;
    /// <summary>An array's elements, or an object's values in the order of keys.</summary>
    public List<JSONObject> list = new List<JSONObject>();
    public List<string> keys = new List<string>();

    public JSONObject(string json)
    {
        using (var doc = JsonDocument.Parse(json))
        {
            Fill(doc.RootElement);
        }
    }

    JSONObject(JsonElement e)
    {
        Fill(e);
    }

    void Fill(JsonElement e)
    {
        switch (e.ValueKind)
        {
            case JsonValueKind.String: str = e.GetString(); break;
            case JsonValueKind.Number: f = e.GetSingle(); break;
            case JsonValueKind.True: b = true; break;
            case JsonValueKind.Array:
                foreach (var item in e.EnumerateArray()) list.Add(new JSONObject(item));
                break;
            case JsonValueKind.Object:
                foreach (var p in e.EnumerateObject())
                {
                    keys.Add(p.Name);
                    list.Add(new JSONObject(p.Value));
                }
                break;
        }
    }

    public JSONObject this[string key]
    {
        get
        {
            int i = keys.IndexOf(key);
            return i >= 0 ? list[i] : null;
        }
    }
}
