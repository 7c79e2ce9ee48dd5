/*
 * Runs the main menu and switches the game between load, menu, run and boss modes. It does this by
 * toggling the menu and run roots, placing Boy, choosing music and showing or hiding the banner
 * ad. The inventory and shop panels are built from GameFunction.instance data, and every button
 * they spawn goes into showItem, which is destroyed when the panel closes. ClickItem records
 * SelectItem and SelectItemI for the equip and golden-dust buttons, and long presses collect
 * indices in itemsPressed for MergeItem. Shop entries come from '_'-separated ShopList strings,
 * and each entry's click rewires three shared buy buttons.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GooglePlayGames;
using GooglePlayGames.BasicApi.Quests;
using TouchScript.Gestures;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

public class MenuScript : MonoBehaviour
{

    public GameObject RunObject;
    public GameObject MenuObject;
    /// <summary>
    /// Boy carries the PlayerScript that openMenu reconfigures; openLoad hides it until a mode is
    /// opened.
    /// </summary>
    public GameObject Boy;
    /// <summary>
    /// openMenu applies this position and BoyScaleInMenu to Boy's local transform, while the run
    /// and boss modes set only BoyScaleInRun.
    /// </summary>
    public Vector3 BoyPosInMenu;
    public Vector3 BoyPosInRun;
    public Vector3 BoyScaleInMenu;
    public Vector3 BoyScaleInRun;
    public Vector3 BoyPosInSleep;
    public AudioSource audioSource;
    public AudioClip home, run, boss_1, boss_2, preboss, story, ending;
    /// <summary>
    /// Awake assigns this, so it refers to the most recently awakened MenuScript; MergeItemAnim
    /// reaches ShowItemScreen through it.
    /// </summary>
    public static MenuScript instance = null;

    //Inventory
    public GameObject ItemContainerUI;
    /// <summary>
    /// Prefabs instantiated by ShowItemScreen and LoseItemScreen; each needs a Canvas plus an
    /// ItemShow or ItemLose component whose item and itemtab objects give the layout.
    /// </summary>
    public GameObject ItemShow, ItemLose;
    public List<GameObject> ButtonInMenuList = new List<GameObject>();
    /// <summary>
    /// Children are looked up by name at run time (EquipBtn, GoldBtn_Coin, GoldBtn_Gem, MergeBtn,
    /// DetailBar, ScrollWeapon, ScrollBody, Scroll View, GraphicBtn), so renaming them in the scene
    /// breaks those lookups.
    /// </summary>
    [SerializeField]
    private GameObject InventoryPanel,
                        ShopPanel,
                        StatusPanel,
                        OptionPanel;
    /// <summary>
    /// Static and set only by openInventory and openStore, so those two panels exclude each other
    /// and block Escape; the status and option panels leave it untouched.
    /// </summary>
    public static bool isWindowOpen = false;
    private GameObject BoyStandIn = null;
    /// <summary>
    /// Set by ClickItem; equipAsCostume and the golden-dust methods act on it, so they rely on an
    /// item having been clicked first.
    /// </summary>
    private WeaponScript SelectItem;
    /// <summary>
    /// One index used both into GameFunction.instance.Inventory and into showItem, which
    /// SetNewInventory fills in inventory order.
    /// </summary>
    private int SelectItemI;
    /// <summary>
    /// The detail preview that ClickItem creates; it is destroyed before a replacement is made, so
    /// at most one exists.
    /// </summary>
    private GameObject show;


    /// <summary>
    /// Inventory indices selected by long press; PressItem adds and removes them, and MergeItem
    /// consumes them all.
    /// </summary>
    public List<int> itemsPressed = new List<int>();
    /// <summary>
    /// Objects spawned for whichever panel is open, inventory buttons or shop entries; the closing
    /// branch of openInventory or openStore destroys them all and empties the list.
    /// </summary>
    public List<GameObject> showItem = new List<GameObject>();

    //Shop
    public string[] ShopList = new string[0];
    /// <summary>
    /// Read in parallel with ShopList by index, so it needs at least as many sprites as ShopList
    /// has entries.
    /// </summary>
    public Sprite[] ShopListSprite = new Sprite[0];

    public Text NameText, CoinText, GemText, PillText, NextText, LevelText;
    /// <summary>
    /// setLevelExpUI drives the fillAmount of this object's Image.
    /// </summary>
    public GameObject ExpBar;
    void Awake()
    {
        // Set in Awake so other scripts can already use the instance from their own Start.
        MenuScript.instance = this;
    }
    // Use this for initialization
    void Start()
    {

        // Starts in Load mode with the menu, run root and Boy hidden; some later call to openMenu
        // brings the menu up.
        openLoad();
        GameFunction.GooglePlayLoad();
        // The first entries of Weapons and Bodys are the defaults equipped when the player's slot
        // has an empty Code.
        if (PlayerScript.instance.Weapon.Code == string.Empty)
        {
            GameFunction.instance.Weaponlist.Weapons[0].Equip();
        }
        if (PlayerScript.instance.Body.Code == string.Empty)
        {
            GameFunction.instance.Weaponlist.Bodys[0].Equip();
        }
        // Quality level 4 and above turns the vignette on; switchGraphic applies the same
        // threshold after a quality change.
        if (QualitySettings.GetQualityLevel() >= 4)
        {
            Camera.main.GetComponent<VignetteAndChromaticAberration>().enabled = true;
        }
        else
        {
            Camera.main.GetComponent<VignetteAndChromaticAberration>().enabled = false;
        }
        // Initialises the AdMob plugin with the banner and interstitial unit IDs; all later banner
        // calls refer to the banner named defaultBanner.
        admob.Admob.Instance().initAdmob("YOUR_ADMOB_BANNER_ID", "YOUR_ADMOB_INTERSTITIAL_ID");
    }
    void Update()
    {
        // Escape, which is also the Android back button in Unity, toggles options only in Menu
        // mode when neither inventory nor shop is open.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (!isWindowOpen && GameFunction.instance.GameMode == "Menu")
            {
                switchOption();
            }
        }
    }

    //In Game Method

    public void switchOption()
    {
        // Uses the panel's current visibility, so each call flips it.
        openOption(!OptionPanel.activeInHierarchy);
    }
   

    /// <summary>
    /// Hides all three roots, and nothing in this method shows them again.
    /// </summary>
    public void openLoad()
    {
        GameFunction.instance.GameMode = "Load";
        MenuObject.SetActive(false);
        RunObject.SetActive(false);
        Boy.SetActive(false);
    }

    /// <summary>
    /// Puts Boy back in the menu pose, refreshes every HUD label from GameFunction data and shows
    /// the bottom-left banner.
    /// </summary>
    public void openMenu()
    {
        GameFunction.instance.GameMode = "Menu";
        SoundPlay("home");
        Boy.SetActive(true);
        Boy.transform.localPosition = BoyPosInMenu;
        Boy.transform.localScale = BoyScaleInMenu;
        // The player keeps FreezeChar on and Jumpable off for as long as the menu is up.
        Boy.GetComponent<PlayerScript>().FreezeChar = true;
        Boy.GetComponent<PlayerScript>().Jumpable = false;
        PlayerScript.instance.ShowHPCircleNoFade(false);
        MenuObject.SetActive(true);
        RunObject.SetActive(false);
        setCoinUI();
        setGemUI();
        setPillUI();
        setLevelExpUI();
        setNameUI();
        //Ads
        admob.Admob.Instance().showBannerRelative(admob.AdSize.Banner, admob.AdPosition.BOTTOM_LEFT, 0, "defaultBanner");
    }
    /// <summary>
    /// A run costs one pill. With Pill at 0 the talk box explains why and the mode stays unchanged.
    /// </summary>
    public void openRun()
    {
        if (GameFunction.instance.Pill == 0)
        {
            StoryScript.instance.ShowTalkBox(string.Empty, "You run out of pill... Let's rest...", Color.red);
            return;
        }
        // The pill is taken before the mode switch, and a_totalRunTime counts run starts, which
        // openStatus reports.
        GameFunction.instance.Pill--;
        GameFunction.instance.GameMode = "Run";
        GameFunction.instance.a_totalRunTime++;
        SoundPlay("run");
        Boy.SetActive(true);
        MenuObject.SetActive(false);
        RunObject.SetActive(true);
        RunObject.GetComponent<LevelScript>().startMode("Run");
        Boy.transform.localScale = BoyScaleInRun;
        //Ads
        admob.Admob.Instance().removeBanner("defaultBanner");

    }
    /// <summary>
    /// Applies the same zero-pill check as openRun, then enters BossSelect with the looping
    /// pre-boss music; LevelScript.startMode("BossSelect") runs the selection.
    /// </summary>
    public void openBoss()
    {
        if (GameFunction.instance.Pill == 0)
        {
            StoryScript.instance.ShowTalkBox(string.Empty, "You run out of pill... Let's rest...", Color.red);
            return;
        }
        GameFunction.instance.GameMode = "BossSelect";
        SoundPlay("preboss");
        Boy.SetActive(true);
        MenuObject.SetActive(false);
        RunObject.SetActive(true);
        RunObject.GetComponent<LevelScript>().startMode("BossSelect");
        Boy.transform.localScale = BoyScaleInRun;
        //Ads
        admob.Admob.Instance().removeBanner("defaultBanner");
    }

    /// <summary>
    /// Goes straight to Boss mode with no pill check and no banner call. boss_1 plays once, because
    /// SoundPlay sets it not to loop.
    /// </summary>
    public void openBossNoSelect()
    {
        GameFunction.instance.GameMode = "Boss";
        SoundPlay("boss_1");
        Boy.SetActive(true);
        MenuObject.SetActive(false);
        RunObject.SetActive(true);
        RunObject.GetComponent<LevelScript>().startMode("BossNoSelect");
        Boy.transform.localScale = BoyScaleInRun;
    }

    #region Menu

    /// <summary>
    /// Acts only when active differs from isWindowOpen. The four action buttons are disabled on
    /// every change, so none stays enabled from an earlier selection, and opening hides the banner
    /// while closing shows it. If the store is already open, isWindowOpen is true and
    /// openInventory(true) does nothing.
    /// </summary>
    public void openInventory(bool active)
    {
        if (isWindowOpen != active)
        {
            InventoryPanel.transform.Find("EquipBtn").GetComponent<Button>().interactable = false;
            InventoryPanel.transform.Find("GoldBtn_Coin").GetComponent<Button>().interactable = false;
            InventoryPanel.transform.Find("GoldBtn_Gem").GetComponent<Button>().interactable = false;
            InventoryPanel.transform.Find("MergeBtn").GetComponent<Button>().interactable = false;
            InventoryPanel.SetActive(active);
            if (active)
            {
                // Builds one button per inventory entry into showItem; closing destroys them and
                // clears itemsPressed.
                SetNewInventory();
                //Ads
                admob.Admob.Instance().removeBanner("defaultBanner");
            }
            else
            {
                //Clear All Inventory
                itemsPressed.Clear();
                foreach (var item in showItem)
                {
                    Destroy(item);
                }
                showItem.Clear();
                //Ads
                admob.Admob.Instance().showBannerRelative(admob.AdSize.Banner, admob.AdPosition.BOTTOM_LEFT, 0, "defaultBanner");
            }
            isWindowOpen = active;
        }
    }
    /// <summary>
    /// Same shared-flag rule as openInventory. Opening spawns the shop entries into showItem and
    /// closing destroys them, but itemsPressed is not touched here.
    /// </summary>
    public void openStore(bool active)
    {
        if (isWindowOpen != active)
        {
            ShopPanel.SetActive(active);
            if (active)
            {
                SetNewShop();
                //Ads
                admob.Admob.Instance().removeBanner("defaultBanner");
            }
            else
            {
                //Clear All Inventory
                foreach (var item in showItem)
                {
                    Destroy(item);
                }
                showItem.Clear();
                //Ads
                admob.Admob.Instance().showBannerRelative(admob.AdSize.Banner, admob.AdPosition.BOTTOM_LEFT, 0, "defaultBanner");
            }

            isWindowOpen = active;
        }
    }
    /// <summary>
    /// Rebuilds the status text from GameFunction counters on every open, so the values are
    /// current. It does not set isWindowOpen, so Escape can still toggle options while it is shown.
    /// </summary>
    public void openStatus(bool active)
    {
        if (active)
        {
            Text TextField = StatusPanel.transform.Find("Scroll View").Find("Viewport").Find("Content").Find("Text").GetComponent<Text>();
            StatusPanel.transform.Find("NameText").GetComponent<Text>().text = GameFunction.instance.Name;
            TextField.text = string.Empty;
            // The <b> tags render as bold in a Unity UI Text with rich text enabled.
            TextField.text += "<b>Total Experience: </b>" + GameFunction.instance.ExpNow;
            TextField.text += "\n<b>Total Atk: </b>" + GameFunction.instance.Atk + " + " + GameFunction.instance.AtkBonus;
            TextField.text += "\n<b>Total Def: </b>" + GameFunction.instance.Def + " + " + GameFunction.instance.DefBonus;
            TextField.text += "\n<b>Total Coin Get: </b>" + GameFunction.instance.a_maxCoin;
            TextField.text += "\n<b>Total Gem Get: </b>" + GameFunction.instance.a_maxGem;
            TextField.text += "\n<b>Total Equipment Get: </b>" + GameFunction.instance.a_maxItem;
            TextField.text += "\n<b>Running Lane passed: </b>" + GameFunction.instance.a_levelPass;
            TextField.text += "\n<b>Boss won: </b>" + GameFunction.instance.a_BossPass;
            TextField.text += "\n<b>Total Run Time: </b>" + GameFunction.instance.a_totalRunTime;
            TextField.text += "\n<b>Total Fight Time: </b>" + GameFunction.instance.a_totalBossTime;
            TextField.text += "\n<b>Total Coin Spend: </b>" + GameFunction.instance.a_totalSpendCoin;
            TextField.text += "\n<b>Total Gem Spend: </b>" + GameFunction.instance.a_totalSpendGem;
            StatusPanel.SetActive(true);
            //Ads
            admob.Admob.Instance().removeBanner("defaultBanner");

        }
        else
        {
            StatusPanel.SetActive(false);

            //Ads
            admob.Admob.Instance().showBannerRelative(admob.AdSize.Banner, admob.AdPosition.BOTTOM_LEFT, 0, "defaultBanner");
        }

    }
    /// <summary>
    /// The button label shows the current quality level's name in upper case. Closing shows a
    /// SmartBanner, whereas the other panels show a Banner size.
    /// </summary>
    public void openOption(bool active)
    {
        if (active)
        {
            OptionPanel.transform.Find("GraphicBtn").Find("QText").GetComponent<Text>().text = QualitySettings.names[QualitySettings.GetQualityLevel()].ToUpper();
            OptionPanel.SetActive(true);
            //Ads
            admob.Admob.Instance().removeBanner("defaultBanner");
        }
        else
        {
            OptionPanel.SetActive(false);
            //Ads
            admob.Admob.Instance().showBannerRelative(admob.AdSize.SmartBanner, admob.AdPosition.BOTTOM_LEFT, 0, "defaultBanner");
        }
    }

    /// <summary>
    /// After GameFunction.QualitySwitch changes the level, levels 0 and 1 set lowGraphicMode and 4
    /// and above enable the vignette. Levels 2 and 3 get neither.
    /// </summary>
    public void switchGraphic()
    {
        GameFunction.instance.QualitySwitch();
        if (QualitySettings.GetQualityLevel() <= 1)
        {
            GameFunction.instance.lowGraphicMode = true;
        }
        else
        {
            GameFunction.instance.lowGraphicMode = false;
        }
        if (QualitySettings.GetQualityLevel() >= 4)
        {
            Camera.main.GetComponent<VignetteAndChromaticAberration>().enabled = true;
        }
        else
        {
            Camera.main.GetComponent<VignetteAndChromaticAberration>().enabled = false;
        }
        // The label is re-read from QualitySettings so it matches the level that is now active.
        OptionPanel.transform.Find("GraphicBtn").Find("QText").GetComponent<Text>().text = QualitySettings.names[QualitySettings.GetQualityLevel()].ToUpper();
    }
    public void ShareScore()
    {
        // Sharing works only from the menu; in other modes the call does nothing.
        if (GameFunction.instance.GameMode == "Menu")
            GameFunction.instance.ShareText("I've gained " + GameFunction.instance.ExpNow + " so far !",
                "I'm at level" + GameFunction.instance.Level + " (Exp: " + GameFunction.instance.ExpNow + "). What about yours?, Show me by playing SSSS in PlayStore...");
    }
    public void openCredit()
    {
        StoryScript.instance.showStoryBlock("CREDIT");
    }
    public void QuitGame()
    {
        Application.Quit();

    }

    /// <summary>
    /// Both use Unity's Social API, which shows the UI of whichever social platform is active.
    /// </summary>
    public void openAchievement()
    {
        Social.ShowAchievementsUI();
    }

    public void openLeaderBoard()
    {
        Social.ShowLeaderboardUI();
    }

    /// <summary>
    /// Does nothing unless userSignedIn is true. The quest UI callback sends an acceptance request
    /// to AcceptQuest and a milestone claim to ClaimMilestone; other results are ignored.
    /// </summary>
    public void openQuest()
    {
        if (GameFunction.instance.userSignedIn)
        {
            PlayGamesPlatform.Instance.Quests.ShowAllQuestsUI((result, quest, milestone) =>
            {
                if (result == QuestUiResult.UserRequestsQuestAcceptance)
                {
                    AcceptQuest(quest);
                }
                else if (result == QuestUiResult.UserRequestsMilestoneClaiming)
                {
                    ClaimMilestone(milestone);
                }
            });
        }
    }

    /// <summary>
    /// Sends the quest chosen in the quest UI to Play Games for acceptance.
    /// </summary>
    private void AcceptQuest(IQuest toAccept)
    {
        PlayGamesPlatform.Instance.Quests.Accept(toAccept, (status, quest) =>
        {
            if (status == QuestAcceptStatus.Success)
            {
            }
        });
    }

    /// <summary>
    /// On a successful claim, the milestone's reward data is read as UTF-8 text of '|'-separated
    /// entries. "Coin=50|Gem=2" adds 50 coins and 2 gems, and an entry containing neither word is
    /// skipped.
    /// </summary>
    private void ClaimMilestone(IQuestMilestone toClaim)
    {
        PlayGamesPlatform.Instance.Quests.ClaimMilestone(toClaim, (status, quest, milestone) =>
        {
            if (status == QuestClaimMilestoneStatus.Success)
            {
                string[] rewardlist = System.Text.Encoding.UTF8.GetString(milestone.CompletionRewardData).Split('|');
                for (int i = 0; i < rewardlist.Length; i++)
                {
                    if (rewardlist[i].Contains("Coin"))
                    {
                        // Field 1 after '=' must be an integer; int.Parse throws if it is absent
                        // or not a number.
                        GameFunction.instance.addCoin(int.Parse(rewardlist[i].Split('=')[1]));
                    }
                    else if (rewardlist[i].Contains("Gem"))
                    {
                        GameFunction.instance.addGem(int.Parse(rewardlist[i].Split('=')[1]));
                    }
                }

            }
        });
    }
    #endregion

    #region Inventory
    public void ClickItem(int I)
    {

        SelectItemI = I;
        SelectItem = GameFunction.instance.Inventory[I];
        // Both prices are shown even when the buttons end up disabled.
        InventoryPanel.transform.Find("GoldBtn_Coin").Find("Cost").GetComponent<Text>().text = SelectItem.getGoldenDustCoin() + "";
        InventoryPanel.transform.Find("GoldBtn_Gem").Find("Cost").GetComponent<Text>().text = SelectItem.getGoldenDustGem() + "";
        // Golden dust is offered only for an item with UseTime exactly 1 that is not the hand or
        // nothing code. Each currency button is enabled only if the player can afford that price.
        if (SelectItem.UseTime == 1 && SelectItem.Code != "hand" && SelectItem.Code != "nothing")
        {
            if (GameFunction.instance.Coin >= SelectItem.getGoldenDustCoin())
            {
                InventoryPanel.transform.Find("GoldBtn_Coin").GetComponent<Button>().interactable = true;
            }
            else
            {
                InventoryPanel.transform.Find("GoldBtn_Coin").GetComponent<Button>().interactable = false;
            }
            if (GameFunction.instance.Gem >= SelectItem.getGoldenDustGem())
            {
                InventoryPanel.transform.Find("GoldBtn_Gem").GetComponent<Button>().interactable = true;
            }
            else
            {
                InventoryPanel.transform.Find("GoldBtn_Gem").GetComponent<Button>().interactable = false;
            }
        }
        else
        {
            InventoryPanel.transform.Find("GoldBtn_Coin").GetComponent<Button>().interactable = false;
            InventoryPanel.transform.Find("GoldBtn_Gem").GetComponent<Button>().interactable = false;
        }
        InventoryPanel.transform.Find("EquipBtn").GetComponent<Button>().interactable = true;
        //Set Detail
        InventoryPanel.transform.Find("DetailBar").Find("Detail_Name").GetComponent<Text>().text = SelectItem.Name;
        InventoryPanel.transform.Find("DetailBar").Find("Detail_Atk").GetComponent<Text>().text = SelectItem.Atk + "";
        InventoryPanel.transform.Find("DetailBar").Find("Detail_Crit").GetComponent<Text>().text = SelectItem.Crit + "";
        InventoryPanel.transform.Find("DetailBar").Find("Detail_Def").GetComponent<Text>().text = SelectItem.Def + "";
        InventoryPanel.transform.Find("DetailBar").Find("Detail_AttackType").GetComponent<Text>().text = SelectItem.AttackType;
        InventoryPanel.transform.Find("DetailBar").Find("Detail_Rarity").GetComponent<Text>().text = string.Empty;
        // Rarity and Difficulty are drawn as repeated "I" characters, so rarity 3 shows "III" and
        // 0 shows nothing.
        for (var i = 0; i < SelectItem.Rarity; i++)
        {
            InventoryPanel.transform.Find("DetailBar").Find("Detail_Rarity").GetComponent<Text>().text += "I";
        }
        InventoryPanel.transform.Find("DetailBar").Find("Detail_Grade").GetComponent<Text>().text = string.Empty;
        for (var i = 0; i < SelectItem.Difficulty; i++)
        {
            InventoryPanel.transform.Find("DetailBar").Find("Detail_Grade").GetComponent<Text>().text += "I";
        }

        //Switch Display
        if (show != null)
        {
            Destroy(show);
        }
        // The new preview is reparented to the panel and placed at a fixed local point.
        show = SelectItem.getShowContainer(InventoryPanel.transform);
        show.transform.SetParent(InventoryPanel.transform);
        show.transform.localPosition = new Vector3(80f, 407f, 0);
    }
    /// <summary>
    /// Toggles inventory index i as a merge candidate and recolours its button: green for selected,
    /// or white, red on hover and grey when pressed for unselected. Merge needs at least two
    /// selections, and both golden-dust buttons are disabled.
    /// </summary>
    public void PressItem(int i, bool add)
    {
        ColorBlock colors = showItem[i].GetComponent<Button>().colors;
        colors.normalColor = Color.white;
        colors.highlightedColor = Color.red;
        colors.pressedColor = Color.grey;
        if (add)
        {
            itemsPressed.Add(i);
            showItem[i].GetComponent<Outline>().effectColor = Color.green;
            colors.normalColor = Color.green;
            colors.highlightedColor = Color.green;
            colors.pressedColor = Color.green;
            showItem[i].GetComponent<Button>().colors = colors;
        }
        else
        {
            // List<int>.Remove removes the value i, not the element at position i.
            itemsPressed.Remove(i);
            showItem[i].GetComponent<Outline>().effectColor = Color.clear;
            showItem[i].GetComponent<Button>().colors = colors;
        }
        // Two or more selections enable Merge; one or none disables it.
        if (itemsPressed.Count > 1)
        {
            InventoryPanel.transform.Find("MergeBtn").GetComponent<Button>().interactable = true;
        }
        else
        {
            InventoryPanel.transform.Find("MergeBtn").GetComponent<Button>().interactable = false;
        }

        InventoryPanel.transform.Find("GoldBtn_Coin").GetComponent<Button>().interactable = false;
        InventoryPanel.transform.Find("GoldBtn_Gem").GetComponent<Button>().interactable = false;
    }
    /// <summary>
    /// Consumes every selected item and creates one new item. OriginalRarity is the highest rarity
    /// selected, TotalRarity the sum, and the upgrade threshold is 2^OriginalRarity. Three rarity-2
    /// items sum to 6, reach the threshold of 4, and always become rarity 3 with 2 left over for
    /// the stat bonus.
    /// </summary>
    public void MergeItem()
    {
        int TotalRarity = 0;
        int OriginalRarity = 0;
        // Sorting highest first means that if RemoveInventory shortens the list, each removal
        // leaves the lower indices still pointing at their items.
        itemsPressed.Sort();
        itemsPressed.Reverse();
        for (int a = 0; a < itemsPressed.Count; a++)
        {
            // Each item is read by its index before it is removed.
            WeaponScript item = GameFunction.instance.Inventory[itemsPressed[a]];

            TotalRarity += item.Rarity;
            if (item.Rarity > OriginalRarity)
            {
                OriginalRarity = item.Rarity;
            }
            item.RemoveInventory();
        }

        WeaponScript newitem;
        // Rarity 3 gives a threshold of 8, and rarity 0 a threshold of 1.
        var PowOriginalRarity = Mathf.RoundToInt(Mathf.Pow(2, OriginalRarity));
        // Reaching the threshold upgrades without a roll. The threshold is then subtracted, so
        // only the excess feeds the bonus.
        if (TotalRarity >= PowOriginalRarity && OriginalRarity < 6)
        {
            newitem = GameFunction.instance.Weaponlist.RandomWeaponByRarity(OriginalRarity + 1);
            TotalRarity -= PowOriginalRarity;
        }
        else
        {
            // Below the threshold the upgrade is a 1 in (threshold - sum) roll. Example: two
            // rarity-3 items sum to 6, so Range(0, 2) gives a one in two chance. Rarity 6 is the
            // highest there is, so it never upgrades here either.
            if (UnityEngine.Random.Range(0, PowOriginalRarity - TotalRarity) == 0 && OriginalRarity < 6)
            {
                newitem = GameFunction.instance.Weaponlist.RandomWeaponByRarity(OriginalRarity + 1);
            }
            else
            {
                newitem = GameFunction.instance.Weaponlist.RandomWeaponByRarity(OriginalRarity);
            }
            // Without the guaranteed upgrade, only the highest item's rarity is subtracted. Two
            // rarity-3 items leave 6 - 3 = 3 for the bonus, whether or not the roll upgraded.
            TotalRarity -= OriginalRarity;
        }
        if (newitem.Part == "Weapon")
        {
            // Integer division: a leftover of 2 at rarity 3 adds 0 Atk. If every merged item has
            // rarity 0, the leftover is 0 and is divided by 1.
            newitem.Atk += TotalRarity / Mathf.Max(OriginalRarity, 1) + Mathf.RoundToInt(UnityEngine.Random.Range(0f, 1f) * newitem.BonusAtk);
        }
        else if (newitem.Part == "Body")
        {
            // Body items get only the leftover share, with no random part.
            newitem.Def += TotalRarity / Mathf.Max(OriginalRarity, 1);
        }

        // StartCoroutine runs MergeItemAnim up to its first yield at once, so it starts animating
        // the old buttons in showItem, which stay in place because the panel has not been rebuilt.
        StartCoroutine(MergeItemAnim(newitem));

        newitem.AddInventory();
        // Counts every item the player obtains; openStatus shows it as Total Equipment Get.
        GameFunction.instance.a_maxItem++;
        InventoryPanel.transform.Find("MergeBtn").GetComponent<Button>().interactable = false;
    }
    /// <summary>
    /// Animates each merged button onto a ring around its fourth ancestor. The button moves to
    /// radius 2 within 0.5 s, then to radius 1 after a 1 s delay, then shrinks to zero after 1.5 s.
    /// It then shows the new item, clears itemsPressed and closes the inventory.
    /// </summary>
    IEnumerator MergeItemAnim(WeaponScript newitem)
    {
        for (int a = 0; a < itemsPressed.Count; a++)
        {
            Vector3 center = showItem[itemsPressed[a]].transform.parent.parent.parent.parent.position;
            showItem[itemsPressed[a]].transform.SetParent(showItem[itemsPressed[a]].transform.parent.parent.parent.parent);
            PlayerScript.instance.PlaySound(SoundList.instance.crack);
            // The angle is 2π·a/count, so four items sit at 0°, 90°, 180° and 270° around the
            // centre.
            iTween.MoveTo(showItem[itemsPressed[a]], iTween.Hash("x", center.x + 2 * Mathf.Cos(Mathf.PI * 2 * a / itemsPressed.Count), "y", center.y + 2 * Mathf.Sin(Mathf.PI * 2 * a / itemsPressed.Count), "time", 0.5f));
            iTween.MoveTo(showItem[itemsPressed[a]], iTween.Hash("x", center.x + 1 * Mathf.Cos(Mathf.PI * 2 * a / itemsPressed.Count), "y", center.y + 1f * Mathf.Sin(Mathf.PI * 2 * a / itemsPressed.Count), "time", 1f, "delay", 1f));
            iTween.ScaleTo(showItem[itemsPressed[a]], iTween.Hash("x", 0, "y", 0, "time", 1f, "delay", 1.5f));
            yield return GameFunction.WaitTime[0];
        }
        yield return GameFunction.WaitTime[2];
        PlayerScript.instance.PlaySound(SoundList.instance.gem);
        instance.ShowItemScreen(newitem);

        itemsPressed.Clear();

        // Closing destroys every button, including the animated ones, and shows the banner, which
        // the next call removes again while the item screen is up.
        openInventory(false);
        //Ads
        admob.Admob.Instance().removeBanner("defaultBanner");
    }
    /// <summary>
    /// The Equip button is enabled only by ClickItem, which is what sets SelectItem.
    /// </summary>
    public void equipAsCostume()
    {
        SelectItem.Equip();
        PlayerScript.instance.PlaySound(SoundList.instance.wearing);
    }

    /// <summary>
    /// Pays the coin price and records it as spent, then raises UseTime from 1 to 2. ClickItem
    /// requires UseTime == 1, so the item cannot be dusted again. The yellow tint at half alpha
    /// matches the one SetNewInventory gives items with UseTime above 1.
    /// </summary>
    public void goldenDust_Coin()
    {
        GameFunction.instance.Coin -= SelectItem.getGoldenDustCoin();
        GameFunction.instance.a_totalSpendCoin += SelectItem.getGoldenDustCoin();
        setCoinUI();
        SelectItem.UseTime++;

        InventoryPanel.transform.Find("GoldBtn_Coin").GetComponent<Button>().interactable = false;
        InventoryPanel.transform.Find("GoldBtn_Gem").GetComponent<Button>().interactable = false;
        showItem[SelectItemI].GetComponent<Image>().color = Color.yellow - new Color(0, 0, 0, 0.5f);
    }
    /// <summary>
    /// Gem counterpart of goldenDust_Coin, with the same UseTime change and tint.
    /// </summary>
    public void goldenDust_Gem()
    {
        GameFunction.instance.Gem -= SelectItem.getGoldenDustGem();
        GameFunction.instance.a_totalSpendGem += SelectItem.getGoldenDustGem();
        setGemUI();
        SelectItem.UseTime++;
        InventoryPanel.transform.Find("GoldBtn_Coin").GetComponent<Button>().interactable = false;
        InventoryPanel.transform.Find("GoldBtn_Gem").GetComponent<Button>().interactable = false;
        showItem[SelectItemI].GetComponent<Image>().color = Color.yellow - new Color(0, 0, 0, 0.5f);
    }
    #endregion

    //UI
    public void setNameUI()
    {
        NameText.text = GameFunction.instance.Name;
    }
    public void setPillUI()
    {
        // Adding "" turns the number into its decimal text.
        PillText.text = GameFunction.instance.Pill + "";
    }

    public void setCoinUI()
    {
        CoinText.text = GameFunction.instance.Coin + "";

    }
    public void setGemUI()
    {
        GemText.text = GameFunction.instance.Gem + "";
    }
    public void setLevelExpUI()
    {
        // With ExpNow 30 and ExpNext 120, the label shows 90 to go and the bar fills to 0.25. The
        // float cast keeps the division from truncating to 0.
        NextText.text = (GameFunction.instance.ExpNext - GameFunction.instance.ExpNow).ToString();
        LevelText.text = GameFunction.instance.Level.ToString();
        ExpBar.GetComponent<Image>().fillAmount = GameFunction.instance.ExpNow / (float)GameFunction.instance.ExpNext;
    }

    /// <summary>
    /// Always stops the current track first. An empty name therefore just silences the music, while
    /// an unknown non-empty name restarts whatever clip was last set.
    /// </summary>
    public void SoundPlay(string name)
    {
        // Each clip sets its own looping: boss_1 and story play once, the others loop.
        audioSource.Stop();
        if (name == "home")
        {
            audioSource.clip = home;
            audioSource.loop = true;
        }
        else if (name == "run")
        {
            audioSource.clip = run;
            audioSource.loop = true;
        }
        else if (name == "boss_1")
        {
            audioSource.clip = boss_1;
            audioSource.loop = false;
        }
        else if (name == "boss_2")
        {
            audioSource.clip = boss_2;
            audioSource.loop = true;
        }
        else if (name == "preboss")
        {
            audioSource.clip = preboss;
            audioSource.loop = true;
        }
        else if (name == "story")
        {
            audioSource.clip = story;
            audioSource.loop = false;
        }
        else if (name == "ending")
        {
            audioSource.clip = ending;
            audioSource.loop = true;
        }
        if (name != string.Empty)
            audioSource.Play();
    }

    /// <summary>
    /// Drops entries with no Code, sorts the inventory, sizes both scroll contents and spawns one
    /// button per entry under the scroll view named for its Part. The sort reorders Inventory
    /// itself, so ClickItem and MergeItem indices refer to this new order.
    /// </summary>
    public void SetNewInventory()
    {
        //Clean if name is null
        {
            for (int i = 0; i < GameFunction.instance.Inventory.Count; i++)
            {
                if (GameFunction.instance.Inventory[i].Code == null || GameFunction.instance.Inventory[i].Code == string.Empty)
                {
                    GameFunction.instance.Inventory.RemoveAt(i);
                    // Stepping back makes the loop check the element that RemoveAt shifted into
                    // slot i.
                    i--;
                }
            }
        }
        //Sort Inventory
        GameFunction.instance.Inventory.Sort((x, y) =>
        {
            if (x.Rarity != y.Rarity)
                return x.Rarity.CompareTo(y.Rarity);
            if (x.Name != y.Name)
                return x.Name.CompareTo(y.Name);
            else
                return (y.Atk + y.Crit).CompareTo(x.Atk + x.Crit);
        });

        Transform parent = null;
        Vector3 pos = new Vector3(145f, -130f, 0);

        // Both heights scale with the whole inventory count, at 180 per item for weapons and 150
        // per item for bodies.
        InventoryPanel.transform.Find("ScrollWeapon").Find("Viewport").Find("Content").GetComponent<RectTransform>().sizeDelta = new Vector2(0, GameFunction.instance.Inventory.Count * 180);
        InventoryPanel.transform.Find("ScrollBody").Find("Viewport").Find("Content").GetComponent<RectTransform>().sizeDelta = new Vector2(0, GameFunction.instance.Inventory.Count * 150);
        // Resets both lists to their top.
        InventoryPanel.transform.Find("ScrollWeapon").Find("Viewport").Find("Content").GetComponent<RectTransform>().localPosition = new Vector3(0f, 0f, 0f);
        InventoryPanel.transform.Find("ScrollBody").Find("Viewport").Find("Content").GetComponent<RectTransform>().localPosition = new Vector3(0f, 0f, 0f);

        for (int a = 0; a < GameFunction.instance.Inventory.Count; a++)
        {
            // The lambdas capture this per-iteration copy; capturing the for variable would give
            // every handler its final value.
            int i = a;
            // The child is "Scroll" + Part, so Part must be "Weapon" or "Body" for a matching
            // scroll view.
            parent = InventoryPanel.transform.Find("Scroll" + GameFunction.instance.Inventory[i].Part).Find("Viewport").Find("Content");
            Vector3 temp = parent.GetComponent<RectTransform>().localPosition;
            temp.Set(parent.GetComponent<RectTransform>().localPosition.x, 0, parent.GetComponent<RectTransform>().localPosition.z);
            // Rows are spaced 160 apart by the number of buttons already in that list: the first
            // at -130, the second at -290.
            pos.y = -130 - parent.childCount * 160;


            if (parent != null)
            {
                // Clicking the button selects this entry through ClickItem(i).
                GameObject show = GameFunction.instance.Inventory[i].getButton(parent, () =>
                {
                    ClickItem(i);
                });

                // A missing button is skipped and not added to showItem.
                if (show == null)
                    continue;
                if (show.GetComponent<LongPressGesture>() != null)
                {
                    show.GetComponent<LongPressGesture>().LongPressed += (sender, e) =>
                    {
                        // A long press toggles the entry: an already selected one is unpressed and
                        // nudged down, any other is pressed and nudged up.
                        if (itemsPressed.Contains(i) && itemsPressed.Count > 0)
                        {
                            //Unpress
                            PressItem(i, false);
                            iTween.PunchPosition(show, new Vector3(0f, -1f, 0f), 0.5f);
                        }
                        else
                        {
                            //Press I
                            PressItem(i, true);
                            iTween.PunchPosition(show, new Vector3(0f, 1f, 0f), 0.5f);
                        }
                    };
                }
                show.transform.localPosition = pos;
                // Items with UseTime above 1 have already had golden dust and get the same yellow
                // tint the golden-dust methods apply.
                if (GameFunction.instance.Inventory[i].UseTime > 1)
                    show.GetComponent<Image>().color = Color.yellow - new Color(0, 0, 0, 0.5f);
                showItem.Add(show);
            }
        }
    }


    #region ShopMenu
    /// <summary>
    /// Preloads the ads and spawns one clone of the Promotion_1 template per ShopList entry,
    /// stacked downward. Clicking an entry shows the ad for Ads entries; otherwise it points the
    /// shared coin, gem and money buttons at that entry.
    /// </summary>
    public void SetNewShop()
    {
        // These ad loads and the Unity Ads initialisation run every time the shop is opened.
        admob.Admob.Instance().loadRewardedVideo("YOUR_ADMOB_REWARDED_VIDEO_ID");

        admob.Admob.Instance().loadInterstitial();
        Advertisement.Initialize("YOUR_UNITY_ADS_GAME_ID");


        Transform parent = ShopPanel.transform.Find("Scroll View").Find("Viewport").Find("Content");

        #region Prepare Button Payment
        // Promotion_1 stays in the content as the template, and the first clone lands exactly on
        // its position.
        Transform temp = parent.Find("Promotion_1");
        Vector3 pos = temp.GetComponent<RectTransform>().anchoredPosition;
        Button BuyBtn_Coin = ShopPanel.transform.Find("Scroll View").Find("BuyBtn_Coin").GetComponent<Button>();
        Button BuyBtn_Gem = ShopPanel.transform.Find("Scroll View").Find("BuyBtn_Gem").GetComponent<Button>();
        Button BuyBtn_Money = ShopPanel.transform.Find("Scroll View").Find("BuyBtn_Money").GetComponent<Button>();
        #endregion


        // Entries are spaced by the template height plus 10, so with a height of 200 the entry at
        // index 2 sits 420 below the first.
        float space = temp.GetComponent<RectTransform>().sizeDelta.y + 10f;
        #region Set Products
        for (int i = 0; i < ShopList.Length; i++)
        {
            int num = i;
            // The position passed to Instantiate is a world position, so the next line sets
            // anchoredPosition to place the entry inside the content.
            Transform tempSpawn = GameObject.Instantiate(temp, pos + new Vector3(0, -(space * i), 0), Quaternion.identity, parent);
            tempSpawn.GetComponent<RectTransform>().anchoredPosition = pos + new Vector3(0, -(space * i));
            tempSpawn.GetComponent<Image>().sprite = ShopListSprite[i];
            // Replaced by the real handler below before it is attached to the entry.
            UnityEngine.Events.UnityAction ua = () => { Debug.Log("Click Nothing"); };

            // Registered in showItem so openStore(false) destroys the clone.
            showItem.Add(tempSpawn.gameObject);
            //Split to Amount, Coin, Gem
            string[] type = ShopList[i].Split('_');
            int Amount = int.Parse(type[1]);
            int Coin = int.Parse(type[2]);
            int Gem = int.Parse(type[3]);
            string Money = string.Empty;
            int RarityFrom = 0;
            //Set Cost to Money if Money axist
            if (Coin == 0 && Gem == 0)
            {
                // When both prices are 0, field 4 is a store product ID. Its localized price is
                // shown, or the price label is hidden if the product is not found.
                Money = type[4];
                Product product = Purchaser.getProduct(Money);
                if (product != null)
                {

                    tempSpawn.transform.Find("Price").GetComponent<Text>().text = product.metadata.localizedPriceString;
                }
                else
                {
                    tempSpawn.transform.Find("Price").gameObject.SetActive(false);
                }
            }
            //Take Item Weapon-BodyRarity_AmountAndStarRarity_Coin_Gem_Money
            if (ShopList[i].IndexOf("Item") > -1)
            {
                RarityFrom = int.Parse(type[0].Split(':')[1]);
            }

            #region Action
            // These are added to a buy button before buyClicked, so the price is taken before the
            // reward is granted.
            UnityEngine.Events.UnityAction useCoin = () =>
            {
                GameFunction.instance.Coin -= Coin;
                GameFunction.instance.a_totalSpendCoin += Coin;
            };
            UnityEngine.Events.UnityAction useGem = () =>
            {
                GameFunction.instance.Gem -= Gem;
                GameFunction.instance.a_totalSpendGem += Gem;
            };
            // For coin and gem entries, grants Amount for each keyword found anywhere in the entry
            // string, so a string containing two keywords grants both. For a money entry it adds
            // nothing and only refreshes the labels and resets the buttons.
            UnityEngine.Events.UnityAction buyClicked = () =>
            {
                if (Money == string.Empty)
                {
                    if (ShopList[num].IndexOf("Coin") > -1)
                    {
                        GameFunction.instance.Coin += Amount;
                    }
                    if (ShopList[num].IndexOf("Gem") > -1)
                    {
                        GameFunction.instance.Gem += Amount;
                    }
                    if (ShopList[num].IndexOf("Pill") > -1)
                    {
                        GameFunction.instance.Pill += Amount;
                    }
                    if (ShopList[num].IndexOf("Item") > -1)
                    {
                        List<WeaponScript> items = new List<WeaponScript>();
                        // Each item gets a random bonus of 20 to 60 percent of BonusAtk, added to
                        // Atk for weapons and to Def otherwise; body items also scale by BonusAtk.
                        for (int a = 0; a < Amount; a++)
                        {
                            WeaponScript tempitem = GameFunction.instance.Weaponlist.RandomWeaponByRarity(RarityFrom);
                            if (tempitem.Part == "Weapon")
                            {
                                tempitem.Atk += Mathf.RoundToInt(UnityEngine.Random.Range(0.2f, 0.6f) * tempitem.BonusAtk);

                            }
                            else
                            {
                                tempitem.Def += Mathf.RoundToInt(UnityEngine.Random.Range(0.2f, 0.6f) * tempitem.BonusAtk);
                            }
                            tempitem.AddInventory();
                            GameFunction.instance.a_maxItem++;
                            items.Add(tempitem);
                        }
                        // Shows the bought items one screen at a time.
                        StartCoroutine(ShowItemsQ(items));
                    }
                }
                setCoinUI();
                setGemUI();
                setPillUI();
                // After a purchase the buttons are disabled, so buying again means clicking the
                // entry again.
                BuyBtn_Coin.interactable = false;
                BuyBtn_Gem.interactable = false;
                BuyBtn_Money.gameObject.SetActive(false);
            };
            // Clicking an entry first disables every buy button, which also clears any state left
            // by a previously clicked entry.
            ua = () =>
            {
                BuyBtn_Coin.interactable = false;
                BuyBtn_Gem.interactable = false;
                BuyBtn_Money.gameObject.SetActive(false);
                // An Ads entry shows an AdMob interstitial if one is ready, and also a Unity ad if
                // one is ready, so both can appear. Only a Unity ad watched to the end adds 3
                // gems.
                if (ShopList[num].IndexOf("Ads") > -1)
                {
                    if (admob.Admob.Instance().isInterstitialReady())
                    {
                        admob.Admob.Instance().showInterstitial();
                    }
                    if (Advertisement.IsReady())
                    {
                        Advertisement.Show(new ShowOptions
                        {
                            resultCallback = result =>
                            {
                                switch (result)
                                {
                                    case ShowResult.Finished:
                                        {
                                            GameFunction.instance.Gem += 3;
                                            GameFunction.instance.Notification(GameFunction.instance.FlyingNoti,
                                                new Vector3(0f, 0f, 0f), "You got 3 Gem from watching ads!");
                                            break;
                                        }
                                    case ShowResult.Skipped:
                                        {
                                            GameFunction.instance.Notification(GameFunction.instance.FlyingNoti,
                                                new Vector3(0f, 0f, 0f), "You can't get reward from skiping ads...");
                                            break;
                                        }
                                    case ShowResult.Failed:
                                        {
                                            GameFunction.instance.Notification(GameFunction.instance.FlyingNoti,
                                                new Vector3(0f, 0f, 0f), "Try Again next time :(");
                                            break;
                                        }
                                }
                                setCoinUI();
                                setGemUI();
                                setPillUI();
                            }
                        });
                    }
                    else
                    {
                        GameFunction.instance.Notification(GameFunction.instance.FlyingNoti,
                        new Vector3(0f, 0f, 0f), "Ads is not available yet, Try again next time :(");
                    }
                }
                else
                {
                    // The coin button is enabled only when the entry has a coin price and the
                    // player can pay it. RemoveAllListeners drops the handlers of the previously
                    // clicked entry.
                    if (Coin > 0 && GameFunction.instance.Coin >= Coin)
                    {
                        BuyBtn_Coin.onClick.RemoveAllListeners();
                        BuyBtn_Coin.interactable = true;
                        BuyBtn_Coin.onClick.AddListener(useCoin);
                        BuyBtn_Coin.onClick.AddListener(buyClicked);
                    }
                    if (Gem > 0 && GameFunction.instance.Gem >= Gem)
                    {
                        BuyBtn_Gem.onClick.RemoveAllListeners();
                        BuyBtn_Gem.interactable = true;
                        BuyBtn_Gem.onClick.AddListener(useGem);
                        BuyBtn_Gem.onClick.AddListener(buyClicked);
                    }
                    // Money entries show the money button. Its first listener starts the store
                    // purchase, and buyClicked then resets the buttons.
                    if (Money != string.Empty)
                    {
                        BuyBtn_Money.onClick.RemoveAllListeners();
                        BuyBtn_Money.gameObject.SetActive(true);
                        BuyBtn_Money.onClick.AddListener(() =>
                        {
                            Purchaser.instance.BuyProductID(Money);
                        });
                        BuyBtn_Money.onClick.AddListener(buyClicked);
                    }
                }

            };
            #endregion
            // Attaches the handler now; it reads the player's balances at click time.
            tempSpawn.GetComponent<Button>().onClick.AddListener(ua);
        }
        #endregion
    }
    /// <summary>
    /// Shows one item screen at a time, polling every frame until that screen's close flag is set
    /// before creating the next.
    /// </summary>
    IEnumerator ShowItemsQ(List<WeaponScript> Items)
    {
        foreach (var item in Items)
        {
            GameObject show = ShowItemScreen(item);
            while (!show.GetComponent<ItemShow>().close)
            {
                yield return null;
            }
        }
    }
    #endregion

    #region ItemShow
    /// <summary>
    /// Instantiates the ItemShow prefab, renders it through the main camera at plane distance 1 on
    /// the Front sorting layer, and builds the item's button and detail container inside it. Each
    /// new object copies the local position and scale of the prefab's item or itemtab object, then
    /// the ItemShow fields are pointed at the new objects.
    /// </summary>
    public GameObject ShowItemScreen(WeaponScript item)
    {
        GameObject itemShow = Instantiate(ItemShow);
        itemShow.GetComponent<Canvas>().worldCamera = Camera.main;
        itemShow.GetComponent<Canvas>().planeDistance = 1f;
        itemShow.GetComponent<Canvas>().sortingLayerName = "Front";
        GameObject temp = item.getButton(itemShow.transform, null);
        temp.transform.localPosition = itemShow.GetComponent<ItemShow>().item.transform.localPosition;
        temp.transform.localScale = itemShow.GetComponent<ItemShow>().item.transform.localScale;
        // Sibling index 1 places the new object second among the canvas children for draw order.
        temp.transform.SetSiblingIndex(1);
        itemShow.GetComponent<ItemShow>().item = temp;
        GameObject temp2 = item.getShowContainer(itemShow.transform);
        temp2.transform.localPosition = itemShow.GetComponent<ItemShow>().itemtab.transform.localPosition;
        temp2.transform.localScale = itemShow.GetComponent<ItemShow>().itemtab.transform.localScale;
        temp2.transform.SetSiblingIndex(1);
        itemShow.GetComponent<ItemShow>().itemtab = temp2;
        return itemShow;
    }
    #endregion

    #region ItemLose
    /// <summary>
    /// Same construction as ShowItemScreen, using the ItemLose prefab and its item and itemtab
    /// objects.
    /// </summary>
    public GameObject LoseItemScreen(WeaponScript item)
    {
        GameObject itemLose = Instantiate(ItemLose);
        itemLose.GetComponent<Canvas>().worldCamera = Camera.main;
        itemLose.GetComponent<Canvas>().planeDistance = 1f;
        itemLose.GetComponent<Canvas>().sortingLayerName = "Front";
        GameObject temp = item.getButton(itemLose.transform, null);
        temp.transform.localPosition = itemLose.GetComponent<ItemLose>().item.transform.localPosition;
        temp.transform.localScale = itemLose.GetComponent<ItemLose>().item.transform.localScale;
        temp.transform.SetSiblingIndex(1);
        itemLose.GetComponent<ItemLose>().item = temp;
        GameObject temp2 = item.getShowContainer(itemLose.transform);
        temp2.transform.localPosition = itemLose.GetComponent<ItemLose>().itemtab.transform.localPosition;
        temp2.transform.localScale = itemLose.GetComponent<ItemLose>().itemtab.transform.localScale;
        temp2.transform.SetSiblingIndex(1);
        itemLose.GetComponent<ItemLose>().itemtab = temp2;
        return itemLose;
    }
    /// <summary>
    /// Shows lost items one at a time, waiting each frame until the current ItemLose screen reports
    /// close.
    /// </summary>
    IEnumerator LoseItemsQ(List<WeaponScript> Items)
    {
        foreach (var item in Items)
        {
            GameObject show = LoseItemScreen(item);
            while (!show.GetComponent<ItemLose>().close)
            {
                yield return null;
            }
        }
    }
    #endregion

}
