// Test helper: starts the game in-process through the player, with a fresh save folder and the server stand-in on a free
// loopback port, as the player would on a new machine.
using System;
using System.IO;
using Miroza.Config;
using UnityEngine;
using UnityPlayer;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class GameRun
{
    static GameServer.Server s_Server;

    public static string ServerUrl
    {
        get
        {
            if (s_Server == null)
            {
                s_Server = new GameServer.Server(null);
                s_Server.Start(GameServer.Server.FreeLoopbackUrl());
            }
            return s_Server.Url;
        }
    }

    public static string NewSaveDir()
    {
        string dir = Path.Combine(Path.GetTempPath(), "brivetro-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    /// <summary>Starts the game on the given save folder (a new one if none) and returns the player at the Login page.</summary>
    public static Player Start(string saveDir = null)
    {
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", ServerUrl);
        UnityEngine.Debug.output = null;
        UnityEngine.Debug.exceptions.Clear();
        ConfigUtils.UnloadAll();
        Player player = new Player();
        player.Start(saveDir ?? NewSaveDir());
        return player;
    }

    /// <summary>Runs a command and fails the test when the player refuses it.</summary>
    public static string Do(this Player player, string command)
    {
        string output = player.Execute(command);
        Assert.False(output.StartsWith("missing") || output.StartsWith("inactive") || output.StartsWith("ambiguous") || output.StartsWith("not interactable") || output.StartsWith("unknown"), command + " -> " + output);
        return output;
    }

    /// <summary>Fails with the first exception the game logged, as Unity would have printed it.</summary>
    public static void NoExceptions()
    {
        Assert.True(UnityEngine.Debug.exceptions.Count == 0, UnityEngine.Debug.exceptions.Count == 0 ? "" : UnityEngine.Debug.exceptions[0].ToString());
    }
}
