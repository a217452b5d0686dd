/*
 * Holds the single instance reachable as Context.Me, builds the event bus and every manager, and
 * routes the host's frame, fixed-step, late and application calls to them. Create registers every
 * manager's events before any manager is initialized, so an event sent during one manager's
 * Initialize already reaches observers that come later in the list. An exit to home destroys and
 * re-initializes the same manager objects rather than building new ones.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Owns the event bus and every manager. Managers register their events, then are initialized in
/// dependency order (GameplayManager last, since its debug shortcut starts a game at once). World
/// updates run only while a game is active and not paused; input runs every frame.
/// </summary>
public class Context : MonoBehaviour
{
    /// <summary>
    /// The top-down camera sits 40 units straight above the world origin; the third-person offset
    /// is in the followed unit's local space, 3 up and 6 behind, turned by its facing in
    /// DoLateUpdate.
    /// </summary>
    private static readonly Vector3 TOP_DOWN_CAMERA = new Vector3(0f, 40f, 0f);
    private static readonly Vector3 THIRD_PERSON_CAMERA = new Vector3(0f, 3f, -6f);

    /// <summary>
    /// Initialization, destruction and world updates all walk this list front to back, so its order
    /// is the order they happen in.
    /// </summary>
    private List<ManagerBase> managers;
    private bool isPaused;

    public static Context Me { get; private set; }

    public EventManager EventManager { get; private set; }

    #region Managers
    public AssetManager AssetManager { get; private set; }
    public TeamManager TeamManager { get; private set; }
    public SpawnManager SpawnManager { get; private set; }
    public SelectionManager SelectionManager { get; private set; }
    public InputManager InputManager { get; private set; }
    public LevelManager LevelManager { get; private set; }
    public ResourceManager ResourceManager { get; private set; }
    public StatsManager StatsManager { get; private set; }
    public PopulationManager PopulationManager { get; private set; }
    public FXManager FXManager { get; private set; }
    public PauseManager PauseManager { get; private set; }
    public AIBrainManager AIBrainManager { get; private set; }
    public BuildingManager BuildingManager { get; private set; }
    public CreepManager CreepManager { get; private set; }
    public EnemyWaveManager EnemyWaveManager { get; private set; }
    public DayNightManager DayNightManager { get; private set; }
    public FinalShipManager FinalShipManager { get; private set; }
    public SaveGameManager SaveGameManager { get; private set; }
    public TutorialManager TutorialManager { get; private set; }
    public UIManager UIManager { get; private set; }
    public GameplayManager GameplayManager { get; private set; }
    #endregion

    public void Create(Engine engine)
    {
        // Set before anything else so code run during manager construction and initialization can
        // reach this context through Context.Me.
        Me = this;
        EventManager = new EventManager();

        managers = new List<ManagerBase>
        {
            (AssetManager = new AssetManager()),
            (TeamManager = new TeamManager()),
            (SpawnManager = new SpawnManager()),
            (SelectionManager = new SelectionManager()),
            (InputManager = new InputManager()),
            (LevelManager = new LevelManager()),
            (ResourceManager = new ResourceManager()),
            (StatsManager = new StatsManager()),
            (PopulationManager = new PopulationManager()),
            (FXManager = new FXManager()),
            (PauseManager = new PauseManager()),
            (AIBrainManager = new AIBrainManager()),
            (BuildingManager = new BuildingManager()),
            (CreepManager = new CreepManager()),
            (EnemyWaveManager = new EnemyWaveManager()),
            (DayNightManager = new DayNightManager()),
            (FinalShipManager = new FinalShipManager()),
            (SaveGameManager = new SaveGameManager()),
            (TutorialManager = new TutorialManager()),
            (UIManager = new UIManager()),
            (GameplayManager = new GameplayManager())
        };

        // Registered before any manager's Initialize runs, so a pause or exit sent during
        // initialization is still handled.
        EventManager.RegisterObserver(EventId.GamePaused, OnEvent);
        EventManager.RegisterObserver(EventId.ExitToHomeRequested, OnEvent);
        foreach (ManagerBase manager in managers)
        {
            manager.RegisterEvents();
        }
        InitializeManagers();
    }

    private void InitializeManagers()
    {
        // Clears any pause left from the previous game, since initialization after an exit to home
        // comes through here too and a timeScale of 0 would otherwise stay.
        SetPaused(false);
        foreach (ManagerBase manager in managers)
        {
            manager.Initialize();
        }
        // Sent once per full initialization, including again after every exit to home.
        EventManager.SendEvent(EventId.AllManagersInitialized);
    }

    private void OnEvent(EventId eventId, GameEvent args)
    {
        switch (eventId)
        {
            case EventId.GamePaused:
                // The event's BoolValue carries the state: true pauses, false resumes.
                SetPaused(args.BoolValue);
                break;
            case EventId.ExitToHomeRequested:
                // Every entity goes, then the managers start over, which brings the start menu back.
                foreach (ManagerBase manager in managers)
                {
                    manager.Destroy();
                }
                InitializeManagers();
                break;
        }
    }

    /// <summary>
    /// A paused game stops its clock, so nothing in the world moves.
    /// </summary>
    private void SetPaused(bool paused)
    {
        isPaused = paused;
        Time.timeScale = paused ? 0f : 1f;
    }

    public bool IsGameActive
    {
        // Decided by GameplayManager alone; the pause flag is not part of it, unlike
        // IsGameplayActive.
        get { return GameplayManager.HasGameStarted(); }
    }

    public bool IsGameplayActive()
    {
        return IsGameActive && !isPaused;
    }

    public static void Log(string message)
    {
        Debug.Log("[context] " + message);
    }

    #region Updates
    public void DoUpdate(float dt)
    {
        if (!IsGameplayActive())
        {
            return;
        }
        foreach (ManagerBase manager in managers)
        {
            // Input and the brains are left out here because DoAlwaysOnUpdate and DoFixedUpdate
            // drive them, so neither is updated twice in a frame.
            if (manager != InputManager && manager != AIBrainManager)
            {
                manager.DoUpdate(dt);
            }
        }
    }

    public void DoAlwaysOnUpdate(float dt)
    {
        InputManager.DoUpdate(dt);
    }

    /// <summary>
    /// The brains think on the fixed step.
    /// </summary>
    public void DoFixedUpdate(float dt)
    {
        if (IsGameplayActive())
        {
            // Same gate as DoUpdate, so a paused game stops its brains from thinking too.
            AIBrainManager.DoUpdate(dt);
        }
    }

    /// <summary>
    /// The camera looks down on the village, or follows the selected unit in the third person view.
    /// </summary>
    public void DoLateUpdate(float dt)
    {
        Camera camera = Camera.main;
        Entity followed = SelectionManager.SelectedEntity;
        // Falls back to the top-down position when nothing valid is selected, even in the third
        // person view.
        if (GameplayManager.IsThirdPersonView() && EntityUtils.IsValid(followed))
        {
            // For a unit at (10, 0, 5) facing +x, the rotated offset is (-6, 3, 0), which puts the
            // camera at (4, 3, 5), behind the unit.
            camera.transform.position = followed.Position + followed.GO.transform.rotation * THIRD_PERSON_CAMERA;
        }
        else
        {
            camera.transform.position = TOP_DOWN_CAMERA;
        }
    }
    #endregion

    #region Application
    public void OnGameFocusChanged(bool hasFocus)
    {
        Log("focus " + (hasFocus ? "gained" : "lost"));
    }

    public void OnGamePause(bool isPaused)
    {
        // Saves only when the application goes to the background with a game running; coming back
        // saves nothing.
        if (isPaused && IsGameActive)
        {
            SaveGameManager.Save();
        }
    }

    public void OnGameQuit()
    {
        // Quitting outside a game, such as from the start menu, writes no save.
        if (IsGameActive)
        {
            SaveGameManager.Save();
        }
    }
    #endregion
}
