using UnityEngine;

/// <summary>
/// Puts the screens under the scene's UIRoot: the start menu with its popups at start and after a
/// return home, the HUD once a game is chosen or continued.
/// </summary>
public class UIManager : ManagerBase
{
    private ScreenStartMenuController startMenu;
    private ScreenMainMenuPopupsController mainMenuPopups;
    private ScreenGameplayController gameplay;

    public UIManager() { }

    public override void Initialize()
    {
        startMenu = CreateScreen(new ScreenStartMenuController(), "ScreenStartMenu");
        mainMenuPopups = CreateScreen(new ScreenMainMenuPopupsController(), "ScreenMainMenuPopups");
        gameplay = CreateScreen(new ScreenGameplayController(), "ScreenGameplay");
        startMenu.Show(true);
        gameplay.Show(false);
    }

    public override void RegisterEvents()
    {
        ObserveEvent(EventId.UIGameModeChosen);
        ObserveEvent(EventId.UIResumeGameClicked);
    }

    public override void OnEvent(EventId eventId, GameEvent args)
    {
        switch (eventId)
        {
            case EventId.UIGameModeChosen:
                ShowGameplay();
                Context.Me.EventManager.SendEvent(EventId.UIStartNewGameClicked);
                break;
            case EventId.UIResumeGameClicked:
                ShowGameplay();
                break;
        }
    }

    private void ShowGameplay()
    {
        startMenu.Show(false);
        gameplay.Show(true);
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
        screen.UnregisterEvents();
        GameObject.DestroyImmediate(screen.View);
    }

    public override void Destroy()
    {
        DestroyScreen(startMenu);
        DestroyScreen(mainMenuPopups);
        DestroyScreen(gameplay);
    }
}
