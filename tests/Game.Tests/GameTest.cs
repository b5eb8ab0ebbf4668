// Test helper: each test gets a fresh engine and its own data folder, and steps frames as the engine would.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
    protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

    // What the game logged during the test, with its type.
    protected readonly List<(LogType Type, string Text)> Logs = new List<(LogType, string)>();

    protected GameTest()
    {
        Debug.Logged += Log;
        Directory.CreateDirectory(DataPath);
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", DataPath);
        Engine.Reset();
        // The engine seeds its random numbers from the clock; a test starts from the same ones each time.
        UnityEngine.Random.InitState(0);
    }

    void Log(LogType type, string text) => Logs.Add((type, text));

    // Nothing logged an error or an exception (the first few are shown if something did).
    protected void AssertNoErrors()
    {
        string[] errors = Logs.Where(l => l.Type == LogType.Error || l.Type == LogType.Exception).Select(l => l.Text).Distinct().ToArray();
        Assert.True(errors.Length == 0, string.Join("\n", errors.Take(6)));
    }

    public void Dispose()
    {
        Engine.Reset();
        Debug.Logged -= Log;
        Directory.Delete(DataPath, true);
    }

    protected static void Frames(int count, float deltaTime = 1f / 60f)
    {
        for (int i = 0; i < count; i++)
            Engine.Step(deltaTime);
    }

    // Steps frames until the condition holds; false if it never does within the frames given.
    protected static bool FramesUntil(Func<bool> condition, int maxFrames = 1200)
    {
        for (int i = 0; i < maxFrames && !condition(); i++)
            Engine.Step(1f / 60f);
        return condition();
    }

    protected static void BootManagers()
    {
        Boot.Start();
        Frames(1);
    }

    // The managers made again, as at the next launch.
    protected static void BootAgain()
    {
        Engine.Reset();
        BootManagers();
    }

    // Steps frames until the condition holds, giving HTTP requests real time to finish.
    protected static bool RealTimeUntil(Func<bool> condition, double seconds = 10)
    {
        System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
        while (!condition() && clock.Elapsed.TotalSeconds < seconds)
        {
            Engine.Step(1f / 60f);
            System.Threading.Thread.Sleep(1);
        }
        return condition();
    }
}
