/*
 * Plays runs through Session commands and reads the results from the state, show and output text.
 * A run starts from the menu Window, and Cross moves the boy past RightBound to finish a lane.
 * LaneQueue sets which level comes next, so lane names can be predicted. Tests set LevelPass,
 * StuckTime or saved fields directly to reach a minigame, a fall or a practice level without
 * playing for them.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class RunTests
{
    /// <summary>Puts the boy past RightBound and runs a second of frames.</summary>
    static string Cross(Session s)
    {
        Session.PastRightBound();
        return s.Do("wait 1");
    }

    [Fact]
    public void ARunFromTheWindowToTheDeadScreenAndBack()
    {
        using (Session s = Session.PastTheStory())
        {
            string start = s.Do("tap Window", "state");
            // With this queue, Level1 is built after the first lane, as the checks below expect.
            Session.Level.LaneQueue.AddRange(new[] { 1, 0 });
            Assert.Contains("[story] COUNTDOWN 1/1", start);
            Assert.Contains("GameMode: Run", start);
            Assert.Contains("Pill: 4", start);
            Assert.Contains("Music: run", start);
            // A run begins with lanes 0 and 1 of Level0 already built.
            Assert.NotNull(GameHost.Find("RunObject/Level0(Clone) Lane:0"));
            Assert.NotNull(GameHost.Find("RunObject/Level0(Clone) Lane:1"));
            float x = PlayerScript.instance.transform.position.x;

            // Touching the coin adds one to the player's total and one to the run's coin text.
            s.Do("wait 3.5", "touch Boy \"RunObject/Level0(Clone) Lane:0/Coin\"");
            Assert.True(PlayerScript.instance.transform.position.x > x);
            Assert.Equal(201, Session.Player.Coin);
            Assert.Contains("RunObject/RunCanvas/cointxt: 1", s.Do("show RunObject/RunCanvas"));

            // Escape pauses by setting the time scale to 0, and a second Escape restores 1.
            Assert.Contains("TimeScale: 0", s.Do("key Escape", "state"));
            Assert.Contains("TimeScale: 1", s.Do("key Escape", "state"));

            // After 5 s the first lane is passed: its objects are removed, the next level is
            // built, and two level lanes remain.
            s.Do("wait 5");
            Assert.Equal((1, 1), (Session.Level.Score, Session.Level.CurrentLane));
            Assert.Contains("RunObject/RunCanvas/scoretxt: 1", s.Do("show RunObject/RunCanvas"));
            Assert.Null(GameHost.Find("RunObject/Level0(Clone) Lane:0"));
            Assert.NotNull(GameHost.Find("RunObject/Level1(Clone) Lane:0"));
            Assert.Equal(2, MenuScript.instance.RunObject.transform.Cast<Transform>().Count(t => t.name.StartsWith("Level")));

            // Touching the obstacle trigger holds the boy; after 2 s StuckTime is near 2 and
            // animator layer 1 is weighted in.
            s.Do("wait 5", "touch Boy \"RunObject/Level1(Clone) Lane:0/Obstacle/ObstacleTrigger\"", "wait 2");
            Assert.InRange(PlayerScript.instance.StuckTime, 1.9f, 2.1f);
            Assert.True(PlayerScript.instance.anim.GetLayerWeight(1) > 0.3f);
            // Three more seconds reach the dead screen, which shows 2 levels run and 1 coin.
            string dead = s.Do("wait 3", "show RunObject/DeadScreen");
            Assert.Contains("[notification] Error: Can't Post..", dead);
            Assert.Contains("RunObject/DeadScreen/scoretxt: 2", dead);
            Assert.Contains("RunObject/DeadScreen/cointxt: 1", dead);

            // The share text appears on an early click, a later click finds the button inactive,
            // and the gem total is read after all four.
            string share = s.Do("click RunObject/DeadScreen/ShareBtn", "click RunObject/DeadScreen/ShareBtn", "click RunObject/DeadScreen/ShareBtn", "click RunObject/DeadScreen/ShareBtn");
            Assert.Contains("[Share] I've run 2 levels", share);
            Assert.Contains("not clicked: RunObject/DeadScreen/ShareBtn is inactive", share);
            Assert.Equal(23, Session.Player.Gem);

            string menu = s.Do("click RunObject/DeadScreen/BackBtn", "show MenuObject");
            Assert.Equal("Menu", Session.Player.GameMode);
            Assert.Contains("MenuObject/CoinText: 201", menu);
            Assert.Contains("MenuObject/GemText: 23", menu);
            // The menu keeps the run's coin and gem totals, and experience, best score and levels
            // passed all become 2.
            Assert.Contains("MenuObject/NextText: 18", menu);
            Assert.Equal((2, 2, 2), (Session.Player.ExpNow, Session.Player.a_maxRunScore, Session.Player.a_levelPass));
        }
    }

    [Fact]
    public void WithNoPillLeft_NoRunStarts()
    {
        // With no pill left, the Window tap only gives a talk line and the run object stays
        // hidden.
        using (Session s = Session.PastTheStory(p => p.Pill = 0))
        {
            Assert.Contains("[talk] You run out of pill... Let's rest...", s.Do("tap Window"));
            Assert.Equal("Menu", Session.Player.GameMode);
            Assert.False(MenuScript.instance.RunObject.activeSelf);
        }
    }

    [Fact]
    public void HeFallsOnceStuckPastDefenceLessHitsTaken()
    {
        using (Session s = Session.PastTheStory())
        {
            s.Do("tap Window", "wait 3.2");
            // With one hit taken, StuckTime 1.9 is not yet a fall but 2.1 is.
            PlayerScript.instance.Damaged = 1;
            PlayerScript.instance.StuckTime = 1.9f;
            s.Do("wait 0.1");
            Assert.False(Session.Level.inDeadScreen);
            PlayerScript.instance.StuckTime = 2.1f;
            s.Do("wait 0.1");
            Assert.True(Session.Level.inDeadScreen);
            Assert.True(PlayerScript.instance.anim.GetBool("Dead"));
        }
    }

    [Fact]
    public void AnUnlockedRunLevelIsQueuedForPractice_FirstWithATalkBoxThenWithANotification()
    {
        // unlockedLevel 3 leaves levels 2 and 3 to practise, one per crossing.
        using (Session s = Session.PastTheStory(p => p.unlockedLevel = 3))
        {
            s.Do("tap Window", "wait 3.2");
            Assert.Contains("[talk] You have unlocked an another run level!, Let's practice first.", Cross(s));
            Assert.Equal((2, 2), (Session.Player.lastPracticeLevel, Session.Level.CurrentLevel));
            // The tap closes the talk box; the second practice level then comes with a
            // notification instead.
            s.Do("tap screen");
            Assert.Contains("[notification] Another Level, Let's Practice!!", Cross(s));
            Assert.Equal((3, 3), (Session.Player.lastPracticeLevel, Session.Level.CurrentLevel));
        }
    }

    [Fact]
    public void AMinigameComesEveryLevelLapLanes_UnlessOneIsRunning()
    {
        using (Session s = Session.PastTheStory())
        {
            s.Do("tap Window", "wait 3.2");
            // With LevelPass 3 the first crossing brings no minigame and the second does.
            Session.Level.LevelPass = 3;
            Cross(s);
            Assert.False(Session.Level.inMiniGame);
            Cross(s);
            Assert.True(Session.Level.inMiniGame);
            // Either minigame may come, so both names are tried.
            GameObject first = GameObject.Find("MINIGAME1") ?? GameObject.Find("MINIGAME3");
            Assert.NotNull(first);
            Session.Level.LevelPass = 4;
            Cross(s);
            // A crossing that is due a minigame while one is running adds no second one.
            Assert.Single(EngineHost.Roots, go => go.name.StartsWith("MINIGAME"));
        }
    }
}
