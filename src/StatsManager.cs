/*
 * Counts games started and ended in two stores. Each count is added to an all-time total saved
 * with ES2 under the stat id plus ".pref", and to a per-run dictionary held in memory. Save and
 * Load write and then read the two per-run counts in a fixed order, started then ended.
 */
using System.Collections.Generic;

/// <summary>
/// Counts games started and ended: all time (kept in preferences) and in this run of the game.
/// </summary>
public class StatsManager : ManagerBase, ISaveable
{
    private const string GAMES_STARTED = "stat_gamesStarted";
    private const string GAMES_ENDED = "stat_gamesEnded";

    private Dictionary<string, int> currentStats = new Dictionary<string, int>();

    public StatsManager() { }

    public override void RegisterEvents()
    {
        ObserveEvent(EventId.GameStarted);
        ObserveEvent(EventId.GameOver);
    }

    public override void OnEvent(EventId eventId, GameEvent args)
    {
        switch (eventId)
        {
            case EventId.GameStarted:
                // A continued game is not a new one.
                if (!args.BoolValue)
                {
                    IncrementStat(GAMES_STARTED);
                }
                break;
            case EventId.GameOver:
                IncrementStat(GAMES_ENDED);
                break;
        }
    }

    public int GetAllTimeStat(string statId)
    {
        string tag = Utils.GetPrefTag(statId);
        // A tag that was never saved reads as 0, so the first increment saves 1.
        return ES2.Exists(tag) ? ES2.Load<int>(tag) : 0;
    }

    public int GetCurrentStat(string statId)
    {
        int value;
        return currentStats.TryGetValue(statId, out value) ? value : 0;
    }

    private void IncrementStat(string statId)
    {
        // Read, add and save: a stored 4 becomes 5.
        ES2.Save(GetAllTimeStat(statId) + 1, Utils.GetPrefTag(statId));
        // A stat that is not yet in the dictionary reads 0, so its first increment stores 1.
        currentStats[statId] = GetCurrentStat(statId) + 1;
    }

    #region Save/Load
    public void Load(ES2Reader reader)
    {
        // The read order must match the write order in Save.
        currentStats[GAMES_STARTED] = reader.Read<int>();
        currentStats[GAMES_ENDED] = reader.Read<int>();
    }

    public void Save(ES2Writer writer)
    {
        writer.Write<int>(GetCurrentStat(GAMES_STARTED));
        writer.Write<int>(GetCurrentStat(GAMES_ENDED));
    }
    #endregion
}
