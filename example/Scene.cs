// The game's scene, built in code in its plainest working form: the objects, components, inspector
// values and button wiring that Unity would load from the scene file (shared/SCENE.md). Sprites and
// clips are blank placeholders. The tests build the same scene from here.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TouchScript.Gestures;
using TouchScript.Layers;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

/// <summary>
/// Builds the whole scene in code. Build is the entry point; it hands Objects to EngineHost.Load
/// rather than calling it itself.
/// </summary>
public static class Scene
{
    /// <summary>
    /// GameHost.Wait divides by this value, so one second of waiting runs 30 frames.
    /// </summary>
    public const float FrameTime = 1f / 30f;

    /// <summary>A new start of the program with this scene loaded.</summary>
    public static void Build()
    {
        // MenuScript.isWindowOpen and WeaponSprite.sprites are static, so without these lines they
        // would keep values from an earlier Build in the same process.
        EngineHost.Reset();
        MenuScript.isWindowOpen = false;
        WeaponSprite.sprites.Clear();
        EngineHost.Load(Objects);
    }

    static GameObject Obj(string name, Transform parent, params Type[] types)
    {
        // The constructor adds the listed components. SetParent with worldPositionStays false
        // keeps the default local position of zero, so a new child sits at its parent's origin.
        GameObject go = new GameObject(name, types);
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    static GameObject Ui(string name, Transform parent, params Type[] types)
    {
        // RectTransform is put first in the list so that UI objects get it before the other
        // components such as Image or Text.
        return Obj(name, parent, types.Prepend(typeof(RectTransform)).ToArray());
    }

    /// <summary>
    /// The object is handed to EngineHost.Prefab, and what comes back is what callers keep as the
    /// template.
    /// </summary>
    static GameObject Prefab(string name, params Type[] types) { return EngineHost.Prefab(new GameObject(name, types)); }

    static Text Label(Transform parent, string name, string text = "")
    {
        Text label = Ui(name, parent, typeof(Text)).GetComponent<Text>();
        label.text = text;
        return label;
    }

    static Button Btn(Transform parent, string name, UnityAction click)
    {
        // Every button also gets an Image, and the given action is added as its click listener.
        Button button = Ui(name, parent, typeof(Image), typeof(Button)).GetComponent<Button>();
        button.onClick.AddListener(click);
        return button;
    }

    static GameObject Window(string name, Transform parent, UnityAction close)
    {
        // A window starts inactive and carries a CloseBtn child wired to the given close action.
        GameObject window = Ui(name, parent, typeof(Image));
        window.SetActive(false);
        Btn(window.transform, "CloseBtn", close);
        return window;
    }

    /// <summary>The inspector sets private [SerializeField] fields too.</summary>
    static void Set(object target, string field, object value)
    {
        // The field must be a non-public instance field declared on the target's own runtime type,
        // because GetField with these flags does not return private fields of base classes.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }

    /// <summary>
    /// The sample count is seconds times 44100, on one channel at 44100 Hz, not streamed. For
    /// example, 0.5 s gives 22050 samples and 30 s gives 1323000.
    /// </summary>
    static AudioClip Clip(string name, float seconds) { return AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false); }

    static WeaponScript Piece(string name, string code, string part, int rarity, int power, int bonus, int crit, string attackType, int difficulty)
    {
        // Power goes to Atk for weapons and to Def for everything else. Pencil gets Atk 10 and Def
        // 0, and Hoodie gets Atk 0 and Def 5. Type mirrors Part, and Collection is always "Dream".
        bool weapon = part == "Weapon";
        return new WeaponScript
        {
            Name = name, Code = code, Part = part, Type = part, Collection = "Dream", Rarity = rarity, Difficulty = difficulty,
            Atk = weapon ? power : 0, Def = weapon ? 0 : power, BonusAtk = bonus, Crit = crit, AttackType = attackType
        };
    }

    public static WeaponList Equipment()
    {
        // The Code of each piece, not its Name, becomes the names of child sprites on the boy and
        // the resource keys in Boy. Pencil, for example, uses "student".
        return new WeaponList
        {
            Weapons = new List<WeaponScript>
            {
                Piece("Bare Hand", "hand", "Weapon", 1, 5, 1, 5, "TAP", 1),
                Piece("Pencil", "student", "Weapon", 1, 10, 3, 10, "TAP", 1),
                Piece("Teddy", "teddy", "Weapon", 2, 40, 8, 20, "RUB", 1),
                Piece("Ruler", "ruler", "Weapon", 1, 12, 3, 12, "SWIPE", 1),
                Piece("Eraser", "eraser", "Weapon", 2, 25, 6, 15, "RUB", 2),
                Piece("Compass", "compass", "Weapon", 3, 45, 10, 25, "SWIPE", 2),
                Piece("Pillow", "pillow", "Weapon", 4, 70, 15, 35, "TAP", 2),
                Piece("Alarm Clock", "alarm", "Weapon", 5, 110, 25, 50, "SWIPE", 3),
                Piece("Dream Wand", "wand", "Weapon", 6, 180, 40, 80, "RUB", 3),
            },
            Bodys = new List<WeaponScript>
            {
                Piece("Nothing", "nothing", "Body", 1, 3, 1, 0, "", 1),
                Piece("School Uniform", "uniform", "Body", 1, 4, 1, 0, "", 1),
                Piece("Hoodie", "hoodie", "Body", 2, 5, 1, 0, "", 1),
                Piece("Raincoat", "raincoat", "Body", 3, 6, 2, 0, "", 1),
                Piece("Blanket Cape", "cape", "Body", 4, 8, 2, 0, "", 1),
                Piece("Knight Armor", "armor", "Body", 5, 10, 3, 0, "", 1),
                Piece("Star Pajamas", "starpj", "Body", 6, 12, 3, 0, "", 1),
            }
        };
    }

    /// <summary>
    /// These entries are handed to MenuScript unchanged, and a sprite named after each one is built
    /// in the same order.
    /// </summary>
    static readonly string[] ShopList =
    {
        "Coin_500_0_5", "Gem_10_1000_0", "Pill_3_100_2", "Item:2_1_300_0", "Item:3_3_0_30", "Ads_3_1_0", "Gem_100_0_0_gems100"
    };

    /// <summary>
    /// Each pair is a set name and its number of panels. ("STORY1", 3) becomes the panels STORY1_1
    /// to STORY1_3 in Story.
    /// </summary>
    static readonly (string name, int blocks)[] StorySets =
    {
        ("STORY1", 3), ("COUNTDOWN", 1), ("BOSSRUN", 2), ("BOSSFIGHT", 2), ("STORY2", 3), ("RUN", 1), ("BLOCK_JUMP", 1),
        ("BLOCK_LAVA", 1), ("BLOCK_SPEED", 1), ("BLOCK_BACK", 1), ("BLOCK_STOP", 1), ("BLOCK_GRAVITY", 1), ("MINIGAME", 1),
        ("LOSE+MENU", 2), ("CREDIT", 1), ("AFTERBOSS1", 2), ("AFTERBOSS2", 2), ("AFTERBOSS3", 2)
    };

    static void Objects()
    {
        // The tag makes Camera.main return this camera, and GameHost uses it for "tap screen" and
        // "flick".
        GameObject camera = Obj("Main Camera", null, typeof(Camera), typeof(TapGesture), typeof(FlickGesture), typeof(FullscreenLayer), typeof(VignetteAndChromaticAberration));
        camera.tag = "MainCamera";
        camera.transform.position = new Vector3(0, 0, -10);

        GameObject game = Obj("GAME", null, typeof(GameFunction), typeof(MenuScript), typeof(SoundList), typeof(StoryScript), typeof(Purchaser), typeof(AudioSource));
        GameFunction player = game.GetComponent<GameFunction>();
        MenuScript menu = game.GetComponent<MenuScript>();
        player.Name = "Tim";
        player.Coin = 200;
        player.Gem = 20;
        player.Pill = 5;
        // The chained assignment sets both fields to 1.
        player.lastPracticeLevel = player.unlockedLevel = 1;
        player.Weaponlist = Equipment();
        // GameHost.Report picks out root objects whose names end in "Noti(Clone)", which matches
        // copies of these two prefabs that carry the "(Clone)" suffix.
        player.SideNoti = Prefab("SideNoti", typeof(RectTransform), typeof(Text));
        player.FlyingNoti = Prefab("FlyingNoti", typeof(RectTransform), typeof(Text));
        player.TapSprite = Prefab("TapSprite", typeof(SpriteRenderer), typeof(CircleCollider2D), typeof(TapGesture));
        player.RubSprite = Prefab("RubSprite", typeof(SpriteRenderer), typeof(TransformGesture));
        // The RubSprite prefab gets a TimeCanvas child holding a TimeBar image.
        Ui("TimeBar", Ui("TimeCanvas", player.RubSprite.transform, typeof(Canvas)).transform, typeof(Image));
        player.SwipeSprite = Prefab("SwipeSprite", typeof(SpriteRenderer));

        SoundList sounds = game.GetComponent<SoundList>();
        // Every public AudioClip field of SoundList gets a blank half-second clip named after the
        // field, so a newly added clip field is filled without any change here.
        foreach (FieldInfo f in typeof(SoundList).GetFields().Where(f => f.FieldType == typeof(AudioClip)))
            f.SetValue(sounds, Clip(f.Name, 0.5f));
        menu.audioSource = game.GetComponent<AudioSource>();
        // The music fields are found by name and must be public. boss_1 lasts 8 s and the others
        // 30 s. GameHost.State prints the clip's name while music is playing.
        foreach (string clip in new[] { "home", "run", "boss_1", "boss_2", "preboss", "story", "ending" })
            typeof(MenuScript).GetField(clip).SetValue(menu, Clip(clip, clip == "boss_1" ? 8f : 30f));

        // The boy must exist before Run is built, because Run looks it up with GameObject.Find for
        // the owl's target.
        menu.Boy = Boy(player.Weaponlist);
        menu.BoyPosInMenu = new Vector3(-3, -2, 0);
        menu.BoyScaleInMenu = menu.BoyScaleInRun = Vector3.one;
        menu.MenuObject = Menu(menu);
        Windows(menu);
        menu.RunObject = Run();
        Story(game.GetComponent<StoryScript>());
        // Each feedback sprite is a root UI object with a Text child. It starts inactive and is
        // stored in the GameFunction field of the same name.
        foreach (string name in new[] { "DmgSprite", "GoodSprite", "GreatSprite", "PerfectSprite" })
        {
            GameObject sprite = Ui(name, null, typeof(Animator));
            Label(sprite.transform, "Text");
            sprite.SetActive(false);
            typeof(GameFunction).GetField(name).SetValue(player, sprite.transform);
        }
    }

    static GameObject Boy(WeaponList equipment)
    {
        GameObject boy = Obj("Boy", null, typeof(PlayerScript), typeof(Animator), typeof(AudioSource), typeof(CircleCollider2D));
        boy.tag = "Player";
        // Layer index 1 is "Sleepy", and GameHost.State reads the weight of that index.
        boy.GetComponent<Animator>().layers = new[] { "Base Layer", "Sleepy" };
        boy.GetComponent<PlayerScript>().HPCircle = Obj("HPCircle", boy.transform, typeof(SpriteRenderer));
        foreach (WeaponScript piece in equipment.Weapons.Concat(equipment.Bodys))
        {
            // Each piece gets a child named "<code>_sprite" that holds its code, plus a prefab
            // registered under "Equipment/ShowUI/<code>". Pencil, for example, gives
            // "student_sprite" and "Equipment/ShowUI/student".
            Obj(piece.Code + "_sprite", boy.transform, typeof(SpriteRenderer), typeof(WeaponSprite)).GetComponent<WeaponSprite>().code = piece.Code;
            EngineHost.Resource("Equipment/ShowUI/" + piece.Code, Prefab(piece.Code, typeof(RectTransform), typeof(Image), typeof(Button), typeof(Outline), typeof(LongPressGesture)));
        }
        return boy;
    }

    static GameObject Menu(MenuScript menu)
    {
        GameObject room = Obj("MenuObject", null, typeof(MenuClickScript));
        MenuClickScript click = room.GetComponent<MenuClickScript>();
        foreach (string name in new[] { "Window", "Bed", "Closet", "Board", "Radio", "Table" })
        {
            // Each room object has a collider and a TapGesture. Closet and Radio also get a
            // LongPressGesture for "hold", and each object is stored in the MenuClickScript field
            // of the same name.
            GameObject thing = Obj(name, room.transform, typeof(SpriteRenderer), typeof(CircleCollider2D), typeof(TapGesture));
            if (name == "Closet" || name == "Radio") thing.AddComponent<LongPressGesture>();
            typeof(MenuClickScript).GetField(name).SetValue(click, thing);
        }
        foreach (string name in new[] { "NameText", "CoinText", "GemText", "PillText", "NextText", "LevelText" })
            typeof(MenuScript).GetField(name).SetValue(menu, Label(room.transform, name));
        menu.ExpBar = Ui("ExpBar", room.transform, typeof(Image));
        Btn(room.transform, "OptionBtn", menu.switchOption);
        return room;
    }

    static void Windows(MenuScript menu)
    {
        // The windows are root objects, and each close button calls its open method with false.
        GameObject inventory = Window("InventoryPanel", null, () => menu.openInventory(false));
        Btn(inventory.transform, "EquipBtn", menu.equipAsCostume);
        // Each gold-dust button carries a child label named Cost.
        Label(Btn(inventory.transform, "GoldBtn_Coin", menu.goldenDust_Coin).transform, "Cost");
        Label(Btn(inventory.transform, "GoldBtn_Gem", menu.goldenDust_Gem).transform, "Cost");
        Btn(inventory.transform, "MergeBtn", menu.MergeItem);
        Transform detail = Ui("DetailBar", inventory.transform).transform;
        foreach (string name in new[] { "Detail_Name", "Detail_Atk", "Detail_Crit", "Detail_Def", "Detail_AttackType", "Detail_Rarity", "Detail_Grade" })
            Label(detail, name);
        foreach (string list in new[] { "ScrollWeapon", "ScrollBody" })
            Ui("Content", Ui("Viewport", Ui(list, inventory.transform).transform).transform);
        // The panel fields are private serialized fields, so they are set through reflection.
        Set(menu, "InventoryPanel", inventory);

        GameObject shop = Window("ShopPanel", null, () => menu.openStore(false));
        Transform scroll = Ui("Scroll View", shop.transform).transform;
        // The shop has a single entry, 600 by 150, with a Price label.
        GameObject entry = Ui("Promotion_1", Ui("Content", Ui("Viewport", scroll).transform).transform, typeof(Image), typeof(Button));
        entry.GetComponent<RectTransform>().sizeDelta = new Vector2(600, 150);
        Label(entry.transform, "Price");
        // The coin and gem buy buttons start non-interactable, and the money button starts
        // inactive.
        Btn(scroll, "BuyBtn_Coin", null).interactable = false;
        Btn(scroll, "BuyBtn_Gem", null).interactable = false;
        Btn(scroll, "BuyBtn_Money", null).gameObject.SetActive(false);
        menu.ShopList = ShopList;
        // Sprite i is named after entry i, so the two arrays line up by index.
        menu.ShopListSprite = ShopList.Select(s => new Sprite { name = s }).ToArray();
        Set(menu, "ShopPanel", shop);

        GameObject status = Window("StatusPanel", null, () => menu.openStatus(false));
        Label(status.transform, "NameText");
        Label(Ui("Content", Ui("Viewport", Ui("Scroll View", status.transform).transform).transform).transform, "Text");
        Set(menu, "StatusPanel", status);

        GameObject option = Window("OptionPanel", null, () => menu.openOption(false));
        // The graphics button carries a QText label.
        Label(Btn(option.transform, "GraphicBtn", menu.switchGraphic).transform, "QText");
        Btn(option.transform, "ShareBtn", menu.ShareScore);
        Btn(option.transform, "CreditBtn", menu.openCredit);
        Btn(option.transform, "QuitBtn", menu.QuitGame);
        Btn(option.transform, "AchievementBtn", menu.openAchievement);
        Btn(option.transform, "LeaderBoardBtn", menu.openLeaderBoard);
        Btn(option.transform, "QuestBtn", menu.openQuest);
        Set(menu, "OptionPanel", option);

        menu.ItemContainerUI = Prefab("ItemContainerUI", typeof(RectTransform), typeof(Image));
        // The item container template gets six empty labels named for the item's fields.
        foreach (string name in new[] { "ItemNameTxt", "ItemAtkTxt", "ItemDefTxt", "ItemColTxt", "ItemRarTxt", "ItemDifTxt" })
            Label(menu.ItemContainerUI.transform, name);

        // In the item reveal prefab the Egg button calls Smash and CloseBtn calls Close. Egg1 and
        // Egg2 are blank sprites, and the effect image starts fully transparent.
        menu.ItemShow = Prefab("ItemShow", typeof(RectTransform), typeof(Canvas), typeof(Animator), typeof(ItemShow));
        ItemShow show = menu.ItemShow.GetComponent<ItemShow>();
        show.item = Ui("Item", show.transform);
        show.itemtab = Ui("ItemTab", show.transform);
        show.CloseBtn = Btn(show.transform, "CloseBtn", show.Close).gameObject;
        show.Egg = Btn(show.transform, "Egg", show.Smash).gameObject;
        show.Egg1 = new Sprite();
        show.Egg2 = new Sprite();
        show.Effect = Ui("Effect", show.transform, typeof(Image)).GetComponent<Image>();
        show.Effect.color = Color.clear;

        // The lost-item prefab is wired like the reveal one, but without an egg.
        menu.ItemLose = Prefab("ItemLose", typeof(RectTransform), typeof(Canvas), typeof(Animator), typeof(ItemLose));
        ItemLose lose = menu.ItemLose.GetComponent<ItemLose>();
        lose.item = Ui("Item", lose.transform);
        lose.itemtab = Ui("ItemTab", lose.transform);
        lose.CloseBtn = Btn(lose.transform, "CloseBtn", lose.Close).gameObject;
        lose.Effect = Ui("Effect", lose.transform, typeof(Image)).GetComponent<Image>();
        lose.Effect.color = Color.clear;
    }

    static GameObject Run()
    {
        GameObject run = Obj("RunObject", null, typeof(LevelScript));
        LevelScript level = run.GetComponent<LevelScript>();
        // There are two lane heights and a horizontal range from -8 to 8.
        level.LaneY = new[] { 1.5f, -3.5f };
        level.LeftBound = -8;
        level.RightBound = 8;
        level.LevelLap = 5;

        // The run's score and coin labels both start at "0".
        level.RunCanvas = Ui("RunCanvas", run.transform, typeof(Canvas)).transform;
        Label(level.RunCanvas, "scoretxt", "0");
        Label(level.RunCanvas, "cointxt", "0");
        // The boss canvas starts inactive, and both HP bars are 500 by 30.
        GameObject boss = Ui("BossCanvas", run.transform, typeof(Canvas));
        Ui("HPLeftBar", boss.transform, typeof(Image)).GetComponent<RectTransform>().sizeDelta = new Vector2(500, 30);
        Ui("HPLeftBarMAX", boss.transform, typeof(Image)).GetComponent<RectTransform>().sizeDelta = new Vector2(500, 30);
        foreach (string name in new[] { "BossName_txt", "HPLeft_txt", "HPRound_txt" }) Label(boss.transform, name);
        boss.SetActive(false);
        level.BossCanvas = boss.transform;

        // These animators go into private fields, hence Set.
        Set(level, "TopScreen", Obj("TopScreen", run.transform, typeof(Animator)).GetComponent<Animator>());
        Set(level, "BottomScreen", Obj("BottomScreen", run.transform, typeof(Animator)).GetComponent<Animator>());
        foreach (string name in new[] { "TopDead", "BottomDead" })
        {
            GameObject dead = Obj(name, run.transform, typeof(SpriteRenderer));
            // The dead sprites start with alpha 0, so they are invisible.
            dead.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
            Set(level, name, dead);
        }
        // The dead screen's three buttons call LevelScript methods, and its three labels start at
        // "0". The whole screen starts inactive.
        GameObject deadScreen = Ui("DeadScreen", run.transform, typeof(Image));
        Btn(deadScreen.transform, "PostScreen", level.PostScore);
        Btn(deadScreen.transform, "ShareBtn", level.ShareScore);
        Btn(deadScreen.transform, "BackBtn", level.pressBackToMenu);
        foreach (string name in new[] { "scoretxt", "cointxt", "gemtxt" }) Label(deadScreen.transform, name, "0");
        Set(level, "DeadScreenItemContent", Ui("DeadScreenItemContent", deadScreen.transform));
        deadScreen.SetActive(false);
        Set(level, "DeadScreen", deadScreen);

        Obj("BG_0", run.transform, typeof(SpriteRenderer));
        Obj("BG_1", run.transform, typeof(SpriteRenderer));
        CloudScript cloud = Obj("Cloud", run.transform, typeof(SpriteRenderer), typeof(CloudScript)).GetComponent<CloudScript>();
        // The cloud moves between -10 and 10 and starts moving right.
        cloud.minX = -10;
        cloud.maxX = 10;
        cloud.moveRight = true;
        // Light gets an empty colour array, the sun a wait of 20, and the windmill a rotation of
        // 90 about z.
        Obj("Light", run.transform, typeof(SpriteRenderer), typeof(LightFade)).GetComponent<LightFade>().colors = new Color[0];
        Obj("Sun", run.transform, typeof(SpriteRenderer), typeof(DestroySun)).GetComponent<DestroySun>().waitTIme = 20f;
        Obj("Windmill", run.transform, typeof(SpriteRenderer), typeof(RotateBehaviour)).GetComponent<RotateBehaviour>().RotationAmount = new Vector3(0, 0, 90);
        Obj("Stars", run.transform, typeof(SpriteRenderer), typeof(ScrollBehaviour));
        // GameObject.Find only returns an active object, so this relies on Boy having been built
        // and left active earlier in Objects.
        Obj("Owl", run.transform, typeof(SpriteRenderer), typeof(LookAtBehaviour)).GetComponent<LookAtBehaviour>().Target = GameObject.Find("Boy").transform;
        Obj("Moon", run.transform, typeof(SpriteRenderer), typeof(LookAtCameraBehaviour)).transform.position = new Vector3(5, 4, 0);

        // This builds 22 lane prefabs, Level0 to Level21, by index.
        level.Levels = Enumerable.Range(0, 22).Select(Lane).ToList();
        GameObject intro = Prefab("Intro");
        // WakeBtn has no click listener.
        Ui("WakeBtn", intro.transform, typeof(Image), typeof(Button));
        GameObject outside = Prefab("Outside");
        for (int b = 0; b < 3; b++)
        {
            GameObject bossButton = Obj("Boss_" + b, outside.transform, typeof(SpriteRenderer), typeof(TapGesture));
            // The boss buttons sit at x = -4, 0 and 4 for b = 0, 1 and 2, all at y = 1.
            bossButton.transform.localPosition = new Vector3(-4 + 4 * b, 1, 0);
            Transform canvas = Ui("Canvas", bossButton.transform, typeof(Canvas)).transform;
            Label(canvas, "Text");
            Label(canvas, "HP");
        }
        level.nonLevels = new List<GameObject> { intro, outside };
        // The list order is the tap game first, then the wheel.
        level.MiniGames = new List<GameObject> { TapMonsters(), Wheel() };
        // Only the first boss is available. HP is 500, 720 and 980, and each boss's HPLeft starts
        // equal to HPMax.
        level.Bosses = new List<BossScript>
        {
            Boss("Cruel Homework", Color.red, "Boss_Book_Scene", 500, true),
            Boss("Soulzen", Color.yellow, "Boss_Anger_Scene", 720, false),
            Boss("Isveh", Color.grey, "Boss_Fear_Scene", 980, false),
        };
        // RunObject starts inactive, so GameHost.State prints no lane until something activates
        // it.
        run.SetActive(false);
        return run;
    }

    /// <summary>A lane of a run: a coin and, but for level 0, an obstacle with its trigger.</summary>
    static GameObject Lane(int i)
    {
        GameObject lane = Prefab("Level" + i);
        // Every lane has a coin at (-2, 1). Lanes above 0 also get an obstacle at (3, 0.5) with a
        // trigger child, whose collider lets "touch" commands reach it.
        Obj("Coin", lane.transform, typeof(SpriteRenderer), typeof(CircleCollider2D), typeof(CoinScript)).transform.localPosition = new Vector3(-2, 1, 0);
        if (i > 0)
        {
            GameObject obstacle = Obj("Obstacle", lane.transform, typeof(SpriteRenderer), typeof(ObstacleScript));
            obstacle.transform.localPosition = new Vector3(3, 0.5f, 0);
            Obj("ObstacleTrigger", obstacle.transform, typeof(CircleCollider2D), typeof(touchMeToParent));
        }
        return lane;
    }

    static GameObject TapMonsters()
    {
        GameObject game = Prefab("MINIGAME1", typeof(Animator), typeof(TapHazardMiniGame));
        TapHazardMiniGame tap = game.GetComponent<TapHazardMiniGame>();
        // The hazard prefab is tappable through its collider and TapGesture. Spawns use
        // spawnValues and spawnWait, and the time bar is 420 by 20.
        tap.hazard = Prefab("Hazard", typeof(SpriteRenderer), typeof(CircleCollider2D), typeof(TapGesture));
        tap.spawnValues = new Vector3(4, 6, 0);
        tap.spawnWait = 1f;
        tap.TimeBar = Ui("TimeBar", game.transform, typeof(Image));
        tap.TimeBar.GetComponent<RectTransform>().sizeDelta = new Vector2(420, 20);
        tap.countText = Label(game.transform, "countText", "0");
        return game;
    }

    static GameObject Wheel()
    {
        GameObject game = Prefab("MINIGAME3", typeof(Animator), typeof(MiniGame3));
        MiniGame3 wheel = game.GetComponent<MiniGame3>();
        // The wheel is a tappable child. Balls are built from the Ball prefab, and GameHost
        // expects each ball to sit directly under this object.
        wheel.Wheel = Obj("Wheel", game.transform, typeof(SpriteRenderer), typeof(CircleCollider2D), typeof(TapGesture), typeof(WheelScript)).transform;
        wheel.ball = Prefab("Ball", typeof(SpriteRenderer), typeof(CircleCollider2D), typeof(BallScript));
        wheel.countText = Label(game.transform, "countText", "0");
        return game;
    }

    static BossScript Boss(string name, Color color, string scene, int hp, bool available)
    {
        // The prefab root is named after the scene string. The boss body sits at local (0, 4, 0),
        // and its projectile template carries the "Projectile" tag.
        GameObject root = Prefab(scene, typeof(ProjectileScript));
        ProjectileScript shooter = root.GetComponent<ProjectileScript>();
        shooter.BossBody = Obj("BossBody", root.transform, typeof(SpriteRenderer), typeof(Animator)).transform;
        shooter.BossBody.localPosition = new Vector3(0, 4, 0);
        shooter.projectile = Prefab("Projectile", typeof(SpriteRenderer), typeof(CircleCollider2D));
        shooter.projectile.tag = "Projectile";
        // HPLeft starts equal to HPMax.
        return new BossScript { Name = name, color = color, Scene = root, HPMax = hp, HPLeft = hp, Available = available };
    }

    static void Story(StoryScript story)
    {
        // GameHost.Report finds this canvas by name on every frame and prints its active children.
        // The talk box's BigText and SmallText are joined with ": ", and the black BG is skipped
        // by name.
        Transform canvas = Ui("StoryCanvas", null, typeof(Canvas)).transform;
        story.TalkBox = Ui("TalkBox", canvas, typeof(Image));
        Label(story.TalkBox.transform, "BigText");
        Label(story.TalkBox.transform, "SmallText");
        story.TalkBox.SetActive(false);
        story.BG = Ui("BG", canvas, typeof(Image));
        story.BG.GetComponent<Image>().color = new Color(0, 0, 0, 1);
        story.BG.SetActive(false);
        story.StoryList = StorySets.Select(set => new StoryScript.StoryBlockSet
        {
            Name = set.name,
            blocks = Enumerable.Range(1, set.blocks).Select(j =>
            {
                // Each panel sits directly under the canvas, is named "NAME_j" and has the text
                // "NAME j/n", for example "BOSSRUN 2/2". It starts inactive, and Report prints it
                // as a story block once it shows.
                GameObject panel = Ui(set.name + "_" + j, canvas, typeof(Image));
                Label(panel.transform, "Text", set.name + " " + j + "/" + set.blocks);
                panel.SetActive(false);
                // Only COUNTDOWN blocks get Time 3 and autoClick; every other block gets 0 and
                // false.
                bool countdown = set.name == "COUNTDOWN";
                return new StoryBlock(panel) { Time = countdown ? 3 : 0, autoClick = countdown };
            }).ToArray()
        }).ToArray();
    }
}
