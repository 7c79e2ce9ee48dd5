/*
 * Works the menu through a Session: the closet inventory (order, details, equipping, golden dust,
 * merging), the radio store's coin, gem, ad and money entries, the status and options panels, and
 * quest rewards. PastTheStory takes a setup callback run on the player's data, used to give pieces
 * and money, plus an optional second one that sets the billing or sign-in answer. Paths holding a
 * space are passed in quotes, so Shop opens a quote that every use must close. Holding Closet or
 * Radio gives free pieces or money only after Debug.DevelopmentBuildForTest.
 */
using System.Linq;
using System.Threading.Tasks;
using GooglePlayGames;
using GooglePlayGames.BasicApi.Quests;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using Xunit;

public class MenuTests
{
    const string Inventory = "InventoryPanel/ScrollWeapon/Viewport/Content/";
    const string Shop = "\"ShopPanel/Scroll View/";

    /// <summary>
    /// Adds the pieces by code in the order given; the inventory may order them otherwise, as the
    /// first test checks.
    /// </summary>
    static void Give(GameFunction p, params string[] codes)
    {
        foreach (string code in codes) p.Weaponlist.getWeapon(code).AddInventory();
    }

    static bool Interactable(string path) { return GameHost.Find(path).GetComponent<Button>().interactable; }

    /// <summary>
    /// The bracket index picks the i-th of the same-named promotion clones: Entry(3) gives
    /// "ShopPanel/Scroll View/Viewport/Content/Promotion_1(Clone)[3]" with both quotes.
    /// </summary>
    static string Entry(int i) { return Shop + "Viewport/Content/Promotion_1(Clone)[" + i + "]\""; }

