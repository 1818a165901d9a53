using System;
using System.IO;
using System.Reflection;
using CalsaLio.API;
using ColorSnake;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from an empty scene, its own saves folder and a seeded Random, and leaves none of them behind.
public abstract class EngineTest : IDisposable
{
    /// <summary>
    /// Each test gets a fresh temp folder, so saves written by one test never reach the next.
    /// </summary>
    readonly string saves = Directory.CreateTempSubdirectory("colorsnake-test-").FullName;

    protected EngineTest()
    {
        // This points persistent data at that folder before any game code reads it.
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", saves);
        Clear();
        UnityEngine.Random.InitState(7);
    }

    public virtual void Dispose()
    {
        Clear();
        Directory.Delete(saves, true);
    }

    static void Clear()
    {
        Engine.Reset();
        typeof(GameManager).GetProperty(nameof(GameManager.Instance)).SetValue(null, null);
        InputManager.instance = null;
        // These statics outlive a test, so reset them here.
        typeof(HApi.Gameplay).GetField("gameLost", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        typeof(HApi.Gameplay).GetField("currentScore", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0);
    }
}
