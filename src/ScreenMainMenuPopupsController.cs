/*
 * Drives the start menu's three popups. Initialize wires the toggles to settings events sent
 * through the event manager, and the buy buttons to the PurchaserIAP on Engine.Instance. It then
 * registers the three popup objects and hides them all. OnEvent fills a popup from the current
 * settings or prices before showing it, and ShowPopup keeps at most one popup active. ShowPopup
 * dereferences all three popup fields, so it needs Initialize to have run first.
 */
using UnityEngine;

/// <summary>
/// The start menu's popups: options (music, sound, tips), support (four tips to buy) and heroes
/// (King and Wizard to buy). Closing one sends UIMainMenuPopupClosed.
/// </summary>
public class ScreenMainMenuPopupsController : ScreenControllerBase
{
    /// <summary>
    /// Each name is used both as a button name and as a non-consumable IAP id, and the loops in
    /// Initialize and OnEvent both depend on that match.
    /// </summary>
    private static readonly string[] HEROES = { "Player_King", "Player_Wizard" };

    private GameObject optionsPopupGo;
    private GameObject supportPopupGo;
    private GameObject heroesPopupGo;

    public override void Initialize()
    {
        AddToggleHandler("Music", () => Send(EventId.ToggleMusicOnOff));
        AddToggleHandler("SFX", () => Send(EventId.ToggleSFXOnOff));
        AddToggleHandler("Tips", () => Send(EventId.ToggleTutorialTipsOnOff));
        AddButtonHandler("OptionsClose", ClosePopups);
        AddButtonHandler("SupportClose", ClosePopups);
        AddButtonHandler("HeroesClose", ClosePopups);
        for (int i = 1; i <= 4; i++)
        {
            // A copy per pass, because a for loop's variable is shared by every lambda: capturing
            // i directly would make all four buttons buy tip 5, the value i has when the loop
            // ends.
            int tip = i;
            AddButtonHandler("Tip" + tip, () => GetPurchaser().BuyConsumable(tip));
        }
        foreach (string hero in HEROES)
        {
            // A per-pass copy for the closure, as with tip above.
            string iapType = hero;
            AddButtonHandler(iapType, () => GetPurchaser().BuyIAPNonConsumable(iapType));
        }

        optionsPopupGo = RegisterGameObject("OptionsPopup");
        supportPopupGo = RegisterGameObject("SupportPopup");
        heroesPopupGo = RegisterGameObject("HeroesPopup");
        // Null equals none of the three popups, so all of them start hidden.
        ShowPopup(null);
    }

    private void Send(EventId eventId)
    {
        Context.Me.EventManager.SendEvent(eventId);
    }

    private PurchaserIAP GetPurchaser()
    {
        // Looked up again on every call rather than kept in a field.
        return Engine.Instance.GetComponent<PurchaserIAP>();
    }

    public override void RegisterEvents()
    {
        ObserveEvent(EventId.UIMainMenuOptionsClicked);
        ObserveEvent(EventId.UISupportButtonClicked);
        ObserveEvent(EventId.UIHeroesButtonClicked);
        ObserveEvent(EventId.IAPTypeUnlocked);
    }

    public override void OnEvent(EventId eventId, GameEvent args)
    {
        switch (eventId)
        {
            case EventId.UIMainMenuOptionsClicked:
                // The toggles are set from the current state on each opening, so they show
                // settings that were changed elsewhere.
                SetToggle("Music", Context.Me.FXManager.IsMusicOn);
                SetToggle("SFX", Context.Me.FXManager.IsSFXOn);
                SetToggle("Tips", Context.Me.TutorialManager.IsTutorialTipsOn);
                ShowPopup(optionsPopupGo);
                break;
            case EventId.UISupportButtonClicked:
                for (int i = 1; i <= 4; i++)
                {
                    // Prices for tips 1 to 4 are read on each opening, so the labels show whatever
                    // the purchaser reports at that moment.
                    SetButtonText("Tip" + i, GetPurchaser().GetIAPConsumablePrice(i), false);
                }
                ShowPopup(supportPopupGo);
                break;
            case EventId.UIHeroesButtonClicked:
            // IAPTypeUnlocked falls through only to refresh the labels; the check below opens the
            // popup on the click alone. For example, after the King is bought, its label turns to
            // the unlocked text and the popup's visibility stays as it was.
            case EventId.IAPTypeUnlocked:
                foreach (string hero in HEROES)
                {
                    // Unlock state comes from DebugEngine.Instance, while prices come from the
                    // purchaser.
                    bool unlocked = DebugEngine.Instance.IsIAPNonConsumableUnlocked(hero);
                    SetButtonText(hero, unlocked ? "已解锁" : GetPurchaser().GetPriceStringForNonConsumable(hero), false);
                }
                if (eventId == EventId.UIHeroesButtonClicked)
                {
                    ShowPopup(heroesPopupGo);
                }
                break;
        }
    }

    private void ShowPopup(GameObject popupGo)
    {
        // Each popup is compared by reference, so any other object, or null, hides all three.
        optionsPopupGo.SetActive(popupGo == optionsPopupGo);
        supportPopupGo.SetActive(popupGo == supportPopupGo);
        heroesPopupGo.SetActive(popupGo == heroesPopupGo);
    }

    private void ClosePopups()
    {
        ShowPopup(null);
        // The popups are hidden before the event is sent, so listeners see the menu with no popup
        // open.
        Send(EventId.UIMainMenuPopupClosed);
    }
}
