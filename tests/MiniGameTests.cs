/*
 * Drives the two run minigames through Session commands and checks their scoring, their clean-up
 * and the item reward. Each test builds its run with MiniGame, which forces the minigame that the
 * next lane crossing brings in. The tap-hazard tests tap clones by path until Timer passes 10. The
 * wheel tests pair a ball with the Wheel by contact and read the result from scoreCount and the
 * player's last sound clip. The last test calls the reward directly and clicks through the item
 * screen back into the run.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MiniGameTests
{
    /// <summary>A run of a player past the story, with the chosen minigame brought in at the next lane.</summary>
    static Session MiniGame(int which)
    {
        // Tapping the Window starts a run, and the 3.2 s wait passes before a lane is crossed.
        Session s = Session.PastTheStory();
        s.Do("tap Window", "wait 3.2");
        Session.Level.forceMiniGame = which;
        // With LevelPass at 4 a single crossing brings a minigame in; RunTests shows that at 3 it
        // takes two.
        Session.Level.LevelPass = 4;
        Session.PastRightBound();
        s.Do("wait 0.1");
        Session.Level.forceMiniGame = -2;
        return s;
    }

    /// <summary>
    /// Reads the clip set on the player's AudioSource, so it names the most recently set sound
    /// whether or not it has finished.
    /// </summary>
    static string LastSound { get { return PlayerScript.instance.GetComponent<AudioSource>().clip.name; } }

    static void TapHazards(Session s, int count)
    {
        // Each tap goes to the first object the path finds, and tapping repeats count times.
        for (int i = 0; i < count; i++) s.Do("tap MINIGAME1/Hazard(Clone)");
    }

    [Fact]
    public void TapTheMonsters_EachTappedCounts_AndAllTappedGivesAnItem()
    {
        using (Session s = MiniGame(0))
        {
            TapHazardMiniGame game = GameObject.Find("MINIGAME1").GetComponent<TapHazardMiniGame>();
            // While a minigame runs, the player is frozen and can't jump.
            Assert.True(PlayerScript.instance.FreezeChar && !PlayerScript.instance.Jumpable);
            while (game.Timer < 10)
            {
                s.Do("wait 0.5");
                // Taps childCount minus two times every half second; the countText check below
                // expects this to have reached every hazard.
                TapHazards(s, game.transform.childCount - 2);
            }
            Assert.Equal(game.hazardCount.ToString(), game.countText.text);
            // Once the timer has run out, the time bar has shrunk to under one unit wide.
            Assert.True(game.TimeBar.GetComponent<RectTransform>().sizeDelta.x < 1);
            s.WaitFor(() => GameObject.Find("ItemShow(Clone)") != null);
            Assert.Single(Session.Player.Inventory);
            s.Do("wait 1.5");
            // The minigame object is gone 1.5 s after the item screen appears.
            Assert.Null(GameObject.Find("MINIGAME1"));
        }
    }

    [Fact]
    public void TheItemComesAtHalfTheMonstersTapped_NotBelow()
    {
        using (Session s = MiniGame(0))
        {
            TapHazardMiniGame game = GameObject.Find("MINIGAME1").GetComponent<TapHazardMiniGame>();
            s.WaitFor(() => game.Timer >= 10);
            // One tap short of half rounded up. With hazardCount 7 this is 3 - 1 + 1 = 3 against
            // 4, and with 8 it is 4 - 1 + 0 = 3 against 4.
            TapHazards(s, game.hazardCount / 2 - 1 + game.hazardCount % 2);
            s.Do("wait 2");
            // Falling short still ends the minigame, with no item given and its object removed.
            Assert.False(Session.Level.inMiniGame);
            Assert.Empty(Session.Player.Inventory);
            Assert.Null(GameObject.Find("MINIGAME1"));

            // The same steps as MiniGame, repeated in this session to bring in a second tap-hazard
            // minigame.
            Session.Level.forceMiniGame = 0;
            Session.Level.LevelPass = 4;
            Session.PastRightBound();
            s.Do("wait 0.1");
            game = GameObject.Find("MINIGAME1").GetComponent<TapHazardMiniGame>();
            s.WaitFor(() => game.Timer >= 10);
            // Exactly half rounded up, (7 + 1) / 2 = 4 or (8 + 1) / 2 = 4, is enough for the item.
            TapHazards(s, (game.hazardCount + 1) / 2);
            s.WaitFor(() => GameObject.Find("ItemShow(Clone)") != null);
            Assert.Single(Session.Player.Inventory);
        }
    }

    [Fact]
    public void TheWheel_BallsOnTheirColourCount_ATapSwapsTheColours_AndTheBallsGoWithTheWheel()
    {
        using (Session s = MiniGame(1))
        {
            MiniGame3 game = GameObject.Find("MINIGAME3").GetComponent<MiniGame3>();
            while (game.Timer < 10)
            {
                // Waits until a ball exists or time is up; a null ball then ends the loop.
                s.WaitFor(() => game.Timer >= 10 || game.GetComponentInChildren<BallScript>() != null);
                BallScript ball = game.GetComponentInChildren<BallScript>();
                if (ball == null) break;
                s.Do("wait 0.1");
                // randomColor 0 means a red ball and any other value a brown one. The ball's half
                // takes the top colour above y = 0 and the bottom colour otherwise.
                string colour = ball.randomColor == 0 ? "Red" : "Brown";
                string half = ball.transform.position.y > 0 ? game.cTop : game.cBot;
                if (half != colour)
                {
                    string top = game.cTop;
                    // A tap on the Wheel swaps the two halves, so the old top colour becomes the
                    // bottom one.
                    s.Do("tap Wheel");
                    Assert.Equal(top, game.cBot);
                }
                int score = game.scoreCount;
                // Touching the ball to the Wheel on its own colour adds one to the score and plays
                // the correct sound.
                s.Do("touch MINIGAME3/Ball(Clone) MINIGAME3/Wheel");
                Assert.Equal((score + 1, "correct"), (game.scoreCount, LastSound));
                Assert.Equal(game.scoreCount.ToString(), game.countText.text);
            }
            s.WaitFor(() => GameObject.Find("ItemShow(Clone)") != null);
            s.Do("wait 1.5");
            Assert.Null(GameObject.Find("MINIGAME3"));
            // No ball may outlive the minigame in any root object.
            Assert.DoesNotContain(EngineHost.Roots, go => go.GetComponentInChildren<BallScript>() != null);
        }
    }

    [Fact]
    public void ABallAtTheHalfOfTheOtherColourScoresNothing()
    {
        using (Session s = MiniGame(1))
        {
            MiniGame3 game = GameObject.Find("MINIGAME3").GetComponent<MiniGame3>();
            // A contact in the frame the second ball comes: its Start runs first, as the engine runs it before physics.
            s.WaitFor(() => game.ballCount == 2);
            s.Do("touch MINIGAME3/Ball(Clone)[1] MINIGAME3/Wheel");
            int score = game.scoreCount;
            s.Do("wait 0.1");
            BallScript ball = game.GetComponentInChildren<BallScript>();
            string colour = ball.randomColor == 0 ? "Red" : "Brown";
            // If the ball already sits on its own colour, a tap swaps the halves, so the contact
            // below is always on the other colour.
            if ((ball.transform.position.y > 0 ? game.cTop : game.cBot) == colour) s.Do("tap Wheel");
            s.Do("touch MINIGAME3/Ball(Clone) MINIGAME3/Wheel");
            // A miss keeps the score unchanged and plays the wrong sound.
            Assert.Equal((score, "wrong"), (game.scoreCount, LastSound));
        }
    }

    [Fact]
    public void TheItemScreen_ThreeTapsCrackTheEgg_ThePrizeShows_AndCloseLetsTheRunGoOn()
    {
        using (Session s = MiniGame(0))
        {
            // Calls the reward directly, so no hazards need tapping; the single prize goes into
            // the inventory and is equipped as weapon or body.
            Session.Level.GiveItemFromMiniGame(0.5f);
            WeaponScript prize = Session.Player.Inventory.Single();
            Assert.True(PlayerScript.instance.Weapon == prize || PlayerScript.instance.Body == prize);
            ItemShow show = GameObject.Find("ItemShow(Clone)").GetComponent<ItemShow>();

            // The first click cracks the egg to Egg1, the second shows Egg2 with the prize still
            // hidden, and the third opens it.
            s.Do("click ItemShow(Clone)/Egg");
            Assert.Equal((show.Egg1, "crack"), (show.Egg.GetComponent<Image>().sprite, LastSound));
            s.Do("click ItemShow(Clone)/Egg");
            Assert.Same(show.Egg2, show.Egg.GetComponent<Image>().sprite);
            Assert.False(show.item.activeSelf);
            s.Do("click ItemShow(Clone)/Egg", "wait 1");
            Assert.Contains("ItemNameTxt: " + prize.Name, s.Do("show ItemShow(Clone)"));
            Assert.False(show.Egg.activeSelf);
            Assert.True(show.item.activeSelf && show.CloseBtn.activeSelf);

            // Closing the screen ends the minigame and unfreezes the player.
            s.Do("click ItemShow(Clone)/CloseBtn", "wait 1.5");
            Assert.Null(GameObject.Find("ItemShow(Clone)"));
            Assert.False(Session.Level.inMiniGame || PlayerScript.instance.FreezeChar);
            float x = PlayerScript.instance.transform.position.x;
            // After the tap, the player has moved forward and JumpTimes is still 0.
            s.Do("tap screen", "wait 0.1");
            Assert.True(PlayerScript.instance.transform.position.x > x && PlayerScript.instance.JumpTimes == 0);
        }
    }
}
