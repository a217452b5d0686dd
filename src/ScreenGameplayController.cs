/*
 * Wires the gameplay HUD: Initialize binds every button and toggle to the event it sends, finds
 * the text boxes and panels by name and hides the popups and menus, and the event handlers use
 * those objects, so Initialize has to run first. OnEvent then keeps the HUD in step with the game,
 * redrawing stock, population, day and wave texts, and showing the build menu, Hire button and
 * popups as selection, hiring, pause and game-over events arrive. Two fields remember the empty
 * site and the hire target last shown, and the build and Hire buttons act on them.
 */
using UnityEngine;

/// <summary>
/// The HUD: unit and building buttons, population, day, wave countdown and stock, tutorial tips,
/// the build menu of a selected empty site, the hire button, and the pause and game-over popups.
/// </summary>
public class ScreenGameplayController : ScreenControllerBase
{
    /// <summary>
    /// The buildings the build menu offers, each a button named by its uid.
    /// </summary>
    private static readonly string[] BUILDABLE = { "bldFarm", "bldLumberMill", "bldQuarry", "bldHouse", "bldBarracks", "bldArcherTower", "bldFinalShip" };

    private GameObject buildMenuGo;
    private GameObject pausePopupGo;
    private GameObject gameOverPopupGo;
    private GameObject tutorialTextGo;
    private GameObject populationLimitGo;
    /// <summary>
    /// The friendly empty site the build menu is open for, or null; each building button sends it
    /// with its uid.
    /// </summary>
    private Entity selectedSite;
    /// <summary>
    /// The entity the Hire button sends; the button is shown only while this is not null.
    /// </summary>
    private Entity hireableTarget;

    public override void Initialize()
    {
        // Through AddButtonHandler each button plays the click sound before its event goes out.
        AddButtonHandler("Villager", () => Send(EventId.VillagerButtonClicked));
        AddButtonHandler("Warrior", () => Send(EventId.WarriorButtonClicked));
        AddButtonHandler("Archer", () => Send(EventId.ArcherButtonClicked));
        AddButtonHandler("Building", () => Send(EventId.BuildingButtonClicked));
        AddButtonHandler("ViewToggle", () => Send(EventId.UIViewToggleButtonClicked));
        AddButtonHandler("Pause", () => Send(EventId.UIPauseClicked));
        AddButtonHandler("Hire", () => Context.Me.EventManager.SendEvent(EventId.EntityHireRequested, hireableTarget));
        foreach (string uid in BUILDABLE)
        {
            // Copies the loop variable so each lambda keeps its own uid.
            string buildingUid = uid;
            AddButtonHandler(buildingUid, () =>
            {
                // The menu closes before the request goes out; selectedSite itself is not cleared
                // here.
                buildMenuGo.SetActive(false);
                Context.Me.EventManager.SendEvent(EventId.UIBuildingCreateButtonClicked, selectedSite, buildingUid);
            });
        }

        // Pause popup
        AddButtonHandler("Resume", () => Send(EventId.UIPausePopupCloseClicked));
        AddButtonHandler("Home", () => Send(EventId.UIPauseHomeButtonClicked));
        AddButtonHandler("Reset", () => Send(EventId.UIResetClicked));
        AddToggleHandler("Music", () => Send(EventId.ToggleMusicOnOff));
        AddToggleHandler("SFX", () => Send(EventId.ToggleSFXOnOff));
        AddToggleHandler("Tips", () => Send(EventId.ToggleTutorialTipsOnOff));

        // Game over popup
        AddButtonHandler("Exit", () => Send(EventId.UIGameExitClicked));

        // Only these names can be passed to SetText; any other name throws KeyNotFoundException
        // from the dictionary.
        foreach (string name in new[] { "PopulationText", "PopulationLimitText", "DayText", "NextWaveText", "FoodText", "WoodText", "GoldText", "TutorialText", "GameOverText", "DaysSurvivedText" })
        {
            RegisterTextBox(name);
        }
        buildMenuGo = RegisterGameObject("BuildMenu");
        pausePopupGo = RegisterGameObject("PausePopup");
        gameOverPopupGo = RegisterGameObject("GameOverPopup");
        tutorialTextGo = RegisterGameObject("TutorialText");
        populationLimitGo = RegisterGameObject("PopulationLimitText");

        // The view toggle shows on mobile, or on other platforms when the debug flag asks for it.
        ShowButton("ViewToggle", Utils.IsMobilePlatform() || DebugEngine.Instance.showToggleViewButtonOnNonMobilePlatform);
        ShowButton("Hire", false);
        buildMenuGo.SetActive(false);
        pausePopupGo.SetActive(false);
        gameOverPopupGo.SetActive(false);
        tutorialTextGo.SetActive(false);
        populationLimitGo.SetActive(false);
        // Fills population and stock now rather than waiting for the first change event; day and
        // wave texts stay blank until GameStarted and the countdown arrive.
        RefreshPopulation();
        RefreshResources();
        SetText("DayText", "");
        SetText("NextWaveText", "");
    }