    [Fact]
    public void TheInventory_ListsSorted_ShowsDetails_Equips_GoldDusts_AndMerges()
    {
        using (Session s = Session.PastTheStory(p => { Give(p, "ruler", "compass", "student", "hoodie"); p.Coin = 2000; }))
        {
            string list = s.Do("tap Closet", "show InventoryPanel/ScrollWeapon", "show InventoryPanel/ScrollBody");
            // Given as ruler, compass, student, hoodie, the inventory must come out in this other
            // order. The weapon list shows student, ruler, compass, and the hoodie goes to the
            // body list.
            Assert.Equal(new[] { "Pencil", "Ruler", "Hoodie", "Compass" }, Session.Player.Inventory.Select(i => i.Name));
            Assert.True(list.IndexOf("student(Clone)") < list.IndexOf("ruler(Clone)") && list.IndexOf("ruler(Clone)") < list.IndexOf("compass(Clone)"));
            Assert.Contains("ScrollBody/Viewport/Content/hoodie(Clone)", list);
            Assert.False(Interactable("InventoryPanel/EquipBtn"));

            string details = s.Do("click " + Inventory + "compass(Clone)", "show InventoryPanel/DetailBar");
            foreach (string line in new[] { "Detail_Name: Compass", "Detail_Atk: 45", "Detail_Crit: 25", "Detail_AttackType: SWIPE", "Detail_Rarity: III", "Detail_Grade: II" })
                Assert.Contains(line, details);
            Assert.Contains("ItemDifTxt: SWIPE II", s.Do("show InventoryPanel/ItemContainerUI(Clone)"));
            Assert.True(Interactable("InventoryPanel/EquipBtn") && Interactable("InventoryPanel/GoldBtn_Coin"));

            s.Do("click InventoryPanel/EquipBtn");
            // Equipping sets the weapon, raises Atk to the 45 shown in the details, and plays the
            // wearing clip on the boy.
            Assert.Equal(("compass", 45, "wearing"), (PlayerScript.instance.Weapon.Code, Session.Player.Atk, PlayerScript.instance.GetComponent<AudioSource>().clip.name));
            Assert.True(GameHost.Find("Boy/compass_sprite").activeSelf);
            Assert.False(GameHost.Find("Boy/hand_sprite").activeSelf);

            s.Do("click InventoryPanel/GoldBtn_Coin");
            // Golden dust took 1350 of the 2000 coins, counted as coins spent, and set the piece's
            // UseTime to 2. Its entry turns yellow and the coin button is disabled afterwards.
            Assert.Equal((650, 1350, 2), (Session.Player.Coin, Session.Player.a_totalSpendCoin, PlayerScript.instance.Weapon.UseTime));
            Assert.Equal(Color.yellow.r, GameHost.Find(Inventory + "compass(Clone)").GetComponent<Image>().color.r);
            Assert.False(Interactable("InventoryPanel/GoldBtn_Coin"));

            // A hold toggles selection: after student, ruler and ruler again, only the student is
            // chosen, so Merge stays off until the fourth hold picks the ruler again.
            s.Do("hold " + Inventory + "student(Clone)", "hold " + Inventory + "ruler(Clone)", "hold " + Inventory + "ruler(Clone)");
            Assert.False(Interactable("InventoryPanel/MergeBtn"));
            s.Do("hold " + Inventory + "ruler(Clone)", "click InventoryPanel/MergeBtn", "wait 3");
            Assert.NotNull(GameObject.Find("ItemShow(Clone)"));
            // Two of the four pieces merged into one, 4 - 2 + 1 = 3, with neither source left.
            Assert.Equal(3, Session.Player.Inventory.Count);
            Assert.DoesNotContain(Session.Player.Inventory, i => i.Code == "student" || i.Code == "ruler");
            Assert.False(MenuScript.isWindowOpen);
            Assert.Empty(MenuScript.instance.showItem);

            // Once the prize window closes, holding Closet gives nothing in a normal build; after
            // DevelopmentBuildForTest the same hold adds a piece and shows it.
            s.Do("click ItemShow(Clone)/Egg", "click ItemShow(Clone)/Egg", "click ItemShow(Clone)/Egg", "wait 1", "click ItemShow(Clone)/CloseBtn", "wait 1.5", "hold Closet");
            Assert.Equal(3, Session.Player.Inventory.Count);
            Debug.DevelopmentBuildForTest();
            s.Do("hold Closet");
            Assert.Equal(4, Session.Player.Inventory.Count);
            Assert.NotNull(GameObject.Find("ItemShow(Clone)"));
        }
    }

    [Fact]
    public void GoldDust_CostsByRarityAndPower_AndIsOfferedOnlyWhenAffordable_ForAPieceUsedOnce()
    {
        using (Session s = Session.PastTheStory(p => { Give(p, "hoodie", "uniform"); p.Weaponlist.Weapons[0].AddInventory(); p.Coin = 449; p.Gem = 8; p.Inventory[1].UseTime = 2; }))
        {
            string hoodie = "click InventoryPanel/ScrollBody/Viewport/Content/hoodie(Clone)";
            s.Do("tap Closet", hoodie);
            // Coins are one short of the 450 cost while gems equal the cost of 8, so only the gem
            // button is enabled.
            Assert.Contains("GoldBtn_Coin/Cost: 450", s.Do("show InventoryPanel/GoldBtn_Coin"));
            Assert.Contains("GoldBtn_Gem/Cost: 8", s.Do("show InventoryPanel/GoldBtn_Gem"));
            Assert.False(Interactable("InventoryPanel/GoldBtn_Coin"));
            Assert.True(Interactable("InventoryPanel/GoldBtn_Gem"));

            Session.Player.Coin = 450;
            s.Do(hoodie);
            Assert.True(Interactable("InventoryPanel/GoldBtn_Coin"));
            s.Do("click InventoryPanel/ScrollBody/Viewport/Content/uniform(Clone)");
            // Neither the uniform nor the hand offers either button; setup gave Inventory[1] a
            // UseTime of 2.
            Assert.False(Interactable("InventoryPanel/GoldBtn_Coin") || Interactable("InventoryPanel/GoldBtn_Gem"));
            s.Do("click " + Inventory + "hand(Clone)");
            Assert.False(Interactable("InventoryPanel/GoldBtn_Coin") || Interactable("InventoryPanel/GoldBtn_Gem"));
        }
    }

