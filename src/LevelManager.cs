/*
 * Loads the village level row, instantiates its prefab under the scene's LevelRoot and keeps its
 * CreepSpawnRoot child for later lookups.
 */
using UnityEngine;

/// <summary>
/// Builds the level (the Levels row's prefab) under the scene's LevelRoot, once.
/// </summary>
public class LevelManager : ManagerBase
{
    private const string LEVEL_ID = "lvlVillage";

    private GameObject levelGO;

    public LevelManager() { }

    public LevelVO LevelVO { get; private set; }
    public GameObject CreepSpawnRoot { get; private set; }

    public override void Initialize()
    {
        // A later Initialize keeps the level built the first time, along with its LevelVO and
        // CreepSpawnRoot.
        if (levelGO != null)
        {
            return;
        }

        LevelVO = BaseVO.GetVO<LevelVO>(LEVEL_ID);
        levelGO = GameObject.Instantiate(Context.Me.AssetManager.GetPrefab("Prefabs/Levels/", LevelVO.Prefab));
        levelGO.transform.parent = SceneObjectContainer.Instance.LevelRoot.transform;
        CreepSpawnRoot = Utils.FindGameObject(levelGO, "CreepSpawnRoot");
    }
}
