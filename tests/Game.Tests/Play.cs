using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One run of the game through the host, with its own data folder and its printed output.
/// </summary>
public sealed class Play : IDisposable
{
    readonly TextWriter console = Console.Out;
    readonly StringWriter output = new StringWriter();

    public Play(string dataPath = null, RuntimePlatform platform = RuntimePlatform.LinuxPlayer)
    {
        DataPath = dataPath ?? Directory.CreateTempSubdirectory("game-test").FullName;
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", DataPath);
        Console.SetOut(output);
        // A new run of the program: no signed-in player and no store from an earlier run.
        typeof(GameCenterManager).GetProperty("Player").SetValue(null, null);
        foreach (string store in new[] { "m_StoreController", "m_StoreExtensionProvider" })
        {
            typeof(PurchaserIAP).GetField(store, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }
        UnityEngine.Purchasing.UnityPurchasing.ApprovePurchases = false;
        Host = new GameHost(platform);
        Host.Wait(GameHost.FRAME_TIME);
    }

    public GameHost Host { get; private set; }
    public string DataPath { get; private set; }

    /// <summary>What the game printed since the last call.</summary>
    public string Output()
    {
        string text = output.ToString();
        output.GetStringBuilder().Clear();
        return text;
    }

    public void Run(params string[] commands)
    {
        foreach (string command in commands)
        {
            Host.Execute(command);
        }
    }

    /// <summary>A new game in fixed-days mode, from the start menu.</summary>
    public void NewGame()
    {
        Run("click Start");
        if (Player.Find("YesNewGame") != null) Run("click YesNewGame");
        Run("click FixedDays", "wait 0.5");
    }

    /// <summary>The living entities of that uid.</summary>
    public List<Entity> Entities(string uid)
    {
        return Enum.GetValues(typeof(TeamID)).Cast<TeamID>()
            .SelectMany(t => Context.Me.TeamManager.GetTeam(t).EntityList)
            .Where(e => e.TypeId == uid && e.IsValidAndAlive()).ToList();
    }

    public Entity Spawn(string uid, float x, float z, TeamID team)
    {
        return Context.Me.SpawnManager.SpawnCharacter(uid, new Vector3(x, 0, z), team);
    }

    public void Tap(Entity entity)
    {
        Host.Tap(entity.Position.x, entity.Position.z);
    }

    public void Dispose()
    {
        Console.SetOut(console);
    }
}