    [Fact]
    public void Merge_AtTheThresholdGivesTheNextRarity_BelowItMayNot()
    {
        using (Session s = Session.PastTheStory(p => Give(p, "student", "ruler", "compass", "student")))
        {
            s.Do("tap Closet", "hold " + Inventory + "student(Clone)", "hold " + Inventory + "ruler(Clone)", "click InventoryPanel/MergeBtn", "wait 3");
            Assert.True(Session.Player.Inventory.Last().Rarity >= 2);

            s.Do("click ItemShow(Clone)/Egg", "click ItemShow(Clone)/Egg", "click ItemShow(Clone)/Egg", "wait 1", "click ItemShow(Clone)/CloseBtn", "wait 1.5");
            s.Do("tap Closet", "hold " + Inventory + "student(Clone)", "hold " + Inventory + "compass(Clone)", "click InventoryPanel/MergeBtn", "wait 3");
            // The second student and the compass make the second merge, leaving the remaining
            // piece and the new one; a_maxItem must read 2.
            Assert.Equal(2, Session.Player.Inventory.Count);
            Assert.True(Session.Player.Inventory.Last().Rarity >= 3);
            Assert.Equal(2, Session.Player.a_maxItem);

            // Rarity 6 is the highest: eleven such pieces pass the threshold, yet the merge gives rarity 6 again.
            s.Do("click ItemShow(Clone)/Egg", "click ItemShow(Clone)/Egg", "click ItemShow(Clone)/Egg", "wait 1", "click ItemShow(Clone)/CloseBtn", "wait 1.5");
            for (int i = 0; i < 11; i++) Session.Player.Weaponlist.getWeapon(6, "weapon").AddInventory();
            s.Do("tap Closet");
            // The eleven wands are told apart by the bracket index of same-named clones.
            for (int i = 0; i < 11; i++) s.Do("hold " + Inventory + "wand(Clone)[" + i + "]");
            // Run on another task so that a merge that never ends fails after 10 s instead of
            // hanging the run.
            Assert.True(Task.Run(() => s.Do("click InventoryPanel/MergeBtn", "wait 3")).Wait(10000), "the merge does not end");
            // The two earlier pieces plus the merged one make 3, and rarity stays at 6.
            Assert.Equal((3, 6), (Session.Player.Inventory.Count, Session.Player.Inventory.Last().Rarity));
        }
        // Pieces of rarity 0 alone merge into a piece of rarity 1 or more.
        using (Session s = Session.PastTheStory(p => { Give(p, "student", "ruler"); p.Inventory.ForEach(i => i.Rarity = 0); }))
        {
            s.Do("tap Closet", "hold " + Inventory + "student(Clone)", "hold " + Inventory + "ruler(Clone)", "click InventoryPanel/MergeBtn", "wait 3");
            Assert.True(Session.Player.Inventory.Single().Rarity >= 1);
        }
    }

