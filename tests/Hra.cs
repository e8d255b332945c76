using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The example's scene on the engine stand-in, with Main's statics fresh, PlayerPrefs in a file of
/// its own, the log kept and the score requests sent to a score-server stand-in on loopback.
/// </summary>
public abstract class Hra : IDisposable
{
    protected readonly List<string> log = new List<string>();
    protected readonly ScoreServer server = new ScoreServer(0);
    readonly string prefs = Path.GetTempFileName();
    protected GameScene scene;

    /// <summary>Main's statics as the game starts, set again before each test.</summary>
    static readonly Dictionary<FieldInfo, object> zaciatok = typeof(Main)
        .GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
        .ToDictionary(f => f, f => f.GetValue(null) is Array a ? a.Clone() : f.GetValue(null));

    protected Hra()
    {
        foreach (KeyValuePair<FieldInfo, object> pole in zaciatok)
            pole.Key.SetValue(null, pole.Value is Array a ? a.Clone() : pole.Value);
        Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + server.Port);
        PlayerPrefs.file = prefs;
        Debug.logHandler = log.Add;
    }

    /// <summary>Builds the scene and plans the player's commands, "second what [held seconds]".</summary>
    protected void Play(params string[] commands)
    {
        scene ??= new GameScene();
        foreach (string c in commands) scene.Command(c);
    }

    /// <summary>Runs the frames up to the given second of the run.</summary>
    protected void To(double second) => scene.Run((int)Math.Round(second * GameScene.FramesPerSecond));

    protected void Until(Func<bool> done, double lastSecond)
    {
        while (!done() && scene.Frame < lastSecond * GameScene.FramesPerSecond) scene.Run(scene.Frame + 1);
        Assert.True(done(), "not reached by " + lastSecond + " s: " + scene.Status());
    }

    /// <summary>Runs frames until the score request has its answer, which comes on the wall clock (10 s at most).</summary>
    protected void UntilAnswered(Func<bool> done)
    {
        System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
        while (!done() && clock.ElapsedMilliseconds < 10000)
        {
            scene.Run(scene.Frame + 1);
            Thread.Sleep(1);
        }
        Assert.True(done(), "no answer: " + scene.Status());
    }

    protected static GameObject Find(string name) => GameObject.Find(name);

    protected bool Shown(string name) => scene.ui.Single(g => g.name == name).activeInHierarchy;

    protected int Frame(string name) => scene.ui.Single(g => g.name == name).GetComponent<Anim>().cislo;

    protected Vector2 Cell => new Vector2(Mathf.RoundToInt(Main.Train_poloha.x), Mathf.RoundToInt(Main.Train_poloha.y));

    public void Dispose()
    {
        server.Stop();
        File.Delete(prefs);
        Assert.DoesNotContain(log, l => l.StartsWith("Exception"));
    }
}
