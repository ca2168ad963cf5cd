using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine stand-in's scene, time and input are shared, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test plays the scene that example/ builds, with its own PlayerPrefs file, through the
/// start's commands; no script may throw.
/// </summary>
public abstract class GameTest : IDisposable
{
    readonly string prefs = Path.Combine(Path.GetTempPath(), "playerprefs-" + Guid.NewGuid() + ".txt");
    protected Scene scene;

    protected GameTest()
    {
        Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS", prefs);
        scene = Scene.Load();
    }

    public void Dispose()
    {
        File.Delete(prefs);
        Assert.Empty(Host.errors);
    }

    protected string Do(params string[] commands) => string.Join("\n", commands.Select(c => Program.Run(scene, c)));

    protected void Restart() => scene = Scene.Load();

    protected Step Slot(int slot) => scene.Slot(slot);

    /// <summary>Lands on the next step not landed yet, after the first step.</summary>
    protected void LandNext() =>
        Do("land " + scene.Steps().First(s => s.name == "Stair(Clone)" && !s.slinkyLanded).index);

    protected Unlock Tile(string id) => scene.Tiles().First(t => t.unlockID == id);

    protected static void Near(float expected, float actual) => Assert.InRange(actual, expected - 0.001f, expected + 0.001f);

    protected static void Near(Color expected, Color actual)
    {
        Near(expected.r, actual.r);
        Near(expected.g, actual.g);
        Near(expected.b, actual.b);
        Near(expected.a, actual.a);
    }
}
