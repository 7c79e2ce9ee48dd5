using System;
using System.IO;
using UnityEngine;

/// <summary>The game started through the host, with a save folder of its own, driven by typed commands.</summary>
public sealed class Session : IDisposable
{
    readonly string folder = Path.Combine(Path.GetTempPath(), "runner-test-" + Guid.NewGuid().ToString("N"));
    readonly StringWriter output = new StringWriter();
    readonly GameHost host;

    public Session()
    {
        host = new GameHost(output);
        host.Start(folder);
    }

    public static GameFunction Player { get { return GameFunction.instance; } }
    public static LevelScript Level { get { return MenuScript.instance.RunObject.GetComponent<LevelScript>(); } }

    /// <summary>A new start of the program on the same save; atStart runs before its first frame.</summary>
    public void Restart(Action atStart = null)
    {
        EngineHost.Quit();
        host.Load(folder);
        if (atStart != null) atStart();
        host.Wait(1f);
    }

    /// <summary>A player who has seen the story, saved by the game, then a new start: the menu is open.</summary>
    public static Session PastTheStory(Action<GameFunction> setup = null, Action atStart = null)
    {
        Session s = new Session();
        StoryScript.instance.storyState = StoryScript.SS.FINISHED;
        if (setup != null) setup(Player);
        s.Restart(atStart);
        return s;
    }

    /// <summary>Exceptions that the test makes the scripts throw on purpose; any other fails it.</summary>
    public int ExpectedExceptions;

    /// <summary>All that the host has printed.</summary>
    public string Output { get { return output.ToString(); } }

    /// <summary>Runs the commands and gives what the host printed for them.</summary>
    public string Do(params string[] commands)
    {
        int from = output.GetStringBuilder().Length;
        foreach (string command in commands) host.Run(command);
        return output.ToString().Substring(from);
    }

    /// <summary>Puts the boy just past RightBound, where the run or the fight takes him to the next lane.</summary>
    public static void PastRightBound()
    {
        Transform boy = PlayerScript.instance.transform;
        boy.position = new Vector3(Level.RightBound + 0.1f, boy.position.y, 0);
    }

    /// <summary>Runs frames until the condition holds, for ten seconds at the most.</summary>
    public void WaitFor(Func<bool> condition)
    {
        for (int i = 0; i < 300 && !condition(); i++) Do("wait 0.0333");
        if (!condition()) throw new Exception("waited ten seconds in vain:\n" + output);
    }

    public void Dispose()
    {
        AssertNoOtherExceptions();
        if (Directory.Exists(folder)) Directory.Delete(folder, true);
    }

    void AssertNoOtherExceptions()
    {
        if (EngineHost.Exceptions != ExpectedExceptions) throw new Exception("the scripts threw " + EngineHost.Exceptions + " exception(s):\n" + output);
    }
}
