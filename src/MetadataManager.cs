/*
 * Loads metadata sheets from JSON text assets under Resources at construction, then turns rows
 * into value objects on request. Each sheet is registered against a BaseVO type, so HasVO and
 * GetVO find the sheet by the requested type and then the row by uid. The constructor sets the
 * static Instance, so the last manager created replaces any earlier one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class MetadataManager
{
    public static MetadataManager Instance { get; private set; }
    private Catalog catalog;
    private Dictionary<Type, string> sheetVOmapping;

    public MetadataManager()
    {
        Initialize();
    }

    private void Initialize()
    {
        Instance = this;
        catalog = new Catalog();
        sheetVOmapping = new Dictionary<Type, string>();

        AddSheet<EntityVO>("Entities");
        AddSheet<CostVO>("Costs");
        AddSheet<VfxVO>("VFX");
        AddSheet<LevelVO>("Levels");
    }

    private void AddSheet<T>(string sheetName) where T : BaseVO
    {
        // The asset path repeats the sheet name; for example Costs loads Text/Costs/Costs, and its
        // rows sit under the key CostsRow.
        var sheetJSON = Resources.Load("Text/" + sheetName + "/" + sheetName) as TextAsset;
        var json = new JSONObject(sheetJSON.text);

        var rowsJSON = json[sheetName + "Row"];
        catalog.AddSheet(sheetName, rowsJSON);

        sheetVOmapping.Add(typeof(T), sheetName);
    }

    public bool HasVO<T>(string uid) where T : BaseVO, new()
    {
        // Asking for a type that was never registered makes the dictionary indexer throw
        // KeyNotFoundException.
        var sheetName = sheetVOmapping[typeof(T)];
        Sheet sheet = catalog.GetSheet(sheetName);

        return sheet.HasRow(uid);
    }

    public T GetVO<T>(string uid) where T : BaseVO, new()
    {
        var sheetName = sheetVOmapping[typeof(T)];
        Sheet sheet = catalog.GetSheet(sheetName);
        Row newRow = sheet.GetRow(uid);

        // Each call parses a new VO from the row, so callers never share an instance.
        T vo = new T();
        vo.ParseRow(newRow);

        return vo;
    }
}
