/*
 * Turns a pause click into a GamePaused event carrying true and a popup close click into one
 * carrying false, leaving the actual pausing to the listeners of that event.
 */
using UnityEngine;

public class PauseManager : ManagerBase
{
    public PauseManager()
        : base()
    {
    }

    public override void RegisterEvents()
    {
        Context.Me.EventManager.RegisterObserver(EventId.UIPauseClicked, OnEvent);
        Context.Me.EventManager.RegisterObserver(EventId.UIPausePopupCloseClicked, OnEvent);

        ObserveEvent(EventId.UIInfoClicked);
    }

    public override void OnEvent(EventId eventId, GameEvent args)
    {
        switch (eventId)
        {
            case EventId.UIPauseClicked:
                {
                    PauseGame(true);
                    break;
                }
            case EventId.UIPausePopupCloseClicked:
                {
                    PauseGame(false);
                    break;
                }
        }
    }

    void PauseGame(bool pause)
    {
        // The bool argument tells listeners whether to pause or resume.
        Context.Me.EventManager.SendEvent(EventId.GamePaused, pause);
    }
}
