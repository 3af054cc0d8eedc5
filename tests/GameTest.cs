using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of the tests: the engine stand-in is one static world, so each test starts from an empty
/// world, empty prefs and a fresh launch, with the example's prefabs and scenes registered.
/// </summary>
public abstract class GameTest
{
    static GameTest()
    {
        Environment.SetEnvironmentVariable("PLAYERPREFS_DIR", Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId));
    }

    protected GameTest()
    {
        Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        World.Register();
        Restart();
        PlayerPrefs.DeleteAll();
        Application.version = "1.0";
        ETCInput.SetAxis("Throttle", 0);
        ETCInput.SetAxis("Brake", 0);
        ETCInput.SetAxis("Steering", 0);
        ETCInput.SetAxis("TouchPad", 0);
        GoogleAnalyticsV4.hits.Clear();
    }

    /// <summary>
    /// A restart of the app: the world emptied, the prefs read again from their file, a new launch.
    /// </summary>
    protected static void Restart()
    {
        EngineLoop.Reset();
        PlayerPrefs.Reload();
        PlayerPrefsObject.Reset();
        typeof(Bootstrapper).GetField("initializedOnce", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
    }

    /// <summary>
    /// Opens a scene as the example's scene command does: scene GameScene FreeMode, Garage Civil, Menu.
    /// </summary>
    protected static void Open(params string[] scene)
    {
        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Init")
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene(World.FirstScene);
            EngineLoop.Frame();
            if (scene[0] == World.FirstScene)
            {
                EngineLoop.Frame();
                return;
            }
        }
        World.OpenScene(scene);
        EngineLoop.Frame();
        EngineLoop.Frame();
    }

    protected static void Wait(float seconds)
    {
        EngineLoop.Run(seconds);
    }

    /// <summary>
    /// Saves a selected car as the garage would.
    /// </summary>
    protected static void SelectCar(string civil, string police)
    {
        PlayerPrefsObject.selectedCar(civil ?? police);
        if (civil != null)
            PlayerPrefsObject.selectedCivilCar(civil);
        if (police != null)
            PlayerPrefsObject.selectedPoliceCar(police);
    }

    protected static T Find<T>(string name) where T : Component
    {
        return GameObject.Find(name).GetComponent<T>();
    }
}