    private void Send(EventId eventId)
    {
        Context.Me.EventManager.SendEvent(eventId);
    }

    public override void RegisterEvents()
    {
        ObserveEvent(EventId.ShowTutorialText);
        ObserveEvent(EventId.PopulationValueChanged);
        ObserveEvent(EventId.PopulationLimitReached);
        ObserveEvent(EventId.GameStarted);
        ObserveEvent(EventId.DaysSurvivedChanged);
        ObserveEvent(EventId.NextWaveSecondsChanged);
        ObserveEvent(EventId.ResourcesChanged);
        ObserveEvent(EventId.SelectedEntitySet);
        ObserveEvent(EventId.HireableTargetChanged);
        ObserveEvent(EventId.EntityHired);
        ObserveEvent(EventId.EntityCaptured);
        ObserveEvent(EventId.UIPausePopupToggled);
        ObserveEvent(EventId.GamePaused);
        ObserveEvent(EventId.GameOver);
    }

    public override void OnEvent(EventId eventId, GameEvent args)
    {
        switch (eventId)
        {
            case EventId.ShowTutorialText:
                // Hiding a tip leaves its text in place until the next tip replaces it.
                tutorialTextGo.SetActive(args.BoolValue);
                if (args.BoolValue)
                {
                    SetText("TutorialText", args.StringValue);
                }
                break;
            case EventId.PopulationValueChanged:
                // Any population change hides the limit warning until PopulationLimitReached shows
                // it again.
                populationLimitGo.SetActive(false);
                RefreshPopulation();
                break;
            case EventId.PopulationLimitReached:
                populationLimitGo.SetActive(true);
                SetText("PopulationLimitText", "人口已满，建造房屋");
                break;
            case EventId.GameStarted:
            case EventId.DaysSurvivedChanged:
                // Both events redraw the day from GameplayManager.Days rather than from the
                // event's values.
                SetText("DayText", string.Format("第{0}天", Context.Me.GameplayManager.Days));
                break;
            case EventId.NextWaveSecondsChanged:
                // A count of zero or less clears the text; a positive count such as 12 is put into
                // the label.
                SetText("NextWaveText", args.IntValue > 0 ? string.Format("下一波: {0}", args.IntValue) : "");
                break;
            case EventId.ResourcesChanged:
                RefreshResources();
                break;
            case EventId.SelectedEntitySet:
                // Only a friendly empty site opens the build menu; selecting anything else, or
                // null, closes it.
                selectedSite = EntityUtils.IsBuildingType(args.Entity, BuildingType.EmptySite, TeamID.Friendly) ? args.Entity : null;
                buildMenuGo.SetActive(selectedSite != null);
                break;
            case EventId.HireableTargetChanged:
                hireableTarget = args.Entity;
                ShowButton("Hire", hireableTarget != null);
                break;
            case EventId.EntityHired:
            case EventId.EntityCaptured:
                // Hides the Hire button only when the hired or captured entity is the one it
                // offers.
                if (args.Entity == hireableTarget)
                {
                    hireableTarget = null;
                    ShowButton("Hire", false);
                }
                break;
            case EventId.UIPausePopupToggled:
                // Does nothing while the HUD is hidden or the game-over popup is up; otherwise it
                // sends a close or open request, and the popup itself changes only when GamePaused
                // comes back.
                if (View.activeSelf && !gameOverPopupGo.activeSelf)
                {
                    Send(pausePopupGo.activeSelf ? EventId.UIPausePopupCloseClicked : EventId.UIPauseClicked);
                }
                break;
            case EventId.GamePaused:
                ShowPausePopup(args.BoolValue);
                break;
            case EventId.GameOver:
                gameOverPopupGo.SetActive(true);
                // Hides the Pause button, and UIPausePopupToggled also does nothing while this
                // popup is up.
                ShowButton("Pause", false);
                SetText("GameOverText", args.BoolValue ? "胜利!" : "失败!");
                SetText("DaysSurvivedText", string.Format("生存了{0}天", Context.Me.GameplayManager.Days));
                break;
        }
    }

    private void ShowPausePopup(bool show)
    {
        // The toggles are set without notifying, so opening the popup does not flip music, sound
        // or tips.
        pausePopupGo.SetActive(show);
        SetToggle("Music", Context.Me.FXManager.IsMusicOn);
        SetToggle("SFX", Context.Me.FXManager.IsSFXOn);
        SetToggle("Tips", Context.Me.TutorialManager.IsTutorialTipsOn);
    }

    private void RefreshPopulation()
    {
        // Shows the count over the maximum, as 7 / 10 for 7 people in room for 10.
        SetText("PopulationText", string.Format("{0} / {1}", Context.Me.PopulationManager.Population, Context.Me.PopulationManager.PopulationMax));
    }

    private void RefreshResources()
    {
        SetText("FoodText", Context.Me.ResourceManager.Food.ToString());
        SetText("WoodText", Context.Me.ResourceManager.Wood.ToString());
        SetText("GoldText", Context.Me.ResourceManager.Gold.ToString());
    }
}
