// Test helper: starts the game in-process through the player, with a fresh save folder and the server stand-in on a free
// loopback port, as the player would on a new machine.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Miroza.Config;
using Miroza.SaveData;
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
            // Started on first use and shared by every test until UseNewServer.
            if (s_Server == null)
            {
                s_Server = new GameServer.Server(null);
                s_Server.Start(FreeLoopbackUrl());
            }
            return s_Server.Url;
        }
    }

    /// <summary>The next start gets a server stand-in of its own, with no players of earlier tests.</summary>
    public static void UseNewServer()
    {
        if (s_Server != null)
            s_Server.Stop();
        s_Server = null;
    }

    /// <summary>A loopback URL on a port that is free right now.</summary>
    public static string FreeLoopbackUrl()
    {
        // Port 0 lets the OS pick a free port; the listener only reads it and stops.
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return "http://127.0.0.1:" + port + "/";
    }

    public static string NewSaveDir()
    {
        // A GUID per call gives each run a folder of its own.
        string dir = Path.Combine(Path.GetTempPath(), "brivetro-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    // A new start of the game, as a new process would be: its statics fresh (the first visit of the board, the score
    // shown, the save data kept in statics, the configs read from res/Config).
    static void ForgetEarlierRun()
    {
        // Unloads every IConfig type from both assemblies, so configs changed by an earlier test
        // are read again from disk.
        foreach (Type t in typeof(ModuleInfo).Assembly.GetTypes().Concat(typeof(IConfig).Assembly.GetTypes()).Where(type => typeof(IConfig).IsAssignableFrom(type)))
            ConfigUtils.UnloadConfig(t);
        ModuleInfo.isOpenedApplication = false;
        ModuleInfo.OldPlaynovateScore = 0;
        // Private static caches are reached by name; if a field is renamed, GetField returns null
        // and this line throws.
        foreach (string cache in new[] { "_scoreData", "_likeData" })
            typeof(LeaderboardNode).GetField(cache, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        // A static field of a save data type's own type holds its single instance. Nulling it
        // makes the next access read the save again. Init-only fields are left alone.
        foreach (Type t in typeof(ModuleInfo).Assembly.GetTypes())
        {
            if (!typeof(ISaveData).IsAssignableFrom(t))
                continue;
            foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (f.FieldType == t && !f.IsInitOnly)
                    f.SetValue(null, null);
            }
        }
    }

    /// <summary>Starts the game on the given save folder (a new one if none) and returns the player at the Login page.</summary>
    public static Player Start(string saveDir = null)
    {
        ForgetEarlierRun();
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", ServerUrl);
        // Clears logged exceptions so NoExceptions sees only this run's.
        UnityEngine.Debug.output = null;
        UnityEngine.Debug.exceptions.Clear();
        Player player = new Player();
        player.Start(saveDir ?? NewSaveDir());
        return player;
    }

    /// <summary>Runs a command and fails the test when the player refuses it.</summary>
    public static string Do(this Player player, string command)
    {
        string output = player.Execute(command);
        // These prefixes are how the player reports a command it could not carry out.
        Assert.False(output.StartsWith("missing") || output.StartsWith("inactive") || output.StartsWith("ambiguous") || output.StartsWith("not interactable") || output.StartsWith("unknown"), command + " -> " + output);
        return output;
    }

    /// <summary>Fails with the first exception the game logged, as Unity would have printed it.</summary>
    public static void NoExceptions()
    {
        Assert.True(UnityEngine.Debug.exceptions.Count == 0, UnityEngine.Debug.exceptions.Count == 0 ? "" : UnityEngine.Debug.exceptions[0].ToString());
    }
}
