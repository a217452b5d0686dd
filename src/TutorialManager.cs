/*
 * Walks the player through a fixed chain of tutorial steps: Warrior, Building, Villager,
 * MoveWarrior, ToggleView, ToggleViewBack, Ended and LastState. Each state waits tutorialTime
 * seconds in DoUpdate and then calls its Show method with true to display a hint. Gameplay events
 * routed through OnEvent call the same method with false, which hides the hint and switches to the
 * next state. A hint may also skip its step when the player has already done it. Only the current
 * state is saved with the game; the tips on/off flag is kept as a separate preference.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class TutorialManager : ManagerBase, ISaveable {
    private const string TAP = "Tap";
    private const string CLICK = "Click";

    public bool IsTutorialTipsOn { get; private set; }

    /// <summary>
    /// Delay before the current state's hint appears. SwitchState sets it per state and resets
    /// tutorialTimer.
    /// </summary>
    private float tutorialTime = 5;
    private float tutorialTimer = 0;
    /// <summary>
    /// Set once a hide of the site selector starts, so a second hide does not restart the shrink.
    /// </summary>
    private bool isHidingSiteSelector = false;
    private GameObject SelectedSiteGO { get; set; }

    #region States
    private enum TutorialState {
        Building,
        Villager,
        Warrior,
        MoveWarrior,
        ToggleView,
        ToggleViewBack,
        Ended,
        LastState
    }

    private TutorialState state;

    #endregion

    public TutorialManager() { }

    public override void Initialize() {
        tutorialTimer = 0;
        isHidingSiteSelector = false;

        // The chain starts at Warrior, not at the enum's first value.
        SwitchState(TutorialState.Warrior);

        GameObject selectorsContainer = SceneObjectContainer.Instance.Selectors;
        SelectedSiteGO = Utils.FindGameObject(selectorsContainer, "TutorialSiteSelector");
        if (SelectedSiteGO != null) SelectedSiteGO.SetActive(false);
        IsTutorialTipsOn = true;
        // IsTutorialTipsOn defaults to true and is overridden by a stored preference when one
        // exists.
        LoadPrefs();
    }

    /// <summary>
    /// Fills the {0} placeholder in a hint; every hint except the closing one passes through here.
    /// </summary>
    private string ReplaceTap(string original) {
        return string.Format(original, Utils.IsMobilePlatform() ? "点击" : "点击");
    }

    private void SwitchState(TutorialState nextState) {
        // Every switch restarts the timer, so the new state's hint shows tutorialTime seconds
        // later.
        state = nextState;
        tutorialTimer = 0;
        switch (state) {
            case TutorialState.Building:        tutorialTime = 2; break;
            case TutorialState.Villager:        tutorialTime = 2; break;
            case TutorialState.MoveWarrior:     tutorialTime = 2; break;
            case TutorialState.ToggleView:
                // Without a view button the view steps are skipped; Ended keeps its own timer.
                if (!DebugEngine.Instance.showToggleViewButtonOnNonMobilePlatform && Utils.IsNonMobilePlatform()) { SwitchState(TutorialState.Ended); break; }
                tutorialTime = 2;
                break;
            case TutorialState.ToggleViewBack:
                if (!DebugEngine.Instance.showToggleViewButtonOnNonMobilePlatform && Utils.IsNonMobilePlatform()) { SwitchState(TutorialState.Ended); break; }
                tutorialTime = 4;
                break;
            case TutorialState.Warrior:         tutorialTime = 3; break;
            case TutorialState.Ended:           tutorialTime = 1; break;
            case TutorialState.LastState:       tutorialTime = 12; break;
        }
    }

    #region Events
    public override void RegisterEvents() {
        ObserveEvent(EventId.EntitySelected);
        ObserveEvent(EventId.GroundTapped);
        ObserveEvent(EventId.GameViewToggled);
        ObserveEvent(EventId.EntityInitialized);
        ObserveEvent(EventId.BuildingCreated);
        ObserveEvent(EventId.ToggleTutorialTipsOnOff);
    }

    public override void OnEvent(EventId eventId, GameEvent args) {
        switch (eventId) {
            case EventId.EntityInitialized:
                Entity entity = args.Entity;
                // A hint is closed only while its own state is current, so the event is ignored in
                // any other state. The player entity also completes the Warrior step.
                if ((EntityUtils.IsWarrior(entity) || EntityUtils.IsPlayer(entity)) && state == TutorialState.Warrior) {
                    ShowWarriorTutorial(false);
                } else if (EntityUtils.IsVillager(entity) && state == TutorialState.Villager) {
                    ShowVillagerTutorial(false);
                } else if (EntityUtils.IsBuilding(entity) && state == TutorialState.Building) {
                    ShowBuildingSiteTutorial(false); 
                }
                break;
            case EventId.GroundTapped:
                if (state == TutorialState.MoveWarrior) {
                    ShowMoveWarriorTutorial(false);
                }
                break;
            case EventId.GameViewToggled:
                // Toggling the view once closes ToggleView, and a second toggle closes
                // ToggleViewBack, because each call switches state before the next event arrives.
                if (state == TutorialState.ToggleView) {
                    ShowToggleViewTutorial(false);
                } else if (state == TutorialState.ToggleViewBack) {
                    ShowToggleViewBackTutorial(false);
                }
                break;
            case EventId.EntitySelected:
                Entity selectedEntity = args.Entity;
                // Selecting a friendly empty site during the Building step only hides the
                // selector; the step advances when a building is initialized.
                if (EntityUtils.IsBuilding(selectedEntity) && EntityUtils.IsBuildingType(selectedEntity, BuildingType.EmptySite, TeamID.Friendly) && state == TutorialState.Building) {
                    ShowSiteSelector(false);
                }
                break;
            case EventId.ToggleTutorialTipsOnOff:
                IsTutorialTipsOn = !IsTutorialTipsOn;
                SavePrefs();
                break;
        }
    }
    #endregion

    #region Show/Hide tutorial steps
    /// <summary>
    /// Hiding also advances to Villager, so any friendly building initialized during this step ends
    /// it.
    /// </summary>
    public void ShowBuildingSiteTutorial(bool show) {
        ShowSiteSelector(show);
        if (show) {
            List<Entity> entities = Context.Me.TeamManager.GetTeam(TeamID.Friendly).EntityList;
            for (int i = 0; i < entities.Count; i++) {
                Entity entity = entities[i];
                // Any friendly building other than an empty site, town center or base turret means
                // the step is done, so it moves to Villager without showing text.
                if (EntityUtils.IsBuilding(entity)
                    && !EntityUtils.IsBuildingType(entity, BuildingType.EmptySite, TeamID.Friendly)
                    && !EntityUtils.IsBuildingType(entity, BuildingType.TownCenter, TeamID.Friendly)
                    && !EntityUtils.IsBuildingType(entity, BuildingType.BaseTurret, TeamID.Friendly)) {
                    // There is at least one building available actually. So skip this state
                    SwitchState(TutorialState.Villager);
                    return;
                }
            }

            Entity emptySite;
            // The selector is moved only when an empty site is found; otherwise it appears where
            // it last was.
            if (Context.Me.BuildingManager.TryGetNearestEmptySiteEntity(out emptySite)) {
                SelectedSiteGO.transform.position = emptySite.Position;
            }
            Context.Me.EventManager.SendEvent(EventId.ShowTutorialText, true, ReplaceTap("{0}在一个空地上，并且创建一个农场，树木或石矿"));
        } else {
            Context.Me.EventManager.SendEvent(EventId.ShowTutorialText, false);
            SwitchState(TutorialState.Villager);
        }
    }

    public void ShowWarriorTutorial(bool show) {
        if (show) {
            List<Entity> entities = Context.Me.TeamManager.GetTeam(TeamID.Friendly).EntityList;
            for (int i = 0; i < entities.Count; i++) {
                Entity entity = entities[i];
                if (EntityUtils.IsWarrior(entity)) {
                    // Player has a warrior already, skip this state
                    SwitchState(TutorialState.Building);
                    return;
                }
            }
            Context.Me.EventManager.SendEvent(EventId.ShowTutorialText, true, ReplaceTap("{0}战士按钮."));
        } else {
            Context.Me.EventManager.SendEvent(EventId.ShowTutorialText, false);
            SwitchState(TutorialState.Building);
        }
    }

    public void ShowVillagerTutorial(bool show) {
        // Sent with the same flag on both show and hide, so listeners can follow the step.
        Context.Me.EventManager.SendEvent(EventId.TutorialVillagerStepShown, show);
        if (show) {
            Context.Me.EventManager.SendEvent(EventId.ShowTutorialText, true, ReplaceTap("{0}村民按钮.\n村民需要农场，树木或石矿来开始工作。"));
        } else {
            Context.Me.EventManager.SendEvent(EventId.ShowTutorialText, false);
            SwitchState(TutorialState.MoveWarrior);
        }
    }

    public void ShowMoveWarriorTutorial(bool show) {
        if (show) {
            Context.Me.EventManager.SendEvent(EventId.ShowTutorialText, true, ReplaceTap("{0}地面上的任何地方，选定要移动的单位。\n可以选择移动战士，鹿和俘虏的敌人。"));
        } else {
            Context.Me.EventManager.SendEvent(EventId.ShowTutorialText, false);
            SwitchState(TutorialState.ToggleView);
        }
    }

    public void ShowToggleViewTutorial(bool show) {
        Context.Me.EventManager.SendEvent(EventId.TutorialToggleViewShown, show);
        if (show) {
            Context.Me.EventManager.SendEvent(EventId.ShowTutorialText, true, ReplaceTap("{0}屏幕左下方的摄像头图标切换视图."));
        } else {
            Context.Me.EventManager.SendEvent(EventId.ShowTutorialText, false);
            SwitchState(TutorialState.ToggleViewBack);
        }
    }

    public void ShowToggleViewBackTutorial(bool show) {
        Context.Me.EventManager.SendEvent(EventId.TutorialToggleViewShown, show);
        if (show) {
            Context.Me.EventManager.SendEvent(EventId.ShowTutorialText, true, ReplaceTap("使用虚拟手柄移动.\n拖动屏幕的右侧来环视四周.\n{0} 摄像头图标再次回到俯视视图."));
        } else {
            Context.Me.EventManager.SendEvent(EventId.ShowTutorialText, false);
            SwitchState(TutorialState.Ended);
        }
    }

    public void ShowTutorialEndedMessage(bool show) {
        if (show) {
            // Shows the closing text and moves to LastState, whose 12-second timer decides how
            // long the text stays up.
            Context.Me.EventManager.SendEvent(EventId.ShowTutorialText, true, "对！就是这样! 收集资源，杀死/雇用海盗和野蛮人.\n保卫村庄的火堆，免受敌人攻击.");
            SwitchState(TutorialState.LastState);
        } else {
            Context.Me.EventManager.SendEvent(EventId.ShowTutorialText, false); 
            // This is the event OnEvent handles by flipping IsTutorialTipsOn and saving it. Since
            // DoUpdate only runs with tips on, this turns tips off once the tutorial is done.
            Context.Me.EventManager.SendEvent(EventId.ToggleTutorialTipsOnOff);
        }
    }
    #endregion

    #region Update
    public override void DoUpdate(float dt) {
        if (!IsTutorialTipsOn) return;

        // Each state's hint fires once: after the call the timer is at or past tutorialTime until
        // a SwitchState resets it.
        if (tutorialTimer < tutorialTime) {
            tutorialTimer += dt;
            if (tutorialTimer >= tutorialTime) {
                switch (state) {
                    case TutorialState.Warrior:       ShowWarriorTutorial(true);      break;
                    case TutorialState.Building:      ShowBuildingSiteTutorial(true); break;
                    case TutorialState.Villager:      ShowVillagerTutorial(true);     break;
                    case TutorialState.MoveWarrior:   ShowMoveWarriorTutorial(true);  break;
                    case TutorialState.ToggleView:    ShowToggleViewTutorial(true);   break;
                    case TutorialState.ToggleViewBack:
                        ShowToggleViewBackTutorial(true); 
                        break;
                    case TutorialState.Ended:         ShowTutorialEndedMessage(true); break;
                    // LastState has no hint of its own; when its timer expires, the tutorial
                    // closes.
                    case TutorialState.LastState:     ShowTutorialEndedMessage(false); break;
                }
            }
        }
    }
    #endregion

    private void ShowSiteSelector(bool show) {
        if (SelectedSiteGO == null) return;
        if (show) {
            // Display site selector
            SelectedSiteGO.transform.DOKill();
            SelectedSiteGO.SetActive(true);
            SelectedSiteGO.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
            // Scales from 0.8 to 1 over 2 seconds and back, repeating forever, since -1 loops
            // never stop.
            SelectedSiteGO.transform.DOScale(1f, 2f).SetEase(Ease.OutElastic).SetLoops(-1, LoopType.Yoyo);
        } else {
            // Hide site selector
            if (SelectedSiteGO.activeSelf && !isHidingSiteSelector) {
                isHidingSiteSelector = true;
                SelectedSiteGO.transform.Reset();
                SelectedSiteGO.transform.DOKill();
                SelectedSiteGO.transform.localScale = Vector3.one;
                // Shrinks to 0.01 over 0.4 seconds, and only then deactivates the object.
                SelectedSiteGO.transform.DOScale(new Vector3(0.01f, 0.01f, 0.01f), 0.4f).SetEase(Ease.InOutCubic).OnComplete(() => SelectedSiteGO.SetActive(false));
            }
        }
    }

    #region Preferences
    public void LoadPrefs() {
        string tag = Utils.GetPrefTag("pref_tutorial_tips_on");
        // Without a stored value, the current flag is kept.
        if (ES2.Exists(tag)) IsTutorialTipsOn = ES2.Load<bool>(tag);
    }

    public void SavePrefs() {
        ES2.Save(IsTutorialTipsOn, Utils.GetPrefTag("pref_tutorial_tips_on"));
    }
    #endregion

    #region Save/Load

    public void Load(ES2Reader reader) {
        // The state is stored as its int value, so reordering or inserting enum members changes
        // what older saves load as.
        state = (TutorialState)reader.Read<int>();
    }

    public void Save(ES2Writer writer) {
        writer.Write<int>((int)state);
    }

    #endregion
}
