// Test support: each test starts from a fresh world (no objects, time 0, an empty data folder,
// cleared singletons and host calls) with every web request sent to the server stand-in.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Framework;
using StandIn.Server;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class EngineTest : IDisposable
{
    static GameServer s_Server;

    /// <summary>The server stand-in, started once and shared by the tests.</summary>
    protected static GameServer Server
    {
        get
        {
            if (s_Server == null)
            {
                s_Server = new GameServer();
                Environment.SetEnvironmentVariable("UNITY_WEB_BASE", s_Server.Start());
            }
            return s_Server;
        }
    }

    protected EngineTest()
    {
        Environment.SetEnvironmentVariable("UNITY_WEB_BASE", Server.BaseUrl);
        string dir = Path.Combine(Path.GetTempPath(), "musicbox-tests", Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(dir, "persistent"));
        Environment.SetEnvironmentVariable("UNITY_DATA_PATH", Path.Combine(dir, "data"));
        EngineLoop.Reset();
        ClearSingletons();
        AndroidHost.Calls.Clear();
    }

    public virtual void Dispose() { EngineLoop.Reset(); }

    /// <summary>Runs frames until the thing is there (frames of no time keep a turning base still).</summary>
    protected static T Wait<T>(Func<T> get, float dt = 1f / 30f) where T : class
    {
        T found = null;
        Assert.True(EngineLoop.RunUntil(() => (found = get()) != null, 10f, dt), "timed out");
        return found;
    }

    /// <summary>A pop-up under the shared pop-up canvas.</summary>
    protected static Transform Pop(string name) { return GameObject.Find("PopCanvas")?.transform.Find(name); }

    /// <summary>Forgets every Framework single instance, as a fresh app start has none.</summary>
    static void ClearSingletons()
    {
        Type single = typeof(Single<,>);
        foreach (Type t in typeof(MG).Assembly.GetTypes().Where(t => !t.IsAbstract && !t.IsGenericTypeDefinition))
        {
            for (Type b = t.BaseType; b != null; b = b.BaseType)
                if (b.IsGenericType && b.GetGenericTypeDefinition() == single) Dispose(b);
            if (typeof(MonoBehaviour).IsAssignableFrom(t))
                foreach (Type creator in new[] { typeof(ScriptMGCreator<>), typeof(ScriptCreator<>), typeof(ScriptSubMGCreator<>) })
                    Dispose(single.MakeGenericType(t, creator.MakeGenericType(t)));
        }
    }

    static void Dispose(Type closedSingle)
    {
        closedSingle.GetMethod("Dispose", BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly).Invoke(null, null);
    }
}
