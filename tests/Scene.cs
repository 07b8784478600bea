/*
 * The constructor points PlayerPrefs at a new temp file and resets the engine and static game
 * state before each test; the helpers wrap Host's loading, frame and script calls and find
 * components by name, and Dispose fails the test on any engine error logged during it.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the game the way the example does, on a PlayerPrefs file of its own that it removes after.
/// </summary>
public abstract class Scene : IDisposable
{
    readonly string prefs = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".prefs");

    protected Scene()
    {
        Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", prefs);
        // These statics outlive a test, and the tests run one at a time.
        EngineHost.Reset();
        DataSave.Player = default;
        ECCameraShake.shakeDuration = 0;
        ECCameraShake.shakeAmount = 0.7f;
    }

    protected static void Load(string scene) => Host.Start(scene);
    protected static void Wait(int frames) => Host.Wait(frames);
    protected static void Play(params string[] script) => Host.Run(script, TextWriter.Null);
    protected static T One<T>(string name = null) where T : Component =>
        EngineHost.Objects.Select(o => o.GetComponent<T>()).First(c => c != null && (name == null || c.gameObject.name == name));
    protected static Daifu Player => GameCenter.instance.Player;

    public void Dispose()
    {
        File.Delete(prefs);
        Assert.Empty(EngineHost.Errors);
    }
}
