using UnityEngine;

/// <summary>
/// Puts the screens under the scene's UIRoot: the start menu at start and after a return home.
/// </summary>
public class UIManager : ManagerBase
{
    private ScreenStartMenuController startMenu;

    public UIManager() { }

    public override void Initialize()
    {
        startMenu = CreateScreen(new ScreenStartMenuController(), "ScreenStartMenu");
        startMenu.Show(true);
    }

    /// <summary>
    /// A fresh view and controller each time, so a screen always starts in its first state.
    /// </summary>
    private T CreateScreen<T>(T screen, string prefabName) where T : ScreenControllerBase
    {
        screen.View = GameObject.Instantiate(Context.Me.AssetManager.GetPrefab("Prefabs/UI/", prefabName));
        screen.View.transform.parent = SceneObjectContainer.Instance.UIRoot.transform;
        screen.RegisterEvents();
        screen.Initialize();
        return screen;
    }

    private void DestroyScreen(ScreenControllerBase screen)
    {
        if (screen != null)
        {
            screen.UnregisterEvents();
            GameObject.DestroyImmediate(screen.View);
        }
    }

    public override void Destroy()
    {
        DestroyScreen(startMenu);
    }
}
