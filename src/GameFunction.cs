/*
 * Keeps the player's state in one scene object reached through instance, and starts the game.
 * Start loads save.json, asks Play Games to sign in, then a frame later opens the menu unless the
 * prologue is still due. LoadGame and SaveGame both run Sync, which moves each saved field one way
 * or the other through Pass, so a new saved field needs both a SaveData member and a Pass line.
 * Other scripts call the rest for currency, experience, notifications, graphics and Play Games
 * reports.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using GooglePlayGames;

//Player's State, Save, Notification, Services

public class GameFunction : MonoBehaviour {

	public static GameFunction instance;
	//yield return WaitTime[n] waits n seconds of real time, so it also ends while a story block pauses the game
	public static WaitForSecondsRealtime[] WaitTime = {
		new WaitForSecondsRealtime(0), new WaitForSecondsRealtime(1), new WaitForSecondsRealtime(2), new WaitForSecondsRealtime(3),
		new WaitForSecondsRealtime(4), new WaitForSecondsRealtime(5), new WaitForSecondsRealtime(6)
	};
	private const string SaveFile = "save.json";

	public string GameMode = "Load"; //Load, Menu, Run, BossSelect, Boss

	//Player (a new player's values are set in the scene)
	public string Name;
	public int Coin, Gem, Pill;
	/// <summary>
	/// ExpNext is a running total that ExpNow must reach; addExp never subtracts from ExpNow, so
	/// ExpNow keeps counting up across levels.
	/// </summary>
	public int Level = 1, ExpNow, ExpNext = 20;
	public int Atk, AtkBonus, Def, DefBonus;
	public List<WeaponScript> Inventory = new List<WeaponScript>();
	public WeaponList Weaponlist;
	public int lastPracticeLevel, unlockedLevel;

	//Status
	public bool userSignedIn, userLoaded, lowGraphicMode;
	public int a_totalRunTime, a_totalBossTime, a_levelPass, a_maxRunScore, a_BossDamaged, a_maxBossScore, a_BossPass;
	public int a_maxItem, a_maxCoin, a_maxGem, a_totalSpendCoin, a_totalSpendGem;

	//Notification, Attack Prefabs and Sprites
	public GameObject SideNoti, FlyingNoti;
	public float NotiTime = 2f;
	public GameObject TapSprite, RubSprite, SwipeSprite;
	public Transform DmgSprite, GoodSprite, GreatSprite, PerfectSprite;

	/// <summary>
	/// JsonUtility reads and writes these public fields by name, so a field absent from an older
	/// file keeps the value a new SaveData has.
	/// </summary>
	[System.Serializable]
	public class SaveData {
		public string Name;
		public int Coin, Gem, Pill, Level, ExpNow, ExpNext, lastPracticeLevel, unlockedLevel;
		public List<WeaponScript> Inventory;
		public WeaponScript Weapon, Body;
		public int a_totalRunTime, a_totalBossTime, a_levelPass, a_maxRunScore, a_BossDamaged, a_maxBossScore, a_BossPass;
		public int a_maxItem, a_maxCoin, a_maxGem, a_totalSpendCoin, a_totalSpendGem;
		public List<BossScript> Bosses;
		public StoryScript.SS storyState;
	}

	void Awake(){
		instance = this;
	}

	IEnumerator Start(){
		LoadGame();
		GooglePlayLoad();
		userLoaded = true;
		yield return null; //MenuScript.Start hides everything first
		//The prologue opens the menu itself when it ends
		if (StoryScript.instance.storyState != StoryScript.SS.STORY_START){
			MenuScript.instance.openMenu();
		}
	}

	void OnApplicationQuit(){
		SaveGame();
	}

	void LoadGame(){
		// The first entry of each list is the fallback: with no save, or when a saved piece is not
		// found in Inventory, these are the ones equipped.
		WeaponScript weapon = Weaponlist.Weapons[0];
		WeaponScript body = Weaponlist.Bodys[0];
		PlayerScript.instance.Weapon = weapon;
		PlayerScript.instance.Body = body;
		if (File.Exists(getPath(SaveFile))){
			SaveData data = JsonUtility.FromJson<SaveData>(File.ReadAllText(getPath(SaveFile)));
			// Overwrites the fields with the saved ones, and Inventory becomes the loaded list, so
			// the matches below index into it; a negative result keeps the default piece.
			Sync(data, true);
			int w = WeaponList.Find(Inventory, data.Weapon);
			int b = WeaponList.Find(Inventory, data.Body);
			if (w >= 0) weapon = Inventory[w];
			if (b >= 0) body = Inventory[b];
		}
		weapon.Equip();
		body.Equip();
	}

	public void SaveGame(){
		SaveData data = new SaveData();
		Sync(data, false);
		File.WriteAllText(getPath(SaveFile), JsonUtility.ToJson(data, true));
	}

	//Copies the player's state into the save, or back out of it
	void Sync(SaveData data, bool load){
		Pass(ref data.Name, ref Name, load);
		Pass(ref data.Coin, ref Coin, load);
		Pass(ref data.Gem, ref Gem, load);
		Pass(ref data.Pill, ref Pill, load);
		Pass(ref data.Level, ref Level, load);
		Pass(ref data.ExpNow, ref ExpNow, load);
		Pass(ref data.ExpNext, ref ExpNext, load);
		Pass(ref data.lastPracticeLevel, ref lastPracticeLevel, load);
		Pass(ref data.unlockedLevel, ref unlockedLevel, load);
		Pass(ref data.Inventory, ref Inventory, load);
		Pass(ref data.a_totalRunTime, ref a_totalRunTime, load);
		Pass(ref data.a_totalBossTime, ref a_totalBossTime, load);
		Pass(ref data.a_levelPass, ref a_levelPass, load);
		Pass(ref data.a_maxRunScore, ref a_maxRunScore, load);
		Pass(ref data.a_BossDamaged, ref a_BossDamaged, load);
		Pass(ref data.a_maxBossScore, ref a_maxBossScore, load);
		Pass(ref data.a_BossPass, ref a_BossPass, load);
		Pass(ref data.a_maxItem, ref a_maxItem, load);
		Pass(ref data.a_maxCoin, ref a_maxCoin, load);
		Pass(ref data.a_maxGem, ref a_maxGem, load);
		Pass(ref data.a_totalSpendCoin, ref a_totalSpendCoin, load);
		Pass(ref data.a_totalSpendGem, ref a_totalSpendGem, load);
		// StoryScript.instance, and MenuScript.instance below, must already be set when Sync runs.
		Pass(ref data.storyState, ref StoryScript.instance.storyState, load);
		List<BossScript> bosses = MenuScript.instance.RunObject.GetComponent<LevelScript>().Bosses;
		if (!load){
			data.Weapon = PlayerScript.instance.Weapon;
			data.Body = PlayerScript.instance.Body;
			data.Bosses = bosses;
			return;
		}
		// Bosses are paired by index up to the shorter list: with 5 in the scene and 3 saved, only
		// HPMax, HPLeft, Cleared and Available of the first 3 are restored, and the last 2 keep
		// their scene values.
		for (int i = 0; i < bosses.Count && i < data.Bosses.Count; i++){
			bosses[i].HPMax = data.Bosses[i].HPMax;
			bosses[i].HPLeft = data.Bosses[i].HPLeft;
			bosses[i].Cleared = data.Bosses[i].Cleared;
			bosses[i].Available = data.Bosses[i].Available;
		}
	}

	static void Pass<T>(ref T saved, ref T live, bool load){
		if (load){
			live = saved;
		}else{
			saved = live;
		}
	}

	public void addCoin(int coin){
		Coin += coin;
		a_maxCoin += coin;
	}

	public void addGem(int gem){
		Gem += gem;
		a_maxGem += gem;
	}

	//Each level reached raises ExpNext and unlocks one more run level to practice
	public void addExp(int exp){
		ExpNow += exp;
		// A loop, so one large gain can pass several levels: from Level 1, ExpNext 20, ExpNow 0,
		// addExp(70) gives Level 2 with ExpNext 60, then Level 3 with ExpNext 120, and
		// unlockedLevel rises by 2.
		while (ExpNow >= ExpNext){
			Level++;
			ExpNext += 20 * Level;
			unlockedLevel++;
		}
	}

	public void Notification(GameObject noti, Vector3 position, string text){
		GameObject go = Instantiate(noti);
		go.transform.localPosition = position;
		go.GetComponentInChildren<Text>().text = text;
		Destroy(go, NotiTime);
	}

	public void ShareText(string subject, string text){
		new NativeShare().SetSubject(subject).SetText(text).Share();
	}

	//Decorations run only without lowGraphicMode
	public void lowGraphicSet(){
		// FindObjectsOfType returns only components on active objects, so decorations on objects
		// that are inactive now keep their current state.
		List<Behaviour> decorations = new List<Behaviour>();
		decorations.AddRange(FindObjectsOfType<CloudScript>());
		decorations.AddRange(FindObjectsOfType<LightFade>());
		decorations.AddRange(FindObjectsOfType<RotateBehaviour>());
		decorations.AddRange(FindObjectsOfType<ScrollBehaviour>());
		foreach (Behaviour decoration in decorations){
			decoration.enabled = !lowGraphicMode;
		}
	}

	public void QualitySwitch(){
		// Steps to the next quality level and wraps around: with 6 levels, level 5 goes back to 0.
		QualitySettings.SetQualityLevel((QualitySettings.GetQualityLevel() + 1) % QualitySettings.names.Length);
	}

	public static void GiveAchievement(string id){
		Social.ReportProgress(id, 100.0, (bool success) => { });
	}

	public static void IncreaseEvent(string id, int amount){
		PlayGamesPlatform.Instance.Events.IncrementEvent(id, (uint)amount);
	}

	public static void GooglePlayLoad(){
		// Activate makes Play Games the platform behind Social, so it has to come before
		// Authenticate.
		PlayGamesPlatform.Activate();
		Social.localUser.Authenticate((bool success) => {
			instance.userSignedIn = success;
		});
	}

	public static string ToRoman(int number){
		int[] values = {1000, 900, 500, 400, 100, 90, 50, 40, 10, 9, 5, 4, 1};
		string[] numerals = {"M", "CM", "D", "CD", "C", "XC", "L", "XL", "X", "IX", "V", "IV", "I"};
		string roman = string.Empty;
		for (int i = 0; i < values.Length; i++){
			// Greedy: the two-letter pairs give the subtractive forms, so 1994 becomes M, CM, XC,
			// IV, which is MCMXCIV; zero or a negative number gives an empty string.
			while (number >= values[i]){
				roman += numerals[i];
				number -= values[i];
			}
		}
		return roman;
	}

	public static string getPath(string path){
		string full = Path.Combine(Application.persistentDataPath, path);
		// Creates the file's folder if needed, so a path with subfolders can be written.
		Directory.CreateDirectory(Path.GetDirectoryName(full));
		return full;
	}
}
