/// <summary>
/// This class contains the references to major root gameobjects of the scene.
/// </summary>
public class SceneObjectContainer : UnityEngine.MonoBehaviour
{
    /// <summary>
    /// References are assigned in the scene inspector; nothing here checks them for null.
    /// </summary>
    public UnityEngine.GameObject UIRoot;
    public UnityEngine.GameObject LevelRoot;
    public UnityEngine.GameObject MainMenuLevelRoot;
    public UnityEngine.GameObject Light;
    public UnityEngine.GameObject SkyCylinder;
    public UnityEngine.GameObject Selectors;
    public UnityEngine.GameObject FinalShip;
    public UnityEngine.GameObject EverLoopController;


    public static SceneObjectContainer Instance
    {
        get;
        private set;
    }


    private void Awake()
    {
        // The last instance to run Awake wins, and Instance is not cleared when that object is
        // destroyed.
        Instance = this;
    }
}
