// Stand-in for the iOS native plugin (Game Center, iCloud, cloud saves, rating) and PaperPlaneTools.RateBox: sign-in and cloud services, plain.
// Game Center signs in a local player and prints what it is asked to show or report; iCloud never becomes ready.
using System;
using System.Collections.Generic;
using SA.Common.Models;
using SA.Common.Pattern;

namespace SA.Common.Models
{
    public class Error
    {
        public string Message { get; internal set; }
    }

    public class Result
    {
        public Result(bool succeeded, string error = null)
        {
            IsSucceeded = succeeded;
            Error = new Error { Message = error };
        }

        public bool IsSucceeded { get; private set; }
        public Error Error { get; private set; }
    }
}

namespace SA.Common.Pattern
{
    public class Singleton<T> where T : new()
    {
        static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null) instance = new T();
                return instance;
            }
        }
    }
}

namespace PaperPlaneTools
{
    public class RateBox
    {
        public static RateBox Instance { get; } = new RateBox();

        public void Show()
        {
            Console.WriteLine("[ratebox] rate this game?");
        }
    }
}

public static class IOSNativeUtility
{
    public static void RedirectToAppStoreRatingPage()
    {
        Console.WriteLine("[appstore] rating page");
    }
}

public class iCloudData
{
    /// <summary>
    /// Always true in this stub, whatever was requested, whereas the plugin's value reflects
    /// whether iCloud returned data.
    /// </summary>
    public bool IsEmpty { get { return true; } }
    public string key { get; internal set; }
    public float floatValue { get; internal set; }
}

/// <summary>iCloud is not available here: its init never reports success.</summary>
public class iCloudManager : Singleton<iCloudManager>
{
    /// <summary>
    /// Nothing here raises either event, so iCloud init and requested data never arrive, unlike the
    /// plugin, which answers through them.
    /// </summary>
    public static event Action<Result> OnCloudInitAction;
    public static event Action<iCloudData> OnCloudDataReceivedAction;

    public void requestDataForKey(string key)
    {
        Console.WriteLine("[icloud] not ready: " + key);
    }

    public void setFloat(string key, float value)
    {
        Console.WriteLine("[icloud] not ready: " + key);
    }
}

public class GK_SavedGame
{
    public event Action<GK_SaveDataLoaded> ActionDataLoaded;
    public byte[] Data { get; internal set; }
    public string Id { get; internal set; }

    public void LoadData()
    {
        if (ActionDataLoaded != null) ActionDataLoaded(new GK_SaveDataLoaded(this));
    }
}

public class GK_SaveResult : Result
{
    public GK_SaveResult() : base(false, "iCloud not ready") { }
}

public class GK_FetchResult : Result
{
    public GK_FetchResult() : base(false, "iCloud not ready") { }

    public List<GK_SavedGame> SavedGames { get; } = new List<GK_SavedGame>();
}

public class GK_SaveDataLoaded : Result
{
    public GK_SaveDataLoaded(GK_SavedGame save) : base(false, "iCloud not ready")
    {
        SavedGame = save;
    }

    public GK_SavedGame SavedGame { get; private set; }
}

public class ISN_GameSaves : Singleton<ISN_GameSaves>
{
    public static event Action<GK_SaveResult> ActionGameSaved;
    public static event Action<GK_FetchResult> ActionSavesFetched;

    /// <summary>
    /// Every save and fetch here reports failure at once, the fetch with an empty list, instead of
    /// going to iCloud.
    /// </summary>
    public void SaveGame(byte[] data, string name)
    {
        Console.WriteLine("[icloud] not ready: save " + name);
        if (ActionGameSaved != null) ActionGameSaved(new GK_SaveResult());
    }

    public void FetchSavedGames()
    {
        Console.WriteLine("[icloud] not ready: fetch");
        if (ActionSavesFetched != null) ActionSavesFetched(new GK_FetchResult());
    }
}

public enum GK_TimeSpan
{
    ALL_TIME
}

public class GK_Player
{
    public string Id { get; internal set; }
    public string Alias { get; internal set; }
}

public class GK_Score
{
    public long LongScore { get; internal set; }
}

public class GK_Leaderboard
{
    internal GK_Score score;

    public GK_Score GetCurrentPlayerScore(GK_TimeSpan timeSpan)
    {
        return score;
    }
}

/// <summary>Game Center: signs in a local player; keeps the scores reported to it and prints what it shows.</summary>
public static class GameCenterManager
{
    static readonly Dictionary<string, GK_Leaderboard> leaderboards = new Dictionary<string, GK_Leaderboard>();

    public static event Action<Result> OnAuthFinished;

    public static GK_Player Player { get; private set; }

    public static bool IsPlayerAuthenticated { get { return Player != null; } }

    /// <summary>
    /// Signs in at once with a success result, where real Game Center runs its own sign-in, which
    /// can fail.
    /// </summary>
    public static void Init()
    {
        Player = new GK_Player { Id = "local", Alias = Environment.UserName };
        Console.WriteLine("[gamecenter] signed in " + Player.Alias);
        if (OnAuthFinished != null) OnAuthFinished(new Result(true));
    }

    public static GK_Leaderboard GetLeaderboard(string id)
    {
        GK_Leaderboard board;
        if (!leaderboards.TryGetValue(id, out board)) leaderboards[id] = board = new GK_Leaderboard();
        return board;
    }

    public static void ReportScore(long score, string leaderboardId)
    {
        GetLeaderboard(leaderboardId).score = new GK_Score { LongScore = score };
        Console.WriteLine("[gamecenter] report score " + score + " to " + leaderboardId);
    }

    /// <summary>
    /// Only prints here; the plugin opens the Game Center screen.
    /// </summary>
    public static void ShowLeaderboards()
    {
        Console.WriteLine("[gamecenter] leaderboards shown");
    }

    public static void RegisterAchievement(string achievementId)
    {
        Console.WriteLine("[gamecenter] register achievement " + achievementId);
    }

    public static void ShowAchievements()
    {
        Console.WriteLine("[gamecenter] achievements shown");
    }

    public static void SubmitAchievement(float percent, string achievementId, bool notify)
    {
        Console.WriteLine("[gamecenter] achievement " + achievementId + " " + percent + "%");
    }
}
