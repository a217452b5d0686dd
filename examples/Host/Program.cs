using System;
using UnityEngine;

/// <summary>
/// Starts the game and feeds it the commands read from standard input, one a line.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        var platform = RuntimePlatform.LinuxPlayer;
        int i = Array.IndexOf(args, "--platform");
        if (i >= 0 && i + 1 < args.Length)
        {
            platform = (RuntimePlatform)Enum.Parse(typeof(RuntimePlatform), args[i + 1]);
        }

        var host = new GameHost(platform);
        host.Wait(GameHost.FRAME_TIME);
        string line;
        while ((line = Console.ReadLine()) != null && host.Execute(line))
        {
        }
    }
}
