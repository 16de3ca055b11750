using System;
using System.IO;
using REPOLib.Modules;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The tests share the stand-ins' static state and Harmony's patches, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GeneratorMod.Tests;

/// <summary>
/// Each test starts from a fresh stand-in game: no live objects (destroying the plug-in unpatches
/// it), no registered upgrade, no config file, one host with nobody present and no level running.
/// </summary>
public abstract class GameTest : IDisposable
{
    const string ConfigPath = "BepInEx/config/GarnoVia.GeneratorMod.cfg";
    readonly TextWriter console = Console.Out;
    protected readonly StringWriter Log = new StringWriter();

    protected GameTest()
    {
        Reset();
        Console.SetOut(Log);
    }

    public void Dispose()
    {
        Reset();
        Console.SetOut(console);
    }

    static void Reset()
    {
        foreach (GameObject gameObject in Engine.live.ToArray()) Object.Destroy(gameObject);
        Upgrades.registered.Clear();
        StatsManager.instance = null;
        SemiFunc.playersPresent.Clear();
        SemiFunc.levelRunning = false;
        SemiFunc.isClient = false;
        if (File.Exists(ConfigPath)) File.Delete(ConfigPath);
    }

    protected static void WriteConfig(string text)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(ConfigPath));
        File.WriteAllText(ConfigPath, text);
    }

    /// <summary>Loads the plug-in, starts the game and waits for the Generator's box.</summary>
    protected static Item LoadAndRegister()
    {
        Host.LoadPlugin();
        Host.StartGame();
        return Host.RunUntilRegistered();
    }

    protected static PlayerAvatar AddPlayer(string steamId)
    {
        var player = new PlayerAvatar { steamID = steamId };
        SemiFunc.playersPresent.Add(player);
        return player;
    }

    protected static int LevelOf(PlayerAvatar player) => Plugin.GeneratorUpgrade.GetLevel(player.steamID);
}
