/*
 * Base class for every test here. Its constructor resets the shared static switches, points the
 * save folder at a new temporary directory, captures console output and loads an empty scene, and
 * Dispose restores the console and deletes the folder. The helpers drive the simulation that Host
 * provides: Boot and Play load the Game scene from given saved values, Frames and Until advance
 * it, and Hold, Release and Tap act as the player. Log exposes everything written to the console
 * during the test.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test gets a fresh save folder, the switches back on, and the console captured.
/// </summary>
public abstract class GameTest : IDisposable
{
    readonly StringWriter log = new StringWriter();
    readonly TextWriter console = Console.Out;
    /// <summary>
    /// A Guid in the name gives each test instance a folder of its own.
    /// </summary>
    readonly string folder = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid());

    protected GameTest()
    {
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", folder);
        Cheats.alwaysPerfect = Cheats.godmode = false;
        Audio.enabled = Vibration.enabled = Rennotra.UI.UI.interactive = Var.firstRunInSession = true;
        Var.score = 0;
        // Tweens, the pointer and queued sounds left over from an earlier test are cleared before
        // this one starts.
        LeanTween.cancelAll();
        Host.Pointer(false, Vector2.zero);
        Host.TakeSounds();
        // From this point, everything written to the console goes to Log until Dispose puts the
        // original writer back.
        Console.SetOut(log);
        Host.RegisterScene("Game", GameScene.Build);
        Host.RegisterScene("Empty", () => { });
        Host.LoadScene("Empty");
    }

    public void Dispose()
    {
        Console.SetOut(console);
        if (Directory.Exists(folder)) Directory.Delete(folder, true);
    }

    protected string Log => log.ToString();

    /// <summary>Stores the saved values, then loads the Game scene and runs its first frame.</summary>
    protected static void Boot(params (string key, object value)[] saved)
    {
        foreach (var (key, value) in saved)
        {
            // A bool is stored as 1 or 0, for example ("TutorialCompleted", true) becomes 1. Any
            // value other than a string or bool is cast to int, and that cast throws
            // InvalidCastException for other types.
            if (value is string s) PlayerPrefs.SetString(key, s);
            else PlayerPrefs.SetInt(key, value is bool b ? (b ? 1 : 0) : (int)value);
        }
        PlayerPrefs.Save();
        Host.LoadScene("Game");
        Host.Frame();
    }

    /// <summary>A player past the tutorial, in a run.</summary>
    protected static void Play(params (string key, object value)[] saved)
    {
        // Adds TutorialCompleted to whatever the caller saved, so the run starts past the
        // tutorial.
        Boot(saved.Append(("TutorialCompleted", true)).ToArray());
        Tap("Play");
    }

    protected static void Frames(int count)
    {
        for (int i = 0; i < count; i++) Host.Frame();
    }

    /// <summary>Runs frames until the condition holds, failing after the limit.</summary>
    protected static void Until(Func<bool> condition, int limit = 3000)
    {
        // The condition is checked before each frame, so a condition that already holds runs no
        // frames at all.
        for (int i = 0; !condition(); i++)
        {
            Assert.True(i < limit, "still waiting after " + limit + " frames");
            Host.Frame();
        }
    }

    /// <summary>
    /// Hold(0) presses at the fixed point and leaves the pointer down, so the following Until steps
    /// run while it is held.
    /// </summary>
    protected static void Hold(int frames) { Host.Pointer(true, new Vector2(540, 960)); Frames(frames); }
    protected static void Release(int frames) { Host.Pointer(false, new Vector2(540, 960)); Frames(frames); }
    protected static void Tap(string name) => Assert.True(Host.Tap(name), name);
    protected static string Text(string name) => Host.Find(name).GetComponent<Text>().text;
    protected static bool Open(string screen) => MenuScreen.IsOpen(screen);
    protected static PlayerControl Player => The.playerControl;
    protected static float Speed => Player.GetComponent<Rigidbody>().velocity.magnitude;
    protected static gameState State => The.gameManager.gameState;

    /// <summary>Compares a vector field by field, to two decimals.</summary>
    protected static void Near(Vector3 expected, Vector3 actual)
    {
        // Only the actual value is rounded, so the expected vector must already be written to two
        // decimals, for example 8.66.
        Assert.Equal((expected.x, expected.y, expected.z), ((float)System.Math.Round(actual.x, 2), (float)System.Math.Round(actual.y, 2), (float)System.Math.Round(actual.z, 2)));
    }
}
