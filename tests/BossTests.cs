/*
 * Plays boss fights through a Session with text commands (tap, wait, show, touch, rub, flick) and
 * checks boss HP, score, rewards, story and what a defeat takes. Fight prepares a player wearing
 * one piece and sets the first boss's HP before tapping Bed and Boss_0, so the fight starts from
 * that value. Attack waits for FreezeChar, which these tests take as the start of an attack, and
 * AttackEnds waits for inAttacking to clear. Input goes between the two, and HP and score are read
 * only after AttackEnds.
 */
using System.Linq;
using System.Text.RegularExpressions;
using TouchScript.Gestures;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BossTests
{
    static BossScript Boss { get { return Session.Level.Bosses[0]; } }

    /// <summary>A player past the story wearing the piece of this code, in a fight with the first boss.</summary>
    static Session Fight(string code, int bossHP = 500)
    {
        Session s = Session.PastTheStory();
        WeaponScript piece = Session.Player.Weaponlist.getWeapon(code);
        piece.AddInventory();
        piece.Equip();
        // Set before the taps below so the boss card and the fight both start from this HP; the
        // selection test shows 500 as the maximum, so the default is a full-health boss.
        Boss.HPLeft = bossHP;
        s.Do("tap Bed", "wait 0.5", "tap Boss_0", "wait 3.5");
        return s;
    }

    /// <summary>The boy crosses RightBound from the lower lane: the attack begins once he is back near the middle.</summary>
    static void Attack(Session s)
    {
        Session.PastRightBound();
        s.WaitFor(() => PlayerScript.instance.FreezeChar);
    }

    static void AttackEnds(Session s) { s.WaitFor(() => !Session.Level.inAttacking); }

    [Fact]
    public void ABossFight_SelectedFromTheBed_WonWithARub()
    {
        using (Session s = Session.PastTheStory(p =>
        {
            // Piece 6 of the weapon list is the one later checked as "wand". 250 of 500 HP is low
            // enough for a single rub of 80 to finish the boss.
            WeaponScript wand = p.Weaponlist.getWeapon(6, "weapon");
            wand.AddInventory();
            wand.Equip();
            Session.Level.Bosses[0].HPLeft = 250;
        }))
        {
            string select = s.Do("tap Bed", "wait 0.5", "show \"RunObject/Outside(Clone) Lane:1\"");
            Assert.Contains("Boss_0/Canvas/Text: Cruel Homework", select);
            Assert.Contains("Boss_0/Canvas/HP: 250/500", select);
            // The second boss's card holds only a newline until the first is cleared; the check
            // after the win shows it listed with its HP.
            Assert.Contains("Boss_1/Canvas/Text: \n", select);

            string fight = s.Do("tap Boss_0", "wait 3.5", "show RunObject/BossCanvas", "state");
            Assert.Contains("BossCanvas/BossName_txt: Cruel Homework", fight);
            Assert.Contains("BossCanvas/HPRound_txt: 2x", fight);
            Assert.Contains("Music: boss_1", fight);
            s.WaitFor(() => GameObject.Find("Projectile(Clone)") != null);
            s.Do("touch Boy Projectile(Clone)");
            Assert.Equal(1, PlayerScript.instance.Damaged);

            s.WaitFor(() => Object.FindObjectsOfType<TransformGesture>().Any());
            s.Do("rub 80");
            s.WaitFor(() => Session.Level.inDeadScreen && MenuScript.instance.RunObject.transform.Find("DeadScreen").gameObject.activeSelf);
            Assert.Equal((120, 1, 1), (Session.Player.Gem, Boss.Cleared, Session.Player.a_BossPass));
            Assert.True(Boss.HPLeft <= 0);
            s.WaitFor(() => GameObject.Find("ItemShow(Clone)") != null);
            // The wand plus two prizes. The loop below walks through both ItemShow windows,
            // opening each with three Egg clicks and closing it before the next.
            Assert.Equal(3, Session.Player.Inventory.Count);
            Assert.Equal("wand", PlayerScript.instance.Weapon.Code);

            for (int item = 0; item < 2; item++)
            {
                s.WaitFor(() => GameObject.Find("ItemShow(Clone)") != null);
                s.Do("click ItemShow(Clone)/Egg", "click ItemShow(Clone)/Egg", "click ItemShow(Clone)/Egg", "wait 1", "click ItemShow(Clone)/CloseBtn", "wait 1");
            }
            // The back button starts the two-page AFTERBOSS1 story, and the two screen taps below
            // page through it before the menu returns.
            Assert.Contains("[story] AFTERBOSS1 1/2", s.Do("click RunObject/DeadScreen/BackBtn"));
            s.Do("tap screen", "tap screen");
            Assert.Equal("Menu", Session.Player.GameMode);

            string again = s.Do("tap Bed", "wait 0.5", "show \"RunObject/Outside(Clone) Lane:1\"");
            // Once cleared, the first boss comes back at 2090 HP with its clear count shown, the
            // second is offered at 720, and the third is still blank.
            Assert.Contains("Boss_0/Canvas/HP: 2090/2090 | (Cleared: 1)", again);
            Assert.Contains("Boss_1/Canvas/HP: 720/720", again);
            Assert.Contains("Boss_2/Canvas/Text: \n", again);
            s.Do("key Escape");
            Assert.Equal("Menu", Session.Player.GameMode);
        }
    }

    [Fact]
    public void TapAttack_OnTimeIsPerfect_AndAMissedTapDealsNothing()
    {
        using (Session s = Fight("student"))
        {
            Attack(s);
            s.WaitFor(() => GameObject.Find("TapSprite(Clone)") != null);
            AttackEnds(s);
            Assert.Equal((500, 0), (Boss.HPLeft, Session.Level.Score));

            Attack(s);
            // A scale below 1.06 is the moment this test treats as on time. A tap then costs the
            // boss 20 HP, scores 20 and shows 20 on the Perfect sprite.
            s.WaitFor(() => GameObject.Find("TapSprite(Clone)") != null && GameObject.Find("TapSprite(Clone)").transform.localScale.x < 1.06f);
            s.Do("tap TapSprite(Clone)");
            Assert.Equal((480, 20), (Boss.HPLeft, Session.Level.Score));
            Assert.Equal("20", GameFunction.instance.PerfectSprite.GetComponentInChildren<Text>().text);
        }
    }

    [Fact]
    public void RubAttack_TheShareRubbedSetsTheCritPart()
    {
        using (Session s = Fight("eraser"))
        {
            Attack(s);
            s.WaitFor(() => Object.FindObjectsOfType<TransformGesture>().Any());
            s.Do("rub 40");
            AttackEnds(s);
            // The number after Erased40Max in the output is taken as the full share. Damage is 25
            // plus 15 times the share rubbed: with Max80 the share 0.5 gives 7.5, RoundToInt takes
            // that to 8, and the boss ends at 467.
            int frames = int.Parse(Regex.Match(s.Output, @"Erased40Max(\d+)").Groups[1].Value);
            int damage = 25 + Mathf.RoundToInt(40f / frames * 15);
            Assert.Equal(500 - damage, Boss.HPLeft);
            Assert.True(GameFunction.instance.DmgSprite.gameObject.activeSelf);
        }
    }

    [Fact]
    public void SwipeAttack_EachRightFlickCounts_AndNoneRightDealsNothing()
    {
        using (Session s = Fight("ruler"))
        {
            // Indexed by the arrow's angle divided by 90: an arrow at 0 degrees is answered by "-1
            // 0", one at 90 by "0 -1", and so on round the array.
            string[] flicks = { "-1 0", "0 -1", "1 0", "0 1" };
            Attack(s);
            s.WaitFor(() => GameObject.Find("SwipeSprite(Clone)") != null);
            int[] arrows = EngineHost.Roots.Where(go => go.name == "SwipeSprite(Clone)").Select(a => Mathf.RoundToInt(a.transform.eulerAngles.z / 90)).ToArray();
            Assert.Equal(3, arrows.Length);
            // The first two flicks match their arrows and the third takes the next direction
            // round, so it misses. The two hits must deal 20 together and bring up the Great
            // sprite.
            s.Do("flick " + flicks[arrows[0]], "flick " + flicks[arrows[1]], "flick " + flicks[(arrows[2] + 1) % 4]);
            AttackEnds(s);
            Assert.Equal(500 - (12 + 8), Boss.HPLeft);
            Assert.True(GameFunction.instance.GreatSprite.gameObject.activeSelf);

            Attack(s);
            s.WaitFor(() => GameObject.Find("SwipeSprite(Clone)") != null);
            arrows = EngineHost.Roots.Where(go => go.name == "SwipeSprite(Clone)").Select(a => Mathf.RoundToInt(a.transform.eulerAngles.z / 90)).ToArray();
            // Every flick goes the opposite way, (a + 2) % 4: an arrow at 90 degrees (index 1)
            // gets "0 1". No damage is dealt, so HP stays at 480.
            s.Do(arrows.Select(a => "flick " + flicks[(a + 2) % 4]).ToArray());
            AttackEnds(s);
            Assert.Equal(480, Boss.HPLeft);
        }
    }

    [Fact]
    public void ADefeatTakesAPieceWithOneUseLeft_AndAUseFromAGoldenOne()
    {
        using (Session s = Fight("eraser"))
        {
            WeaponScript eraser = PlayerScript.instance.Weapon;
            WeaponScript hoodie = Session.Player.Weaponlist.getWeapon("hoodie");
            // UseTime 2 makes the hoodie golden. The defeat must take one use from it and keep the
            // piece, while the eraser is taken whole.
            hoodie.UseTime = 2;
            hoodie.AddInventory();
            hoodie.Equip();
            // A stuck time of 10 brings on the defeat that the rest of the test waits for.
            PlayerScript.instance.StuckTime = 10;
            s.WaitFor(() => GameObject.Find("ItemLose(Clone)") != null);
            Assert.Contains("ItemNameTxt: Eraser (Weapon)", s.Do("wait 2", "show ItemLose(Clone)"));
            s.Do("click ItemLose(Clone)/CloseBtn", "wait 2");
            Assert.DoesNotContain(eraser, Session.Player.Inventory);
            Assert.Equal(("hand", 5), (PlayerScript.instance.Weapon.Code, Session.Player.Atk));
            Assert.Same(hoodie, PlayerScript.instance.Body);
            Assert.Equal(1, hoodie.UseTime);
            Assert.True(MenuScript.instance.RunObject.transform.Find("DeadScreen").gameObject.activeSelf);
        }
    }
}
