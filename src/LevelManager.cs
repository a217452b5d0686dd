using UnityEngine;

/// <summary>
/// Builds the level (the Levels row's prefab) under the scene's LevelRoot, once.
/// </summary>
public class LevelManager : ManagerBase
{
    private const string LEVEL_ID = "lvlVillage";

    public LevelManager() { }

    public LevelVO LevelVO { get; private set; }
    public GameObject LevelGO { get; private set; }
    public GameObject CreepSpawnRoot { get; private set; }

    public override void Initialize()
    {
        if (LevelGO != null)
        {
            return;
        }

        LevelVO = BaseVO.GetVO<LevelVO>(LEVEL_ID);
        LevelGO = GameObject.Instantiate(Context.Me.AssetManager.GetPrefab("Prefabs/Levels/", LevelVO.Prefab));
        LevelGO.transform.parent = SceneObjectContainer.Instance.LevelRoot.transform;
        CreepSpawnRoot = Utils.FindGameObject(LevelGO, "CreepSpawnRoot");
    }
}
