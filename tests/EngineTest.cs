using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of every test: the engine and the player's progress are static, so each test starts from an
/// empty scene, a new game and the default game mode, and keeps what Debug printed in Logs.
/// </summary>
public abstract class EngineTest : IDisposable
{
    protected readonly List<string> Logs = new List<string>();

    protected EngineTest()
    {
        Engine.Reset();
        Engine.logHandler = (type, message) => Logs.Add(type + ": " + message);
        PlayerPrefs.path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "farmsim-test-prefs.txt");
        PlayerPrefs.DeleteAll();
        UserPrefs.Load();
        Constants.GameMode = Constants.GAME_MODE.FUN;
        UnityEngine.Random.InitState(7);
    }

    public void Dispose() => Engine.Reset();

    /// <summary>A new object, inactive until the test has set its fields and activates it.</summary>
    protected static GameObject Inactive(string name, GameObject parent = null)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        if (parent != null) go.transform.SetParent(parent.transform, false);
        return go;
    }
}