    [Fact]
    public void TheStore_SellsForCoinsAndGems_RefusesWhatTheWalletCannotPay_AndMoneyFailsWhileBillingIsUnpaid()
    {
        using (Session s = Session.PastTheStory())
        {
            s.Do("tap Radio");
            Assert.Equal(7, GameHost.Find("ShopPanel/Scroll View/Viewport/Content").transform.childCount - 1);

            // Entry 1 cannot be bought with coins at the start, so the click is refused and gems
            // stay at 20.
            Assert.Contains("is not interactable", s.Do("click " + Entry(1), "click " + Shop + "BuyBtn_Coin\""));
            Assert.Equal(20, Session.Player.Gem);

            s.Do("click " + Entry(0), "click " + Shop + "BuyBtn_Gem\"");
            // Entry 0 is paid with 5 gems, leaving 700 coins and 15 gems, and the menu's coin text
            // follows.
            Assert.Equal((700, 15), (Session.Player.Coin, Session.Player.Gem));
            Assert.Contains("MenuObject/CoinText: 700", s.Do("show MenuObject"));

            s.Do("click " + Entry(3), "click " + Shop + "BuyBtn_Coin\"");
            // Entry 3 costs 300 coins, counted as spent, and gives a piece of rarity 2 or more,
            // shown in an ItemShow window.
            Assert.Equal((400, 300), (Session.Player.Coin, Session.Player.a_totalSpendCoin));
            Assert.True(Session.Player.Inventory.Single().Rarity >= 2);
            Assert.NotNull(GameObject.Find("ItemShow(Clone)"));

            Assert.Contains("[notification] Ads is not available yet", s.Do("click " + Entry(5)));
            Assert.DoesNotContain("Price", s.Do("show " + Entry(6)));
            // Until billing answers paid, the money entry shows no price and a purchase fails
            // without adding gems.
            Assert.Contains("[notification] Purchase failed", s.Do("click " + Entry(6), "click " + Shop + "BuyBtn_Money\""));
            Assert.Equal(15, Session.Player.Gem);

            s.Do("click ShopPanel/CloseBtn", "hold Radio");
            Assert.Equal((400, 15, 1), (Session.Player.Coin, Session.Player.Gem, Session.Player.Inventory.Count));
            Debug.DevelopmentBuildForTest();
            s.Do("hold Radio");
            // In a development build, holding Radio adds 10000 coins, 10000 gems and 16 pieces.
            Assert.Equal((10400, 10015, 17), (Session.Player.Coin, Session.Player.Gem, Session.Player.Inventory.Count));
        }
    }

    [Fact]
    public void AMoneyPurchaseGoesThroughWhenBillingAnswersPaid()
    {
        // The second callback makes billing answer paid at $0.99, which the entry then shows as
        // its price.
        using (Session s = Session.PastTheStory(null, () => UnityPurchasing.AnswerPaidForTest("$0.99")))
        {
            Assert.Contains("Price: $0.99", s.Do("tap Radio", "show " + Entry(6)));
            s.Do("click " + Entry(6), "click " + Shop + "BuyBtn_Money\"");
            // The money entry adds 100 gems to the starting 20.
            Assert.Equal(120, Session.Player.Gem);
            Assert.Contains("MenuObject/GemText: 120", s.Do("show MenuObject"));
        }
    }

    [Fact]
    public void StatusShowsTheNameAndTheTotals_AndOnlyOneWindowOpensAtATime()
    {
        using (Session s = Session.PastTheStory(p => { p.a_levelPass = 42; p.a_BossPass = 2; }))
        {
            string status = s.Do("tap Table", "show StatusPanel");
            Assert.Contains("StatusPanel/NameText: Tim", status);
            Assert.Contains("Running Lane passed: </b>42", status);
            Assert.Contains("Boss won: </b>2", status);

            s.Do("click StatusPanel/CloseBtn", "tap Closet", "tap Radio", "tap Window");
            // Only the first window opens: after the closet, the taps on Radio and Window neither
            // show the shop nor start a run.
            Assert.False(GameHost.Find("ShopPanel").activeSelf);
            Assert.Equal("Menu", Session.Player.GameMode);
        }
    }

