using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Launches the program as the host does, on a fresh save folder, and keeps its log.</summary>
public static class Harness
{
    public static readonly string Repo = FindRepo();
    public static string Save;
    public static List<string> Logs = new List<string>();

    static string FindRepo()
    {
        var dir = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(dir, "Game.sln")))
        {
            dir = Path.GetDirectoryName(dir.TrimEnd('/'));
        }
        return dir;
    }

    /// <summary>A new process: statics reset (this class's too); the save folder is new unless keepSave.</summary>
    public static GameObject Launch(string name = "GameStart", bool keepSave = false)
    {
        var save = keepSave ? Save : null;
        Engine.Reset();
        Save = save ?? Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Engine.Setup(Repo, Save);
        Logs.Clear();
        EngineConfig.LogSink = (c, s, t) =>
        {
            lock (Logs)
            {
                Logs.Add(t == LogType.Log ? c : t + ": " + c);
            }
        };
        var go = Engine.Create(name);
        Engine.Wait(1f);
        return go;
    }

    /// <summary>Quit, then start again on the same save.</summary>
    public static void Relaunch()
    {
        Engine.Quit();
        Launch(keepSave: true);
    }

    public static string[] Errors
    {
        get
        {
            lock (Logs)
            {
                return Logs.Where(l => l.StartsWith("Error") || l.StartsWith("Exception")).ToArray();
            }
        }
    }
}
