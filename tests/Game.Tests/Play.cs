using System;
using System.IO;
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

    public void Dispose()
    {
        Console.SetOut(console);
    }
}
