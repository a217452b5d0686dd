/*
 * Drives the start menu screen: it wires named buttons to handlers, shows or hides menu buttons
 * and two popups, and reacts to events from the rest of the game. Starting a game goes through a
 * chain of popups. Start opens either the overwrite confirmation (when a save file exists) or the
 * new game popup. Confirming the overwrite opens the new game popup, where a mode button stores
 * the chosen difficulty and mode and raises UIGameModeChosen. Unlock and purchase events rerun
 * CheckIfUnlockedVersion, which locks or unlocks the extra modes, the difficulty toggles and the
 * unlock button. Other screens are opened by sending events, and UIMainMenuPopupClosed brings the
 * buttons back.
 */
using System.Collections.Generic;
using System.Text;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;

using DG.Tweening;

public class ScreenStartMenuController : ScreenControllerBase
{
	/// <summary>
	/// Sequences are handed by ref to TweenUtils.AnimateFadeInOut, so the helper can replace the
	/// stored sequence for each popup.
	/// </summary>
	private Sequence overwritePopupSequence;
	private Sequence newGamePopupSequence;
	private GameObject overwritePopupGo;
	private GameObject newGamePopupGo;
	private ToggleGroup difficultyToggleGroup;
	private GameObject toggleNormalGo;
	private GameObject toggleHardGo;
	private GameObject difficultyLockedGo;

	private List<string> debugTextList = new List<string>();
	/// <summary>
	/// Day count last written to the FixedDays texts. It starts at -1, so the first
	/// RefreshDaysLeftText call always writes.
	/// </summary>
	private int lastDaysLeftSet;

	public override void Initialize()
	{
		overwritePopupSequence = null;
		newGamePopupSequence = null;
		lastDaysLeftSet = -1;

		// Buttons
		AddButtonHandler("ContinueGame", OnContinueGameClicked);
		AddButtonHandler("Start", OnStartClicked);
		AddButtonHandler("Options", OnOptionsClicked);
		AddButtonHandler("LeaderBoard", OnLeaderboardClicked);
		AddButtonHandler("RateGame", OnRateGameClicked);
		AddButtonHandler("QuitGame", OnQuitGameClicked);
		AddButtonHandler("Achievements", OnAchievementsClicked);
        AddButtonHandler("TwitterButton", OnTwitterButton);
        AddButtonHandler("YesNewGame", OnYesNewGameClicked);
		AddButtonHandler("CancelNewGame", OnCancelNewGameClicked);
		AddButtonHandler("FixedDays", OnFixedDaysClicked);
		AddButtonHandler("Infinite", OnInfiniteClicked);
		AddButtonHandler("Peaceful", OnPeacefulClicked);

		AddButtonHandler("SupportButton", OnSupportButtonClicked);
		AddButtonHandler("HeroesButton", OnHeroesButtonClicked);
		AddButtonHandler("UnlockFullVersion", OnUnlockFullVersionIAPClicked);

		// Text boxes
		RegisterTextBox("DebugText");
		// Passing null adds no line but still renders the current list, which starts empty.
		ShowDebugText(null);

		// GameObjects
		overwritePopupGo = RegisterGameObject("OverwriteGamePopup");
		newGamePopupGo = RegisterGameObject("NewGamePopup");

		// The difficulty toggles and the locked marker are children of the new game popup, so they
		// are looked up after that popup is registered.
		GameObject difficultyLayout = Utils.FindGameObject(newGamePopupGo, "DifficultyLayout");
		difficultyToggleGroup = difficultyLayout.GetComponent<ToggleGroup>();
		toggleNormalGo = Utils.FindGameObject(difficultyLayout, "ToggleNormal");
		toggleHardGo = Utils.FindGameObject(difficultyLayout, "ToggleHard");
		difficultyLockedGo = Utils.FindGameObject(newGamePopupGo, "LockedDifficulty");

		// Setup
		ShowOverwritePopup(false);
		ShowNewGamePopup(false);
		ShowButtons(true);
		RefreshGameCenterButtonsVisibility();
        // QuitGame is shown only in the editor or on non-mobile platforms. ShowButtons toggles it
        // only there, so on mobile it stays hidden.
        ShowButton("QuitGame", Utils.IsEditorOrNonMobilePlatform());

		// Runs last because it needs the popup, the toggles and the Infinite and Peaceful buttons
		// found above.
		CheckIfUnlockedVersion();
    }


    private void OnTwitterButton()
    {
        string url = "https://twitter.com/example_studio";
        // On iPhone the app URL scheme is used instead of the web address.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            // Try opening twitter app first
            url = "twitter:///user?screen_name=example_studio";
        }

