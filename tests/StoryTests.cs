/*
 * Plays the whole story through taps and checks its blocks, talk boxes and their order. Step taps
 * and waits a second, then clicks through an item-lost or dead screen, so a loop of Steps can move
 * through the story without knowing which screen comes next. Active reads a path by
 * activeInHierarchy. Other tests open blocks or talk boxes directly to check how taps close them.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StoryTests
{
    /// <summary>
    /// With activeInHierarchy, an object under a hidden parent counts as hidden.
    /// </summary>
    static bool Active(string path) { GameObject go = GameHost.Find(path); return go != null && go.activeInHierarchy; }

    /// <summary>A tap and a second of frames; a screen waiting for a click gets it.</summary>
    static void Step(Session s)
    {
        s.Do("tap screen", "wait 1");
        // The item-lost screen is shown before its close button is clicked.
        if (Active("ItemLose(Clone)/CloseBtn")) s.Do("show ItemLose(Clone)", "click ItemLose(Clone)/CloseBtn");
        if (Active("RunObject/DeadScreen/BackBtn")) s.Do("click RunObject/DeadScreen/BackBtn");
    }

    [Fact]
    public void TheWholeStory_FromANewPlayerToFinishedAndSaved()
    {
        using (Session s = new Session())
        {
            // The loops are capped, so a stuck story fails the assertions instead of running
            // forever.
            for (int i = 0; i < 300 && StoryScript.instance.storyState == StoryScript.SS.STORY_START; i++) Step(s);
            Assert.Equal(500 - 40, Session.Level.Bosses[0].HPLeft);
            // The Teddy shown in the story is not kept in the inventory.
            Assert.DoesNotContain(Session.Player.Inventory, piece => piece.Code == "teddy");

            for (int i = 0; i < 400 && StoryScript.instance.storyState == StoryScript.SS.WAKE; i++)
            {
                Step(s);
                // Output keeps all the text so far, so once the run's line has appeared, every
                // later Step also pushes the boy into an obstacle in the current lane.
                if (!s.Output.Contains("I wonder how far I can run...")) continue;
                int lane = Session.Level.CurrentLane;
                Transform obstacle = MenuScript.instance.RunObject.transform.Cast<Transform>()
                    .Where(t => t.name.EndsWith("Lane:" + lane)).Select(t => t.Find("Obstacle")).FirstOrDefault(t => t != null);
                if (obstacle != null) EngineHost.Contact(PlayerScript.instance.gameObject, obstacle.Find("ObstacleTrigger").gameObject, true);
            }
            // Up to five more Steps close whatever is still open.
            for (int i = 0; i < 5 && MenuScript.isWindowOpen; i++) Step(s);
            Assert.Equal((StoryScript.SS.FINISHED, "Menu"), (StoryScript.instance.storyState, Session.Player.GameMode));

            string[] order =
            {
                "[story] STORY1 1/3", "[story] STORY1 3/3", "[talk] Tim: Where is this place", "[story] BOSSRUN 1/2", "[talk] ???: Hey, can you hear me ?",
                "[talk] Teddy: Hold me.", "[story] BOSSFIGHT 1/2", "[talk] Cruel Homework: Hey! It's too much!", "[talk] Teddy: <b>STOP !!!</b>",
                "[story] STORY2 3/3", "ItemNameTxt: Teddy", "[talk] Tim: Where is my <b>Teddy</b>", "[talk] Tim: I have to go outside.", "[story] COUNTDOWN",
                "[story] RUN 1/1", "[story] BLOCK_JUMP", "[story] BLOCK_LAVA", "[story] BLOCK_SPEED", "[story] BLOCK_BACK", "[story] BLOCK_STOP",
                "[story] BLOCK_GRAVITY", "[story] MINIGAME 1/1", "Minigame", "[talk] Tim: I wonder how far I can run...", "DEAD", "[story] LOSE+MENU 1/2"
            };
            string output = s.Output;
            int at = 0;
            foreach (string line in order)
            {
                // Each line is searched from the start of the previous match, so the lines must
                // appear in this order.
                int next = output.IndexOf(line, at);
                Assert.True(next >= 0, "not after the earlier lines: " + line);
                at = next;
            }

            // After a restart, the finished story and menu mode come back from the save.
            s.Restart();
            Assert.Equal((StoryScript.SS.FINISHED, "Menu"), (StoryScript.instance.storyState, Session.Player.GameMode));
            Assert.False(MenuScript.isWindowOpen);
        }
    }

    [Fact]
    public void OneTapClosesTheShowingBlocksUpToTheFirstAloneOne()
    {
        using (Session s = Session.PastTheStory())
        {
            StoryScript.instance.showStoryBlock("LOSE+MENU");
            StoryScript.instance.showStoryBlock("CREDIT");
            // The first tap closes none of the three blocks.
            s.Do("tap screen");
            Assert.True(Active("StoryCanvas/LOSE+MENU_1") && Active("StoryCanvas/LOSE+MENU_2") && Active("StoryCanvas/CREDIT_1"));
            // The second tap closes both LOSE+MENU blocks but leaves CREDIT and the window open;
            // the third tap closes those.
            s.Do("tap screen");
            Assert.False(Active("StoryCanvas/LOSE+MENU_1") || Active("StoryCanvas/LOSE+MENU_2"));
            Assert.True(Active("StoryCanvas/CREDIT_1") && MenuScript.isWindowOpen);
            s.Do("tap screen");
            Assert.False(Active("StoryCanvas/CREDIT_1") || MenuScript.isWindowOpen);

            // A block that closes on its tap shows the next queued one, which takes one tap at a time.
            StoryScript.instance.StoryList.First(set => set.Name == "STORY1").blocks[0].Close = true;
            StoryScript.instance.showStoryBlock("STORY1");
            // Two taps after STORY1 leave its pages 2 and 3 both showing.
            s.Do("tap screen", "tap screen");
            Assert.True(Active("StoryCanvas/STORY1_2") && Active("StoryCanvas/STORY1_3"));
        }
    }

    [Fact]
    public void ATimedTalkBoxTakesNoTapBeforeItsTime_AndPlaysTheNotificationSound()
    {
        using (Session s = Session.PastTheStory())
        {
            // Showing the talk box plays the notification sound at once.
            StoryScript.instance.ShowTalkBox("Tim", "Hello", Color.green, 1, 2);
            Assert.Equal("notification", PlayerScript.instance.GetComponent<AudioSource>().clip.name);
            // With these arguments a tap at 1.5 s leaves the box open, a tap at 2.1 s closes it,
            // and 1.5 s later the box is destroyed.
            s.Do("wait 1.5", "tap screen");
            Assert.True(MenuScript.isWindowOpen);
            s.Do("wait 0.6", "tap screen", "wait 1.5");
            Assert.False(MenuScript.isWindowOpen);
            Assert.DoesNotContain(GameHost.Find("StoryCanvas").transform.Cast<Transform>(), t => t.name == "TalkBox(Clone)");
        }
    }
}
