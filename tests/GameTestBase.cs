using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

// The engine's state and SlimeTools' services are process-wide, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from an empty engine, fresh SlimeTools services and its own save folder.
/// </summary>
public abstract class GameTestBase : IDisposable
{
    protected readonly string SaveFolder = Directory.CreateTempSubdirectory("game-test").FullName;
    private readonly Host _host = new Host();

    protected GameTestBase()
    {
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", SaveFolder);
        // No test reaches the address the code names: a closed local port unless a test starts the server stand-in.
        Environment.SetEnvironmentVariable("DATATRANSFER_SERVER", "127.0.0.1:9");
        Engine.Reset();
        ResetServices();
        // A test that sets the next ad's result and shows no ad leaves it set; each test starts with the ads skipped.
        Advertisement.NextResult = ShowResult.Skipped;
        Host.RegisterScenes();
    }

    /// <summary>Runs one of the start's commands, as a player types it.</summary>
    protected string Do(string command)
    {
        return _host.Execute(command);
    }

    /// <summary>The save file the game writes.</summary>
    protected string SaveFile { get { return Path.Combine(SaveFolder, "PlayerData.txt"); } }

    protected static T Named<T>(string name) where T : Component
    {
        return UnityEngine.Object.FindObjectsOfType<T>().Single(c => c.name == name);
    }

    /// <summary>Drops SlimeTools' services, so the next use loads them again from the save folder.</summary>
    protected static void ResetServices()
    {
        foreach (FieldInfo f in typeof(SlimeTools).GetFields(BindingFlags.Static | BindingFlags.NonPublic))
            f.SetValue(null, null);
        // An earlier test's quit leaves SoundManager's static quitting flag set; each test is a fresh run.
        typeof(SoundManager).GetField("_ApplicationQuitting", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
    }

    public virtual void Dispose()
    {
        Engine.Reset();
        Directory.Delete(SaveFolder, true);
    }
}
