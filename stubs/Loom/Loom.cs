// Stand-in for the Loom main-thread dispatcher script: actions queued from any thread run on the
// main thread in the next frame.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Loom
{
    static List<Action> queue = new List<Action>();
    static bool hooked;

    public static void Initialize()
    {
        if (!hooked)
        {
            hooked = true;
            Engine.Ticked += Run;
        }
    }

    public static void QueueOnMainThread(Action action)
    {
        lock (queue)
        {
            queue.Add(action);
        }
    }

    static void Run(float dt, float unscaledDt)
    {
        Action[] now;
        lock (queue)
        {
            now = queue.ToArray();
            queue.Clear();
        }
        foreach (var a in now)
        {
            try
            {
                a();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}
