using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts on a fresh engine stand-in with its own persistent data folder.</summary>
public abstract class EngineTest : IDisposable
{
    protected readonly List<string> Logs = new List<string>();
    readonly Action<LogType, string> _writer;

    protected EngineTest()
    {
        Engine.Reset();
        Engine.Speed = 0;
        Engine.FrameTime = 0.02f;
        string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"), "files");
        Engine.SetPersistentDataPath(dir);
        _writer = Debug.Writer;
        Debug.Writer = (type, text) => { lock (Logs) Logs.Add(type == LogType.Log ? text : type + ": " + text); };
    }

    public virtual void Dispose()
    {
        Debug.Writer = _writer;
        Engine.Reset();
    }
}
