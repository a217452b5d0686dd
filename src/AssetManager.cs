/*
 * Caches prefabs loaded from Resources under the key folder plus name, so each path reaches
 * Resources.Load at most once.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loads prefabs from Resources once and keeps them.
/// </summary>
public class AssetManager : ManagerBase
{
    private Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

    public AssetManager() { }

    public GameObject GetPrefab(string folder, string name)
    {
        string path = folder + name;
        GameObject prefab;
        if (!prefabs.TryGetValue(path, out prefab))
        {
            prefab = Resources.Load<GameObject>(path);
            // A failed load stores null as well, so a missing path keeps returning null without
            // loading again.
            prefabs.Add(path, prefab);
        }
        return prefab;
    }
}
