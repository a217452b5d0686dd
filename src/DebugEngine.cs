/*
 * Keeps its one instance in Instance from Awake, so other code reads tuning values from it once
 * the scene is loaded. On Start it subscribes to Unity's remote settings and forces a refresh;
 * when values arrive, three fields are overwritten and RemoteSettingsUpdated goes out on the
 * game's event bus if the context exists. Unlock flags are stored as boolean preferences through
 * ES2 under tags built by Utils.GetPrefTag, and buying or pricing the full game is handed to the
 * PurchaserIAP on the same object.
 */
using UnityEngine;

/// <summary>
/// Tuning of the game, set in the scene. A positive enemy, warrior or villager value overrides the
/// data sheet; 0 means the sheet's value is used. Also holds the licence: this is the free build,
/// and only a bought full game (kept in preferences) unlocks it.
/// </summary>
public class DebugEngine : MonoBehaviour
{
    private const string FULL_VERSION_PREF = "pref_full_version_unlocked";
    private const string IAP_PREF = "pref_iap_";

    public static DebugEngine Instance { get; private set; }

    #region Flags
    public bool spawnEnemies = true;
    public bool incrementEnemyDifficultyInAllModes = false;
    public bool skipStartMenu = false;
    public bool showToggleViewButtonOnNonMobilePlatform = true;
    public bool showAchievementsButton = true;
    public bool showLeaderboardButton = true;
    public bool rateButtonRedirectToAppStorePage = false;
    public bool ShouldPlayAppIntro = true;
    /// <summary>
    /// Readonly with the value true, so IsUnlockedVersion always depends on the stored preference.
    /// </summary>
    public readonly bool IsFreeVersion = true;
    #endregion

    #region Days
    public float dayLength = 40f;
    public float nightLength = 20f;
    public int daysToWin = 10;
    #endregion

    #region Units
    public float enemyHealth = 0;
    public float enemyAttack = 0;
    public float warriorAttack = 0;
    public float warriorHealth = 0;
    public float villagerHealth = 0;
    public float enemyHealthIncreaseInInfiniteMode = 5f;
    public float enemyHealthIncreaseInInfiniteModeHard = 10f;
    public float enemyAttackIncreaseInInfiniteMode = 1f;
    public float enemyAttackIncreaseInInfiniteModeHard = 2f;
    public float enemyMaxAttack = 30f;
    public float enemyMaxAttackHard = 40f;
    public float enemyMaxHealth = 300f;
    public float enemyMaxHealthHard = 400f;
    public float enemyNumIncrementPerDay = 1f;
    public float enemyNumIncrementPerDayHard = 2f;
    public int maxEnemies = 20;
    public int maxEnemiesHard = 30;
    public float capturedHealthStatMultiplier = 1.5f;
    public float capturedAttackStatMultiplier = 1.5f;
    public float capturedVisionRangeMultiplier = 1.2f;
    public float creepRespawnTimeMin = 20f;
    public float creepRespawnTimeMax = 40f;
    #endregion

    public void Awake()
    {
        Instance = this;
    }

    public void Start()
    {
        // Subscribed before the forced refresh so the values it brings are not missed.
        RemoteSettings.Updated += OnRemoteSettingsUpdated;
        RemoteSettings.ForceUpdate();
    }

    /// <summary>
    /// Applies the remote values this engine has fields for.
    /// </summary>
    private void OnRemoteSettingsUpdated()
    {
        // Each remote read falls back to the current field value, so a missing key leaves the
        // scene's setting unchanged.
        daysToWin = RemoteSettings.GetInt("daysToWin", daysToWin);
        showLeaderboardButton = RemoteSettings.GetBool("showLeaderboardButton", showLeaderboardButton);
        showAchievementsButton = RemoteSettings.GetBool("showAchievementsButton", showAchievementsButton);

        // The remote callback can come before Context.Create has built the bus, so the event is
        // sent only once both exist.
        if (Context.Me != null && Context.Me.EventManager != null)
        {
            Context.Me.EventManager.SendEvent(EventId.RemoteSettingsUpdated);
        }
    }

    /// <summary>
    /// The total number of days a fixed-days game must last to be won.
    /// </summary>
    public int GetDaysLeftToWin()
    {
        // It takes no account of the days already played, so callers get the same number for the
        // whole game unless remote settings change it.
        return daysToWin;
    }

    #region Licence
    public bool IsUnlockedVersion()
    {
        return !IsFreeVersion || IsPrefSet(FULL_VERSION_PREF);
    }

    public bool IsIAPNonConsumableUnlocked(string iapType)
    {
        return IsPrefSet(IAP_PREF + iapType);
    }

    private bool IsPrefSet(string key)
    {
        string tag = Utils.GetPrefTag(key);
        // A flag counts only if its key exists and its stored value is true; a missing key reads
        // as locked.
        return ES2.Exists(tag) && ES2.Load<bool>(tag);
    }

    public void UnlockFreeVersion()
    {
        // Saved before the event is sent, so observers that ask IsUnlockedVersion already see the
        // game unlocked.
        ES2.Save(true, Utils.GetPrefTag(FULL_VERSION_PREF));
        Context.Me.EventManager.SendEvent(EventId.AppFreeVersionUnlocked);
    }

    public void UnlockIAPNonConsumable(string iapType)
    {
        // The IAP type string is part of the key, so each type is unlocked on its own.
        ES2.Save(true, Utils.GetPrefTag(IAP_PREF + iapType));
        Context.Me.EventManager.SendEvent(EventId.IAPTypeUnlocked, iapType);
    }

    public void PurchaseFullVersion()
    {
        GetComponent<PurchaserIAP>().BuyFullGame();
    }

    public string GetUnlockIAPPriceString()
    {
        return GetComponent<PurchaserIAP>().GetPriceStringForGameUnlock();
    }
    #endregion
}