    [Fact]
    public void Options_Quality_Share_Credit_ServiceWindows_AndQuit()
    {
        using (Session s = Session.PastTheStory())
        {
            Assert.Contains("GraphicBtn/QText: HIGH", s.Do("key Escape", "show OptionPanel/GraphicBtn"));
            // Each click steps the quality: HIGH, then VERY HIGH with the vignette on; two more
            // clicks reach VERY LOW, with the vignette off and low-graphic mode set.
            Assert.Contains("QText: VERY HIGH", s.Do("click OptionPanel/GraphicBtn", "show OptionPanel/GraphicBtn"));
            Assert.True(Camera.main.GetComponent<VignetteAndChromaticAberration>().enabled);
            Assert.Contains("QText: VERY LOW", s.Do("click OptionPanel/GraphicBtn", "click OptionPanel/GraphicBtn", "show OptionPanel/GraphicBtn"));
            Assert.False(Camera.main.GetComponent<VignetteAndChromaticAberration>().enabled);
            Assert.True(Session.Player.lowGraphicMode);
            s.Do("click OptionPanel/CloseBtn", "tap Window", "wait 3.5");
            // In low-graphic mode the run starts with the cloud script disabled.
            Assert.False(GameHost.Find("RunObject/Cloud").GetComponent<CloudScript>().enabled);
            PlayerScript.instance.StuckTime = 10;
            s.WaitFor(() => Session.Level.inDeadScreen && GameHost.Find("RunObject/DeadScreen/BackBtn").activeInHierarchy);
            s.Do("click RunObject/DeadScreen/BackBtn", "key Escape");

            Assert.Contains("[Share] I've gained 0 so far ! | I'm at level1 (Exp: 0)", s.Do("click OptionPanel/ShareBtn"));
            Assert.Contains("[story] CREDIT 1/1", s.Do("click OptionPanel/CreditBtn"));
            s.Do("tap screen");
            Assert.Contains("[Social] achievements window: not signed in", s.Do("click OptionPanel/AchievementBtn"));
            Assert.Contains("[Social] leaderboard window: not signed in", s.Do("click OptionPanel/LeaderBoardBtn"));
            int coin = Session.Player.Coin;
            s.Do("click OptionPanel/QuestBtn");
            // Without sign-in, the quest button credits nothing.
            Assert.Equal(coin, Session.Player.Coin);

            Assert.Contains("the game has quit", s.Do("click OptionPanel/QuitBtn"));
            Assert.True(EngineHost.HasQuit);
        }
    }

    class Milestone : IQuestMilestone
    {
        public string reward = "Coin=50|Gem=5";
        /// <summary>
        /// The reward is handed over as the UTF-8 bytes of name=amount pairs split by a bar.
        /// </summary>
        public byte[] CompletionRewardData { get { return System.Text.Encoding.UTF8.GetBytes(reward); } }
    }

    [Fact]
    public void AClaimedQuestMilestoneCreditsItsReward_WhenSignedIn_UpToAMalformedAmount()
    {
        using (Session s = Session.PastTheStory(null, () => Social.localUser.SignInForTest()))
        {
            // Hands the claim result to the quests service ahead of the Quest button click that
            // reads it.
            PlayGamesPlatform.Instance.Quests.HandOverForTest(QuestUiResult.UserRequestsMilestoneClaiming, null, new Milestone());
            s.Do("key Escape", "click OptionPanel/QuestBtn");
            // From 200 coins and 20 gems, the reward adds 50 and 5.
            Assert.Equal((250, 25), (Session.Player.Coin, Session.Player.Gem));

            // int.Parse throws on "five": the game's exception, logged by the engine, not a command the host could not read.
            PlayGamesPlatform.Instance.Quests.HandOverForTest(QuestUiResult.UserRequestsMilestoneClaiming, null, new Milestone { reward = "Coin=50|Gem=five" });
            s.ExpectedExceptions = 1;
            Assert.Contains("FormatException", s.Do("click OptionPanel/QuestBtn"));
            // Coin=50 is credited before Gem=five throws, so pairs are applied in order and stop
            // at the bad one.
            Assert.Equal((300, 25), (Session.Player.Coin, Session.Player.Gem));
        }
    }
}
