/*
 * Checks how a session starts. A new player lands in the prologue with time stopped, and a player
 * past the story lands in the menu with the saved figures. A save written by SaveGame comes back
 * whole after Restart.
 */
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void ANewPlayerStartsOnThePrologue_WithTimePaused_AndTapsGoThroughIt()
    {
        using (Session s = new Session())
        {
            // The output of both commands is read as one text.
            string state = s.Do("state", "show StoryCanvas");
            Assert.Contains("GameMode: Load", state);
            Assert.Contains("Story: STORY_START  TimeScale: 0", state);
            Assert.Contains("StoryCanvas/STORY1_1/Text: STORY1 1/3", state);
            // A tap moves the prologue on from page 1 to page 2 of 3.
            Assert.Contains("[story] STORY1 2/3", s.Do("tap screen"));
        }
    }

    [Fact]
    public void APlayerPastTheStoryStartsInTheMenu_WithTheSavedFigures()
    {
        // The lambda sets the saved figures before the session starts.
        using (Session s = Session.PastTheStory(p => { p.Name = "Ann"; p.Coin = 321; p.Gem = 7; p.Pill = 2; p.Level = 3; }))
        {
            string menu = s.Do("show MenuObject");
            Assert.Equal("Menu", Session.Player.GameMode);
            foreach (string line in new[] { "NameText: Ann", "CoinText: 321", "GemText: 7", "PillText: 2", "LevelText: 3" })
                Assert.Contains("MenuObject/" + line, menu);
        }
    }

    [Fact]
    public void ASaveLoadedBackGivesTheSamePlayer()
    {
        using (Session s = new Session())
        {
            GameFunction p = Session.Player;
            // Takes a rarity 6 weapon and edits its Atk and UseTime, so the save must keep the
            // edited copy rather than the list's entry.
            WeaponScript wand = p.Weaponlist.getWeapon(6, "weapon");
            wand.Atk = 199;
            wand.UseTime = 2;
            wand.AddInventory();
            wand.Equip();
            p.Weaponlist.getWeapon("student").AddInventory();
            p.Coin = 1234;
            p.addExp(30);
            p.a_levelPass = 17;
            p.lastPracticeLevel = 1;
            Session.Level.Bosses[0].HPLeft = 120;
            Session.Level.Bosses[0].Cleared = 2;
            Session.Level.Bosses[1].Available = true;
            StoryScript.instance.storyState = StoryScript.SS.WAKE;
            // Everything set above is written in one save before Restart reloads it.
            p.SaveGame();

            s.Restart();

            p = Session.Player;
            Assert.Equal((1234, 2, 30, 60, 17, 1), (p.Coin, p.Level, p.ExpNow, p.ExpNext, p.a_levelPass, p.lastPracticeLevel));
            Assert.Equal(2, p.Inventory.Count);
            // The equipped weapon comes back as the first inventory entry itself, and the player's
            // Atk equals its 199.
            Assert.Same(p.Inventory[0], PlayerScript.instance.Weapon);
            Assert.Equal(("Dream Wand", 199, 2, 199), (PlayerScript.instance.Weapon.Name, PlayerScript.instance.Weapon.Atk, PlayerScript.instance.Weapon.UseTime, p.Atk));
            // No body was equipped, so the body slot reads the nothing entry.
            Assert.Equal("nothing", PlayerScript.instance.Body.Code);
            // Bosses[2] was never made available and stays unavailable.
            Assert.Equal((120, 2, true, false), (Session.Level.Bosses[0].HPLeft, Session.Level.Bosses[0].Cleared, Session.Level.Bosses[1].Available, Session.Level.Bosses[2].Available));
            Assert.Equal(StoryScript.SS.WAKE, StoryScript.instance.storyState);
        }
    }
}