        Application.OpenURL(url);
    }


    private void OnHeroesButtonClicked()
    {
        ClosePopups();
        ShowButtons(false);
        Context.Me.EventManager.SendEvent(EventId.UIHeroesButtonClicked);
    }


    private void RefreshGameCenterButtonsVisibility()
	{
		ShowButton("Achievements", ShouldShowGameCenterAchievementButton());
		ShowButton("LeaderBoard", ShouldShowGameCenterLeaderboardButton());
	}

	private void OnUnlockFullVersionIAPClicked()
	{
		// The button is disabled and relabelled while a purchase runs. CheckIfUnlockedVersion
		// restores the price label and the enabled state when IAP events arrive.
		if (!DebugEngine.Instance.IsUnlockedVersion())
		{
			DebugEngine.Instance.PurchaseFullVersion();
			SetUnlockFullVersionIAPButtonState("unlocking...", false);
		}
	}

	private void SetUnlockFullVersionIAPButtonState(string text, bool enabled)
	{
		SetButtonText("UnlockFullVersion", text, false);
		GetButtonGO("UnlockFullVersion").GetComponent<Button>().interactable = enabled;
	}

	private void OnSupportButtonClicked()
	{
		ClosePopups();
		ShowButtons(false);
		Context.Me.EventManager.SendEvent(EventId.UISupportButtonClicked);
	}

	public override void Show(bool show)
	{
		base.Show(show);

		if (show)
		{
			// The label is rebuilt each time the screen is shown, so it picks up the current price
			// string.
			bool unlockedVersion = DebugEngine.Instance.IsUnlockedVersion();
			SetUnlockFullVersionIAPButtonState(GetUnlockButtonText(), !unlockedVersion);
		}
	}

	private void OnQuitGameClicked()
	{
		Application.Quit();
	}
	
	private void OnRateGameClicked()
	{
		Engine.Instance.ManageriOS.OpenRatingPage();
	}

	private void OnAchievementsClicked()
	{
		Engine.Instance.ManageriOS.ShowAchievements();
	}

	private void OnLeaderboardClicked()
	{
		Engine.Instance.ManageriOS.ShowLeaderBoard();
	}

	/// <summary>
	/// Maps the toggle that is on to a difficulty by its GameObject name, so renaming a toggle
	/// object changes the result. If no toggle is on, the result is Normal. If several are on, the
	/// last one enumerated wins.
	/// </summary>
	private GameDifficulty GetSelectedDifficulty()
	{
		GameDifficulty result = GameDifficulty.Normal;

		IEnumerable<Toggle> activeToggles = difficultyToggleGroup.ActiveToggles();
		foreach (Toggle toggle in activeToggles)
		{
			if (toggle != null && toggle.isOn)
			{
				string name = toggle.gameObject.name;
				switch (name)
				{
					case "ToggleEasy": result = GameDifficulty.Easy; break;
					case "ToggleHard": result = GameDifficulty.Hard; break;
					default: result = GameDifficulty.Normal; break;
				}
			}
		}

		return result;
	}

	/// <summary>
	/// Difficulty and mode are stored before UIGameModeChosen is sent, so listeners of that event
	/// can read them.
	/// </summary>
	private void SetGameDifficultyAndModeAndSendEvent(GameMode gameMode)
	{
		ClosePopups();
		ShowButtons(false);

		Context.Me.GameplayManager.SetGameDifficulty(GetSelectedDifficulty());
		Context.Me.GameplayManager.SetGameMode(gameMode);
		Context.Me.EventManager.SendEvent(EventId.UIGameModeChosen);
	}

	private void OnPeacefulClicked()
	{
		SetGameDifficultyAndModeAndSendEvent(GameMode.Zen);
	}

	private void OnInfiniteClicked()
	{
		SetGameDifficultyAndModeAndSendEvent(GameMode.Infinite);
	}

	private void OnFixedDaysClicked()
	{
		SetGameDifficultyAndModeAndSendEvent(GameMode.FixedDays);
	}

	/// <summary>
	/// Confirming the overwrite fades out the confirmation and opens the difficulty and mode popup.
	/// </summary>
	private void OnYesNewGameClicked()
	{
		AnimateOverwritePopup(false);
		AnimateNewGamePopup(true);
	}

	private void OnCancelNewGameClicked()
	{
		AnimateOverwritePopup(false);
	}

	public override void RegisterEvents()
	{
		ObserveEvent(EventId.AllManagersInitialized);
		ObserveEvent(EventId.UIMainMenuPopupClosed);
		ObserveEvent(EventId.RemoteSettingsUpdated);

		ObserveEvent(EventId.AppFreeVersionUnlocked);
		ObserveEvent(EventId.IAPTypeUnlocked);
		ObserveEvent(EventId.IAPPurchaseInProgress);
		ObserveEvent(EventId.IAPPurchaseSuccess);

		ObserveEvent(EventId.ShowDebugText);
	}

	private void ShowDebugText(string text)
	{
		// Debug text only appears in the editor, TestFlight builds or debug builds. Elsewhere
		// calls are ignored.
		if (Application.isEditor || Engine.Instance.ManageriOS.IsATestflightBuild() || Debug.isDebugBuild) 
		{
			if (!string.IsNullOrEmpty(text))
			{
				debugTextList.Add(text);
			}

			// Each call adds at most one line and removes at most one, which keeps the list at ten
			// lines. Adding an eleventh line drops the oldest.
			if (debugTextList.Count > 10)
			{
				debugTextList.RemoveAt(0);
			}

			StringBuilder sb = new StringBuilder();
			foreach (string line in debugTextList)
			{
				sb.AppendLine(line);
			}
			SetText("DebugText", sb.ToString());
		}
	}

	public override void OnEvent(EventId eventId, GameEvent args)
	{
		switch (eventId)
		{
            case EventId.AllManagersInitialized:
                // The ContinueGame button waits for this event because its visibility needs
                // SaveGameManager to be ready.
                bool doesSaveFileExist = Context.Me.SaveGameManager.DoesSaveFileExist();
			    ShowButton("ContinueGame", doesSaveFileExist);
                break;
            case EventId.UIMainMenuPopupClosed:
                ShowButtons(true);
                break;
            case EventId.ShowDebugText:
                ShowDebugText(args.StringValue);
                break;
            // Remote settings can change the day count and the flags that show the achievement and
            // leaderboard buttons.
            case EventId.RemoteSettingsUpdated:
                RefreshDaysLeftText();
                RefreshGameCenterButtonsVisibility();
                break;
			case EventId.AppFreeVersionUnlocked:
			case EventId.IAPTypeUnlocked:
				CheckIfUnlockedVersion();
				break;
			case EventId.UIStoreButtonClicked:
				break;
			case EventId.IAPPurchaseInProgress:
				CheckIfUnlockedVersion();
				break;
			case EventId.IAPPurchaseSuccess:
				CheckIfUnlockedVersion();
				break;
		}
	}

	private void CheckIfIAPNonConsumableUnlocked()
	{
	}

	private void CheckIfUnlockedVersion()
	{
		bool unlockedVersion = DebugEngine.Instance.IsUnlockedVersion();
		GameObject infiniteGo = GetButtonGO("Infinite");
		GameObject peacefulGo = GetButtonGO("Peaceful");

		GameObject infiniteBuyFullVersionText = Utils.FindGameObject(infiniteGo, "BuyFullVersionText");
		infiniteBuyFullVersionText.SetActive(!unlockedVersion);

		GameObject peacefulBuyFullVersionText = Utils.FindGameObject(peacefulGo, "BuyFullVersionText");
		peacefulBuyFullVersionText.SetActive(!unlockedVersion);

		difficultyLockedGo.SetActive(!unlockedVersion);
		// While locked, the toggles cannot be changed and Normal is forced on. Once unlocked, Hard
		// is switched on instead.
		toggleNormalGo.GetComponent<Toggle>().interactable = unlockedVersion;
		toggleHardGo.GetComponent<Toggle>().interactable = unlockedVersion;
		toggleNormalGo.GetComponent<Toggle>().isOn = !unlockedVersion;
		toggleHardGo.GetComponent<Toggle>().isOn = unlockedVersion;

		SetUnlockFullVersionIAPButtonState(GetUnlockButtonText(), !unlockedVersion);

		RectTransform rt = newGamePopupGo.GetComponent<RectTransform>();
		// The new game popup is 440 units tall while locked and 380 once unlocked. Only the height
		// changes.
		rt.sizeDelta = new Vector2(rt.sizeDelta.x, unlockedVersion ? 380f : 440f);

		RefreshDaysLeftText();
	}

	private string GetUnlockButtonText()
	{
		return string.Format("unlock {0}", DebugEngine.Instance.GetUnlockIAPPriceString());
	}

	/// <summary>
	/// Rewrites both FixedDays texts only when the stored count is zero or less, or when it differs
	/// from the current value. For example, if -1 is stored and the current value is 30, both texts
	/// get 30. A later call that still returns 30 does nothing.
	/// </summary>
	private void RefreshDaysLeftText()
	{
		if (lastDaysLeftSet <= 0 || lastDaysLeftSet != DebugEngine.Instance.GetDaysLeftToWin())
		{
			lastDaysLeftSet = DebugEngine.Instance.GetDaysLeftToWin();

			SetButtonText("FixedDays", string.Format("{0} 天", lastDaysLeftSet), false);

			GameObject fixedDaysButtonGo = GetButtonGO("FixedDays");
			GameObject fixedDaysDescriptionGo = Utils.FindGameObject(fixedDaysButtonGo, "FixedDaysDescription");

			fixedDaysDescriptionGo.GetComponent<Text>()
				.text = string.Format("在游戏中生存了{0} 天", lastDaysLeftSet);
		}
	}

	private void OnContinueGameClicked()
	{
		Context.Me.EventManager.SendEvent(EventId.UIResumeGameClicked);
	}

	private void OnOptionsClicked()
	{
		ClosePopups();
		ShowButtons(false);
		Context.Me.EventManager.SendEvent(EventId.UIMainMenuOptionsClicked);
	}

	private void ShowButtons(bool show)
	{
		bool doesSaveFileExist = Context.Me.SaveGameManager.DoesSaveFileExist();
		// ContinueGame appears only when buttons are being shown and a save file exists.
		ShowButton("ContinueGame", show ? doesSaveFileExist : false);
		ShowButton("Start", show);
		ShowButton("Options", show);
		ShowButton("RateGame", show);
		ShowButton("SupportButton", show);
		ShowButton("HeroesButton", show);
        ShowButton("TwitterButton", show);

        if (Utils.IsEditorOrNonMobilePlatform())
		{
			ShowButton("QuitGame", show);
		}

		// Leaderboards and achievements
		ShowButton("Achievements", show && ShouldShowGameCenterAchievementButton());
		ShowButton("LeaderBoard", show && ShouldShowGameCenterLeaderboardButton());
	}

	/// <summary>
	/// Always hidden on Android. Elsewhere it needs the remote flag or a TestFlight build, and a
	/// mobile platform.
	/// </summary>
	private bool ShouldShowGameCenterAchievementButton()
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			return false;
		}

        return (DebugEngine.Instance.showAchievementsButton || Engine.Instance.ManageriOS.IsATestflightBuild()) && Utils.IsMobilePlatform();
	}

	private bool ShouldShowGameCenterLeaderboardButton()
	{
        if (Application.platform == RuntimePlatform.Android)
        {
            return false;
        }

        return (DebugEngine.Instance.showLeaderboardButton || Engine.Instance.ManageriOS.IsATestflightBuild()) && Utils.IsMobilePlatform();
	}

	/// <summary>
	/// Checks activeSelf, which the Show*Popup callbacks set, so only a popup that is currently
	/// active gets a hide animation.
	/// </summary>
	private void ClosePopups()
	{
		if (overwritePopupGo.activeSelf)
		{
			AnimateOverwritePopup(false);
		}

		if (newGamePopupGo.activeSelf)
		{
			AnimateNewGamePopup(false);
		}
	}

	/// <summary>
	/// With an existing save the player first confirms overwriting it. Otherwise the new game popup
	/// opens directly.
	/// </summary>
	private void OnStartClicked()
	{
		bool doesSaveFileExist = Context.Me.SaveGameManager.DoesSaveFileExist();
		if (doesSaveFileExist)
		{
			AnimateOverwritePopup(true);
		}
		else
		{
			AnimateNewGamePopup(true);
		}
	}


	/// <summary>
	/// Showing a popup first closes any open popup, so only one is visible at a time.
	/// </summary>
	private void AnimateOverwritePopup(bool show)
	{
		if (show)
		{
			ClosePopups();
		}

		TweenUtils.AnimateFadeInOut(show, ref overwritePopupSequence, overwritePopupGo, ShowOverwritePopup);
	}
	
	/// <summary>
	/// Callback given to the fade helper, toggling the popup's active state that ClosePopups
	/// checks.
	/// </summary>
	private void ShowOverwritePopup(bool show)
	{
		overwritePopupGo.SetActive(show);
	}


	/// <summary>
	/// Mirrors AnimateOverwritePopup for the difficulty and mode popup.
	/// </summary>
	private void AnimateNewGamePopup(bool show)
	{
		if (show)
		{
			ClosePopups();
		}

		TweenUtils.AnimateFadeInOut(show, ref newGamePopupSequence, newGamePopupGo, ShowNewGamePopup);
	}

	private void ShowNewGamePopup(bool show)
	{
		newGamePopupGo.SetActive(show);
	}


}
