using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test boots the host's scenes from a fresh engine state and plays them through the host's commands.
public abstract class GameTest
{
    protected static void Boot(string scene = null) => Game.Boot(scene);
    protected static void Do(params string[] commands) { foreach (var c in commands) Game.Run(c); }
    protected static GameObject Obj(string name) => EngineHost.Find(name);
    protected static T Get<T>(string name) => EngineHost.Find(name).GetComponent<T>();

    protected static string Output(params string[] commands)
    {
        var old = Console.Out;
        var writer = new StringWriter();
        Console.SetOut(writer);
        try { Do(commands); }
        finally { Console.SetOut(old); }
        return writer.ToString();
    }
}
