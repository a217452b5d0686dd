/*
 * Routes sound and visual-effect events to SFXEngine and the VFX helpers, and keeps music and SFX
 * on/off flags stored with ES2 under keys built by Utils.GetPrefTag. Initialize turns both flags
 * on, then overrides them from any saved prefs. Each toggle flips one flag, applies it and saves
 * both.
 */
using UnityEngine;

public class FXManager : ManagerBase, IPrefsSaveable
{
    public bool IsMusicOn { get; private set; }
    public bool IsSFXOn { get; private set; }

    public FXManager()
        : base()
    {
    }

    public override void Initialize()
    {
        IsMusicOn = true;
        IsSFXOn = true;
        LoadPrefs();
    }

    public override void RegisterEvents()
    {
        ObserveEvent(EventId.AnimationEventSFXReceived);
        ObserveEvent(EventId.AnimationEventVFXReceived);
        ObserveEvent(EventId.PlaySFX);
        ObserveEvent(EventId.ToggleMusicOnOff);
        ObserveEvent(EventId.ToggleSFXOnOff);
        ObserveEvent(EventId.AllManagersInitialized);
    }

    public override void OnEvent(EventId eventid, GameEvent args)
    {
        var entity = args != null ? args.Entity : null;
        switch (eventid)
        {
            case EventId.PlaySFX:
                {
                    // The event's Cookie carries the AudioSource to play through.
                    SFXEngine.Instance.PlaySFX(args.Cookie as AudioSource, args.StringValue);
                    break;
                }
            case EventId.AnimationEventSFXReceived:
                {
                    string sfxId = args.StringValue;
                    PlaySFX(sfxId, entity);
                    break;
                }
            case EventId.AnimationEventVFXReceived:
                {
                    var receivedEvent = args as AnimationVFXReceivedEvent;
                    PlayVFX(receivedEvent.VFXId, receivedEvent.LocatorId, entity);
                    break;
                }
            case EventId.ToggleMusicOnOff:
                {
                    IsMusicOn = !IsMusicOn;
                    // The new music state is applied immediately.
                    SFXEngine.Instance.PlayMusic(IsMusicOn);
                    SavePrefs();
                    break;
                }
            case EventId.ToggleSFXOnOff:
                {
                    IsSFXOn = !IsSFXOn;
                    // The SFX flag sets whether the scene's EverLoopController object is active.
                    ResetEverloopController();
                    SavePrefs();
                    break;
                }
            case EventId.AllManagersInitialized:
                {
                    // Applies the flag loaded in Initialize once all managers are ready.
                    ResetEverloopController();
                    break;
                }
        }
    }

    void ResetEverloopController()
    {
        if (SceneObjectContainer.Instance.EverLoopController != null)
        {
            SceneObjectContainer.Instance.EverLoopController.SetActive(IsSFXOn);
        }
    }

    void PlaySFX(string sfxId, Entity entity)
    {
        SFXEngine.Instance.PlaySFX(entity.AudioSource, sfxId);
    }

    /// <summary>
    /// Plays at the entity's child named by the locator, or at the entity when it has none.
    /// </summary>
    void PlayVFX(string vfxId, string locatorId, Entity entity)
    {
        GameObject locator = Utils.FindGameObject(entity.GO, locatorId);
        Transform at = locator != null ? locator.transform : entity.GO.transform;
        Utils.PlayVFX(vfxId, at.position, at.rotation);
    }

    public void LoadPrefs()
    {
        string key = Utils.GetPrefTag("pref_music_on");
        // A missing key keeps the default of true set in Initialize.
        if (ES2.Exists(key))
        {
            IsMusicOn = ES2.Load<bool>(key);
        }
        key = Utils.GetPrefTag("pref_sfx_on");
        if (ES2.Exists(key))
        {
            IsSFXOn = ES2.Load<bool>(key);
        }
    }

    public void SavePrefs()
    {
        string key = Utils.GetPrefTag("pref_music_on");
        // Both flags are saved together, whichever one changed.
        ES2.Save(IsMusicOn, key);

        key = Utils.GetPrefTag("pref_sfx_on");
        ES2.Save(IsSFXOn, key);
    }
}
