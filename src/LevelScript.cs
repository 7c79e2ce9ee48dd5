/*
 * Drives each play session: builds the two stacked lanes, runs the endless-run and boss-fight
 * loops, and shows the end-of-session results screen. startMode picks a coroutine (Run, BossSelect
 * or BossFight); each loop polls the player every frame for being stuck too long and for crossing
 * RightBound, which swaps the active lane and rebuilds the lane just left. A death or a won boss
 * fight ends in setDeadScreen, which counts up the rewards, lists items won, waits for
 * inDeadScreen to clear, then saves and reopens the menu. Lane objects, score, coins and items
 * live in fields shared by all these routines, so OnEnable must run before any mode starts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TouchScript.Gestures;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

//Help Controlling Level

public class LevelScript : MonoBehaviour {

	//Editor Variable
	public static LevelScript instance;
	/// <summary>
	/// Taken from the "GAME" object in OnEnable; supplies menu opening, music and the audio source
	/// polled for looping sounds.
	/// </summary>
	private MenuScript menuScript;
	/// <summary>
	/// Base Y of each lane; lane 0 is the one lit by TopScreen and lane 1 by BottomScreen, and
	/// spawned lanes and the player are offset from these values.
	/// </summary>
	public float[] LaneY = new float[2];
	public Transform RunCanvas;
	public Transform BossCanvas;
	/// <summary>
	/// Lit/dimmed with the "Light" and "Dim" states to show which lane is active.
	/// </summary>
	[SerializeField] private Animator TopScreen;
	[SerializeField] private Animator BottomScreen;
	/// <summary>
	/// Sprite overlays whose alpha tracks how close the player is to dying, and which flash when
	/// the lane switches.
	/// </summary>
	[SerializeField] private GameObject TopDead;
	[SerializeField] private GameObject BottomDead;
	[SerializeField] private GameObject DeadScreen;
	/// <summary>
	/// Parent for the item rows shown on the results screen.
	/// </summary>
	[SerializeField] private GameObject DeadScreenItemContent;
	//(GameObject)[] = random Level while runs
	public List<GameObject> Levels;
	/// <summary>
	/// Fixed scenes used by boss select, one per lane.
	/// </summary>
	public List<GameObject> nonLevels; //[0] is Intro, [1] is OutSide
	public List<GameObject> MiniGames; //[0] is Hit the Monster Mode
	/// <summary>
	/// Indexed by selectedBoss; BossSelect reads the first three entries.
	/// </summary>
	public List<BossScript> Bosses;
	/// <summary>
	/// The player is placed at LeftBound on each lane, and crossing RightBound counts as finishing
	/// that lane.
	/// </summary>
	public float LeftBound;
	public float RightBound;
	//Can set beginning setting as fixed;
	public List<int>LaneQueue = new List<int>();
	/// <summary>
	/// When at least 0 and the queue is empty, every auto-picked level uses this index.
	/// </summary>
	public int fixedLane = -1;

	//Lane, RightBound, LeftBound Setting
	public int CurrentLane;
	public int CurrentLevel;
	/// <summary>
	/// Every object spawned on each lane, so DestroyLane can remove them; the lists are created in
	/// OnEnable.
	/// </summary>
	private List<GameObject>[] LaneObj = new List<GameObject>[2];

	//Score, Level
	public int Score;
	/// <summary>
	/// Coin total when the mode started, so CoinThis is coins earned since then.
	/// </summary>
	private int CoinStart;
	public int CoinThis;
	public int GemThis;
	/// <summary>
	/// Lanes cleared since the last unlock; LevelPass % LevelLap decides when a minigame comes up.
	/// </summary>
	public int LevelPass;
	public int LevelLap;


	//Status
	public bool isDead;
	public bool inMiniGame;
	/// <summary>
	/// Set when a boss attack starts; WakeUp refuses to pause while it is true.
	/// </summary>
	public bool inAttacking;
	/// <summary>
	/// The results screen stays open while this is true; pressBackToMenu clears it.
	/// </summary>
	public bool inDeadScreen;
	/// <summary>
	/// Kept so TryAgain can stop the results coroutine.
	/// </summary>
	private Coroutine deadScreenCoroutine;
	
	//Scene Setting
	public bool enableDeadScreen = true;
	public bool oneLane;
	/// <summary>
	/// Extra lives: while above 0 a death puts the player back at LeftBound instead of ending the
	/// run. Each lane cleared takes one away.
	/// </summary>
	public int respawn = 0;
	public int forceMiniGame = -1; //-1: Random Minigame, -2: No Minigame, else: MiniGame index

	//Itemlist
	public List<WeaponScript> ItemThis = new List<WeaponScript>();

	//Boss
	private int selectedBoss = -1;

	//Set Share Time
	private int ShareMax = 3;

	private void Update(){
		// Escape is also the key Unity reports for the Android back button.
		if (Input.GetKeyDown(KeyCode.Escape)){
			WakeUp();
		}
	}

	/// <summary>
	/// Escape and the wake button lead here: during boss select it tears down both lanes and goes
	/// back to the menu; otherwise it toggles pause by flipping Time.timeScale between 0 and 1,
	/// except during a boss attack.
	/// </summary>
	public void WakeUp(){
		if (GameFunction.instance.GameMode == "BossSelect"){
			for (int i = 0; i < LaneObj.Length; i++){
				DestroyLane(i);
			}
			menuScript.openMenu();
			RunCanvas.gameObject.SetActive(true);
			return;
		}
		if (inAttacking){
			return; //Can't Pause
		}else{
			if (Time.timeScale == 0){
				Time.timeScale = 1;
			}else{
				Time.timeScale = 0;
			}
		}
	}

	/// <summary>
	/// Sets the singleton and readies the per-lane lists before any mode uses them; items from an
	/// earlier session are cleared so the results screen lists only this one.
	/// </summary>
	void OnEnable(){
		instance = this;
		PlayerScript.instance.Damaged = 0;
		menuScript = GameObject.Find("GAME").GetComponent<MenuScript>();
		if (GameFunction.instance){
			GameFunction.instance.lowGraphicSet ();
		}
		for (int i = 0; i < LaneObj.Length; i++){
			LaneObj[i] = new List<GameObject>();
		}
		ItemThis.Clear();
	}

	/// <summary>
	/// Starts the requested mode's coroutine and resets the session counters; an unknown mode
	/// string starts nothing but still resets them. "BossNoSelect" skips the picker and fights the
	/// first boss.
	/// </summary>
	public void startMode(string Mode){
		if (Mode == "Run"){
			StartCoroutine(Run());
		}else if (Mode == "BossSelect"){
			StartCoroutine(BossSelect());
		}else if(Mode == "BossNoSelect"){
			selectedBoss = 0;
			StartCoroutine(BossFight(Bosses[0]));
		}
		// Keeps the minigame cadence, so a new session is never opened with a carried-over count
		// at or above LevelLap.
		LevelPass %= LevelLap;
		Score = 0;
		CoinStart = GameFunction.instance.Coin;
		CoinThis = 0;
		GemThis = 0;
		SetCoinUI ();
		SetScoreUI ();
	}

	/// <summary>
	/// Spawns one lane prefab, shifts it up by that lane's LaneY, parents it under "RunObject" and
	/// records it for DestroyLane. Each child then slides in from 100 units to the left, the i-th
	/// taking 0.1*(i+1) seconds, so children arrive one after another.
	/// </summary>
	public GameObject GenerateLane(int Lane, GameObject LaneGO){
		GameObject go = Instantiate (LaneGO);
		go.name += " Lane:" + Lane;
		go.transform.position = new Vector3 (go.transform.position.x, LaneY[Lane] + go.transform.position.y, go.transform.position.z);
		go.transform.SetParent(GameObject.Find ("RunObject").transform);
		LaneObj[Lane].Add(go);

		for (int i = 0; i < go.transform.childCount; i++){
			iTween.MoveFrom(go.transform.GetChild(i).gameObject,iTween.Hash("x",go.transform.GetChild(i).position.x - 100,"time",0.1f * (i+1)));
		}
		return go;
	}

	/// <summary>
	/// Picks a level index when i is negative, in order: queued index, then fixedLane, then random.
	/// Random.Range with ints excludes the upper end, so +1 makes lastPracticeLevel itself possible
	/// (with lastPracticeLevel 2 the result is 0, 1 or 2). The chosen index is stored in
	/// CurrentLevel.
	/// </summary>
	public GameObject GenerateLane(int Lane, int i){
		if (i<0){
			if (LaneQueue.Count > 0){
				i = LaneQueue[0];
				LaneQueue.RemoveAt(0);
			}else if (fixedLane > -1){
				i = fixedLane;
			}else{
				i = UnityEngine.Random.Range(0, GameFunction.instance.lastPracticeLevel+1); //0 to unlocked
			}
		}
		CurrentLevel = i;
		return GenerateLane(Lane,Levels[i]);
	}


	public void DestroyLane(int Lane){
		foreach(GameObject go in LaneObj[Lane]){
			Destroy(go);
		}
		// The destroyed objects are dropped from the list as well, so a later DestroyLane does not
		// touch them again.
		LaneObj[Lane].Clear();
	}

	/// <summary>
	/// forceMiniGame -1 picks any minigame at random; any other value is used as the index
	/// directly. Run skips calling this when the value is -2.
	/// </summary>
	public void GenerateMiniGame(){
		int random = 0;
		if (forceMiniGame == -1){
			random = UnityEngine.Random.Range(0, MiniGames.Count);
		}else{
			random = forceMiniGame;
		}
		GameObject gi = Instantiate(MiniGames[random]);
		gi.name = MiniGames[random].name;
	}

	/// <summary>
	/// Endless-run loop: both lanes start on level 0, and the player starts just left of the top
	/// lane. Each frame it updates coins, checks death and respawn, and handles crossing
	/// RightBound. It ends only through death, handing over to the results screen.
	/// </summary>
	public IEnumerator Run(){
		//Set First Level
		for (int i = 0; i < LaneObj.Length; i++){
			DestroyLane(i);
			GenerateLane(i,0);
		}
		CurrentLane = 0;
		TopScreen.Play("Light");
		BottomScreen.Play("Dim");

		//Put Player inside
		PlayerScript.instance.gameObject.transform.position = new Vector3(LeftBound - 1,LaneY[0] + PlayerScript.instance.gameObject.transform.lossyScale.y + 2, PlayerScript.instance.gameObject.transform.position.z);

		//Story at First
		StoryScript.instance.showStoryBlock ("COUNTDOWN");

		//Update Health UI
		PlayerScript.instance.StuckTime = 0;
		PlayerScript.instance.anim.SetBool ("Idle", false);
		PlayerScript.instance.FreezeChar = false;
		//Play Game
		PlayerScript.instance.Jumpable = true; 

		while(true){

			//Update Coin
			if (GameFunction.instance.Coin - CoinStart - CoinThis != 0){
				CoinThis = GameFunction.instance.Coin - CoinStart;	
				SetCoinUI ();
			}

			//Check HP...
			if (PlayerScript.instance.StuckTime > GameFunction.instance.Def + GameFunction.instance.DefBonus - PlayerScript.instance.Damaged){
				//Achievement
				if (respawn == 0 && GameFunction.instance.userSignedIn){
					GameFunction.GiveAchievement("ACHIEVEMENT_ID_THEY_GOT_COIN");
				}
				isDead = true;
			} else if (PlayerScript.instance.StuckTime > 0){
				DeadEffectSet(PlayerScript.instance.StuckTime);
			}

			//Respawn
			if (respawn > 0 && isDead){
				isDead = false;
				PlayerScript.instance.StuckTime = 0;
				PlayerScript.instance.gameObject.transform.position = new Vector3(LeftBound,LaneY[CurrentLane] + PlayerScript.instance.gameObject.transform.lossyScale.y/2 + 2,PlayerScript.instance.gameObject.transform.position.z);
				PlayerScript.instance.resetSpeed();
			}

			if (isDead){
				Debug.Log("DEAD");
				isDead = false;
				inDeadScreen = true;
				PlayerScript.instance.FreezeChar = true;
				PlayerScript.instance.Jumpable = false;
				PlayerScript.instance.anim.SetLayerWeight(PlayerScript.instance.anim.GetLayerIndex ("Sleepy"), 0);
				PlayerScript.instance.anim.SetBool("Dead", true);
				PlayerScript.instance.anim.Play("Fall");
				// Waits so the fall animation plays before the results screen opens.
				yield return GameFunction.WaitTime[1]; //Show Crack
				SetDeadScreen();
				break;
			}
			//Runner Sound
			if (!menuScript.audioSource.isPlaying){
				menuScript.SoundPlay("run");
			}

			//Check Right Bound
			if (PlayerScript.instance.gameObject.transform.position.x > RightBound){
				if (respawn > 0){respawn--;}
				// Unlocks the next practice level only while it stays within both the unlocked
				// level and the Levels list. The new level is queued so it comes up next, and the
				// count toward the next minigame starts over. The first unlock gives 2 extra
				// lives, later ones 1.
				if (GameFunction.instance.lastPracticeLevel < GameFunction.instance.unlockedLevel && GameFunction.instance.lastPracticeLevel < Levels.Count -1){
					LevelPass = 0;
					LaneQueue.Add(++GameFunction.instance.lastPracticeLevel);
					if (respawn == 0){
						StoryScript.instance.ShowTalkBox("","You have unlocked an another run level!, Let's practice first.",Color.green,1,1);
						respawn += 2;
					}else{
						GameFunction.instance.Notification(GameFunction.instance.SideNoti,new Vector3(0,LaneY[CurrentLane] * 100 + 100,0),"Another Level, Let's Practice!!");
						respawn++;
					}
				}
				LevelPass++;
				Score++;
				PlayerScript.instance.transform.SetParent(null);
				// Player height above the lane is kept so the entry on the new lane looks
				// continuous. It is capped at the gap between the two lane bases less the player's
				// height.
				float height = PlayerScript.instance.gameObject.transform.position.y + PlayerScript.instance.gameObject.transform.lossyScale.y/2 - LaneY[CurrentLane];
				if (height >= LaneY[0] - LaneY[1] - PlayerScript.instance.gameObject.transform.lossyScale.y){
					height = LaneY[0] - LaneY[1] - PlayerScript.instance.gameObject.transform.lossyScale.y; //half height
				}
				DestroyLane(CurrentLane);
				GameObject BG = GameObject.Find("BG_" + CurrentLane);
				iTween.MoveTo(BG,iTween.Hash("x",-0.35f - UnityEngine.Random.Range(0f,2.13f),"islocal",true,"time",.5f));
				// With LevelLap 5: at LevelPass 4 the rebuilt lane is level 0, and at LevelPass 5
				// a minigame opens (unless one is running or minigames are off) and a fresh level
				// is picked.
				if (LevelPass%LevelLap == 0){
					if (!inMiniGame && forceMiniGame != -2){
						Debug.Log("Minigame");
						GenerateMiniGame();
						inMiniGame = true;
						PlayerScript.instance.FreezeChar = true;
						PlayerScript.instance.Jumpable = false;
					}
					GenerateLane(CurrentLane,-1);
				}else if((LevelPass+1)%LevelLap == 0 && forceMiniGame != -2){
					GenerateLane(CurrentLane,0); 
				}else{
					GenerateLane(CurrentLane,-1);
				}

				// Switch to the other lane and flash that lane's overlay: alpha steps by 0.1 per
				// frame up to 1 and back down, about 20 frames, during which the player is not yet
				// moved.
				if (CurrentLane == 0){
					CurrentLane = 1;
					BottomScreen.Play("Light");
					TopScreen.Play("Dim");
					Color alp = TopDead.GetComponent<SpriteRenderer>().color;
					while (alp.a < 1){
						alp.a += 0.1f;
						TopDead.GetComponent<SpriteRenderer>().color = alp;
						yield return new WaitForEndOfFrame();
					}
					while (alp.a > 0){
						alp.a -= 0.1f;
						TopDead.GetComponent<SpriteRenderer>().color = alp;
						yield return new WaitForEndOfFrame();
					}
				}else{
					CurrentLane = 0;
					TopScreen.Play("Light");
					BottomScreen.Play("Dim");
					Color alp = BottomDead.GetComponent<SpriteRenderer>().color;
					while (alp.a < 1){
						alp.a += 0.1f;
						BottomDead.GetComponent<SpriteRenderer>().color = alp;
						yield return new WaitForEndOfFrame();
					}
					while (alp.a > 0){
						alp.a -= 0.1f;
						BottomDead.GetComponent<SpriteRenderer>().color = alp;
						yield return new WaitForEndOfFrame();
					}
				}
				
				PlayerScript.instance.resetSpeed();
				// Placed at LeftBound of the new lane at the height kept above.
				PlayerScript.instance.gameObject.transform.position = new Vector3(LeftBound,LaneY[CurrentLane] + PlayerScript.instance.gameObject.transform.lossyScale.y/2 + height,PlayerScript.instance.gameObject.transform.position.z);
			}
			SetScoreUI();
			yield return null;
		}
	}

	/// <summary>
	/// Boss picker: lays out the fixed scenes on both lanes, hides the run HUD, then fills in the
	/// three boss buttons and waits for a tap before starting the fight.
	/// </summary>
	public IEnumerator BossSelect(){
		//Set Detail
		DestroyLane(0);
		GenerateLane(0,nonLevels[0]);
		DestroyLane(1);
		GenerateLane(1, nonLevels[1]);
		CurrentLane = 0;
		TopScreen.Play("Light");
		BottomScreen.Play("Dim");
		PlayerScript.instance.gameObject.transform.position = new Vector3(LeftBound,LaneY[1] + PlayerScript.instance.gameObject.transform.lossyScale.y + 2, PlayerScript.instance.gameObject.transform.position.z);
		PlayerScript.instance.StuckTime = 0;
		PlayerScript.instance.anim.SetBool ("Idle", false);
		PlayerScript.instance.FreezeChar = false;
		PlayerScript.instance.Jumpable = false;
		// Delay before the wake button is hooked up, so a back press right away does not leave at
		// once.
		yield return GameFunction.WaitTime[0]; //To ensure can't press Back directly

		//Tap GameObject, Buttons
		GameObject.Find("WakeBtn").GetComponent<Button>().onClick.AddListener(() => {
			WakeUp();
		});

		//Hide Canvas
		RunCanvas.gameObject.SetActive(false);

		//Set Boss Select Text
		int boss = 0;
		// Each button may not exist yet, so the loop polls for "Boss_<n>" once per frame until
		// found.
		while (boss < 3){
			GameObject BossBtn = null;
			while (BossBtn == null){
				BossBtn = GameObject.Find("Boss_" + boss);
				yield return null;
			}
			if (Bosses[boss].Available){
				// The handler must read x, not boss, because boss keeps changing after the lambda
				// is made.
				int x = boss;
				// HP is recomputed when the boss was beaten or its stored HP is above the max.
				// With boss 0 and Cleared 0: 10*(0+0+10)*(0+0+0+0+5) = 500. A beaten boss is
				// refilled, makes the next boss available and its button turns red.
				if(Bosses[boss].HPLeft <= 0 || Bosses[boss].HPMax < Bosses[boss].HPLeft){
					Bosses[boss].HPMax = 10 * (9*Bosses[boss].Cleared+2*boss+10) * (3*Bosses[boss].Cleared*Bosses[boss].Cleared + Bosses[boss].Cleared*boss + 3 * Bosses[boss].Cleared + boss + 5);
					if(Bosses[boss].HPLeft <= 0){
						Bosses[boss].HPLeft = Bosses[boss].HPMax;
						if (boss < 2){
							Bosses[boss+1].Available = true;
						}
						iTween.ColorTo(BossBtn,Color.red,0.5f);
					}
				}
				BossBtn.GetComponent<TapGesture>().Tapped += (sender, e) => {
					selectedBoss = x;
				};

				BossBtn.transform.Find("Canvas").Find("Text").GetComponent<Text>().text = Bosses[boss].Name;
				BossBtn.transform.Find("Canvas").Find("HP").GetComponent<Text>().text = Bosses[boss].HPLeft + "/" + Bosses[boss].HPMax;
				if (Bosses[boss].Cleared > 0){
					BossBtn.transform.Find("Canvas").Find("HP").GetComponent<Text>().text += "\n(Cleared: " + Bosses[boss].Cleared + ")";
				}
			}else{
				iTween.FadeTo(BossBtn,0,0.5f);
				BossBtn.transform.Find("Canvas").Find("Text").GetComponent<Text>().text = "";
				BossBtn.transform.Find("Canvas").Find("HP").GetComponent<Text>().text = "";
			}
			boss++;
		}
		// Cleared after the buttons are wired so an earlier choice cannot skip the wait.
		selectedBoss = -1;
		while (selectedBoss < 0){
			yield return null;
		}
		//Set Boss
		GameFunction.instance.a_totalBossTime++; //A_Achievement

		//Set Player Pos
		PlayerScript.instance.Jumpable = true;
		PlayerScript.instance.Jumps();
		PlayerScript.instance.PlaySound(SoundList.instance.evillaugh);
		StoryScript.instance.showStoryBlock ("COUNTDOWN");
		yield return GameFunction.WaitTime[3]; //To ensure can't press Back directly

		//Show Canvas
		RunCanvas.gameObject.SetActive(true);
		StartCoroutine(BossFight(Bosses[selectedBoss]));
	}

	/// <summary>
	/// Runs a fight until the boss's HP reaches 0 or the player dies. Boss HP is shown as stacked
	/// bars of HPRound each, with a count of bars left. Crossing RightBound on the bottom lane
	/// sends the player to the top lane and starts a weapon attack. Each bar destroyed pays one
	/// item at the end.
	/// </summary>
	public IEnumerator BossFight(BossScript bossScript){
		GameObject Scene = Instantiate(bossScript.Scene);
		GameFunction.instance.lowGraphicSet ();

		//Set Canvas
		BossCanvas.gameObject.SetActive(true);
		Transform HPBar = BossCanvas.Find("HPLeftBar");
		Transform HPBarMax = BossCanvas.Find("HPLeftBarMAX");
		HPBar.GetComponent<Image>().color = bossScript.color;
		BossCanvas.Find("BossName_txt").GetComponent<Text>().text = bossScript.Name;
		Text HPtxt = BossCanvas.Find("HPLeft_txt").GetComponent<Text>();
		Text Roundtxt = BossCanvas.Find("HPRound_txt").GetComponent<Text>();
		Vector2 barsize = HPBar.GetComponent<RectTransform>().sizeDelta;
		Vector2 maxBarsize = HPBarMax.GetComponent<RectTransform>().sizeDelta;

		//Scale HP to Round
		int HPRound = 100 + 20*selectedBoss + 90*bossScript.Cleared;
		int TotalRound = bossScript.HPLeft/HPRound;
		if (bossScript.HPMax == bossScript.HPLeft){
			TotalRound--;
		}
		int RoundLeft = TotalRound;
		int HPRoundLeft = HPRound;

		//Set Music
		MenuScript.instance.SoundPlay("boss_1");

		//Update Count Run Time;
		GameFunction.instance.GameMode = "Boss";

		CurrentLane = 1;
		for (int i = 0; i < LaneObj.Length; i++){
			DestroyLane(i);
			GenerateLane(i,0);
		}

		//Put Player inside
		PlayerScript.instance.gameObject.transform.position = new Vector3(LeftBound,LaneY[1] + PlayerScript.instance.gameObject.transform.lossyScale.y + 2,PlayerScript.instance.gameObject.transform.position.z);

		//Update Health UI
		PlayerScript.instance.StuckTime = 0;
		PlayerScript.instance.anim.SetBool ("Idle", false);
		PlayerScript.instance.FreezeChar = false;
		//Play Game
		PlayerScript.instance.Jumpable = true; 

		while (bossScript.HPLeft > 0){
			//Update Coin
			if (GameFunction.instance.Coin - CoinStart - CoinThis != 0){
				CoinThis = GameFunction.instance.Coin - CoinStart;	
				SetCoinUI ();
			}
			//Check HP...
			if (PlayerScript.instance.StuckTime > GameFunction.instance.Def + GameFunction.instance.DefBonus- PlayerScript.instance.Damaged){
				isDead = true;
			} else if (PlayerScript.instance.StuckTime > 0){
				DeadEffectSet(PlayerScript.instance.StuckTime);
			}
			if (isDead){
				isDead = false;
				inDeadScreen = true;
				PlayerScript.instance.FreezeChar = true;
				PlayerScript.instance.Jumpable = false;
				PlayerScript.instance.anim.SetLayerWeight(PlayerScript.instance.anim.GetLayerIndex ("Sleepy"), 0);
				PlayerScript.instance.anim.SetBool("Dead", true);
				PlayerScript.instance.anim.Play("Fall");
				Destroy(Scene,1);
				yield return GameFunction.WaitTime[1]; //Show Crack
				SetDeadScreen();
				break; //To stop working.
			}
			//Check Round
			if (RoundLeft > bossScript.HPLeft/HPRound && RoundLeft != 0 && RoundLeft != (bossScript.HPMax)/HPRound){
				if (RoundLeft == 1){
					GameFunction.instance.Notification(GameFunction.instance.SideNoti,new Vector3(0,551,0),"Nearly there, Keep Going!!");
				}else{
					GameFunction.instance.Notification(GameFunction.instance.SideNoti,new Vector3(0,551,0),"1 HP Bar Destroyed!!");
				}
			}
			RoundLeft = bossScript.HPLeft/HPRound;
			// Maps HP to 1..HPRound so an exact multiple shows a full bar: HPLeft 300 with HPRound
			// 100 gives 100, and 301 gives 1.
			HPRoundLeft = (bossScript.HPLeft-1)%HPRound + 1;
			HPBar.GetComponent<RectTransform>().sizeDelta = new Vector2(maxBarsize.x * HPRoundLeft/HPRound,barsize.y);
			Roundtxt.text = RoundLeft + "x";
			HPtxt.text = HPRoundLeft + "";
			//Boss BGM
			if (!menuScript.audioSource.isPlaying){
				menuScript.SoundPlay("boss_2");
			}
			//Check Enter Border
			if (PlayerScript.instance.gameObject.transform.position.x > RightBound){
				LevelPass++;
				float height = PlayerScript.instance.gameObject.transform.position.y + PlayerScript.instance.gameObject.transform.lossyScale.y/2 - LaneY[CurrentLane];
				// Top lane goes back to the bottom lane; the bottom lane is rebuilt and the player
				// goes to the top, where the attack runs. With oneLane set the player stays on the
				// current lane.
				if (CurrentLane == 0){
					if (!oneLane){
						CurrentLane = 1;
						//Return to Center
						BottomScreen.Play("Light");
						TopScreen.Play("Dim");
					}
				}else{ 
					DestroyLane(CurrentLane);
					GenerateLane(CurrentLane,-1);
					if (!oneLane){
						CurrentLane = 0;
						//CenterTop Go
						TopScreen.Play("Light");
						BottomScreen.Play("Dim");
						// Assumes the boss scene root has a ProjectileScript exposing BossBody.
						StartCoroutine(PlayerScript.instance.Weapon.CheckAttack(Scene.GetComponent<ProjectileScript>().BossBody,bossScript));
						inAttacking = true;
					}
				}
				PlayerScript.instance.resetSpeed();
				PlayerScript.instance.gameObject.transform.position = new Vector3(LeftBound,LaneY[CurrentLane] + PlayerScript.instance.gameObject.transform.lossyScale.y/2 + height,PlayerScript.instance.gameObject.transform.position.z);
			}
			SetScoreUI();
			yield return null;
		}
		GameFunction.instance.DmgSprite.gameObject.SetActive(false);
		GameFunction.instance.GoodSprite.gameObject.SetActive(false);
		GameFunction.instance.GreatSprite.gameObject.SetActive(false);
		GameFunction.instance.PerfectSprite.gameObject.SetActive(false);
		BossCanvas.gameObject.SetActive(false);
		// Win: bar emptied, RoundLeft set to 0 so every bar counts toward items, 100 gems awarded,
		// clear count raised and the boss death animation started.
		if (bossScript.HPLeft <= 0){
			HPBar.GetComponent<RectTransform>().sizeDelta = new Vector2(0,barsize.y);
			HPtxt.GetComponent<Text>().text = 0 + "";
			RoundLeft = 0;

			inDeadScreen = true;
			//Re=Boss
			GemThis = 100;
			GameFunction.instance.addGem(100);
			Bosses[selectedBoss].Cleared++;
			GameFunction.instance.a_BossPass++;

			//Lose or DeadAnim
			PlayerScript.instance.PlaySound(SoundList.instance.achievement);
			StartCoroutine(BossDeadAnim(Scene));

			//Achievement Post
			if(selectedBoss == 0){
				if (GameFunction.instance.userSignedIn){
					GameFunction.GiveAchievement("ACHIEVEMENT_ID_SUPERIORITY_IS_MINE");
				}
			}else if (selectedBoss == 1){
				if (GameFunction.instance.userSignedIn){
					GameFunction.GiveAchievement("ACHIEVEMENT_ID_ANGER_GONE");
				}
			}else if (selectedBoss == 2){
				if (GameFunction.instance.userSignedIn){
					GameFunction.GiveAchievement("ACHIEVEMENT_ID_BEAT_THE_BOSS");
				}
			}
			yield return GameFunction.WaitTime[6]; //Slowmotion of Boss before back
		}
		// One item for each health bar destroyed in this fight, whether the fight ends in a win or
		// a death. RoundLeft is set to its final value inside the loop, or to 0 above on a win.
		while (TotalRound - RoundLeft > 0){
			GiveItemFromMiniGame(1);
			TotalRound--;
		}
	}

	/// <summary>
	/// Freezes the player, stops the boss's ProjectileScript if present, plays the boss "Dead"
	/// state, then removes the scene and opens the results screen as a win.
	/// </summary>
	private IEnumerator BossDeadAnim(GameObject Scene){
		PlayerScript.instance.FreezeChar = true;
		PlayerScript.instance.Jumpable = false;
		if (Scene.GetComponent<ProjectileScript>() != null){
			Scene.GetComponent<ProjectileScript>().enabled = false;
		}
		Animator bossAnim = Scene.GetComponentInChildren<Animator>();
		bossAnim.Play("Dead");
		yield return GameFunction.WaitTime[6]; //Playing the Dead Animation
		Destroy(Scene);

		deadScreenCoroutine = StartCoroutine(setDeadScreen(false));
	}


	private void SetDeadScreen(){
		deadScreenCoroutine = StartCoroutine(setDeadScreen(true)); //Lose
	}

	/// <summary>
	/// Results screen. On a loss in boss mode each equipped weapon (other than "hand") and body
	/// (other than "nothing") spends one use; an item on its last use is shown, waited on and
	/// removed. Then it counts up score, coins and gems, lists ItemThis, and waits until
	/// inDeadScreen clears before tearing down.
	/// </summary>
	private IEnumerator setDeadScreen(bool lose){
		PlayerScript.instance.StuckTime = 0;
		DeadEffectSet(PlayerScript.instance.StuckTime);
		menuScript.SoundPlay("");
		//Lose Item in Boss Fight only (Lose, not win)
		if (lose){
			PlayerScript.instance.PlaySound(SoundList.instance.end);
			if (GameFunction.instance.GameMode == "Boss"){
				//Check Weapon
				if (PlayerScript.instance.Weapon.Code != "hand"){
					if (PlayerScript.instance.Weapon.UseTime == 1){
						GameObject show = MenuScript.instance.LoseItemScreen(PlayerScript.instance.Weapon);
						while (!show.GetComponent<ItemLose>().close){
							yield return null;
						}
						PlayerScript.instance.Weapon.RemoveInventory();
						yield return GameFunction.WaitTime[1];
					}else{
						PlayerScript.instance.Weapon.UseTime--;
					}
				}
				//Check Body
				if (PlayerScript.instance.Body.Code != "nothing"){
					if (PlayerScript.instance.Body.UseTime == 1){
						GameObject show = MenuScript.instance.LoseItemScreen(PlayerScript.instance.Body);
						while (!show.GetComponent<ItemLose>().close){
							yield return null;
						}
						PlayerScript.instance.Body.RemoveInventory();
						yield return GameFunction.WaitTime[1];
					}else{
						PlayerScript.instance.Body.UseTime--;
					}
				}
			}
		}else{
			PlayerScript.instance.PlaySound(SoundList.instance.achievement);
		}
		DeadScreen.SetActive (true);
		ShareMax = 3;
		GameObject PostScreen = DeadScreen.transform.Find("PostScreen").gameObject;
		GameObject ShareBtn = DeadScreen.transform.Find("ShareBtn").gameObject;

		//Score Post
		if (GameFunction.instance.GameMode == "Run"){
			GameFunction.instance.a_levelPass += Score;
			if (Score > GameFunction.instance.a_maxRunScore){
				GameFunction.instance.a_maxRunScore = Score;
				PostScore();
			}else{
				PostScreen.SetActive(false);
			}
		}else if (GameFunction.instance.GameMode == "Boss"){
			GameFunction.instance.a_BossDamaged += Score;
			if (Score > GameFunction.instance.a_maxBossScore){
				GameFunction.instance.a_maxBossScore = Score;
				PostScore();
			}else{
				PostScreen.SetActive(false);
			}
		}

		//Count Score
		Text ScoreTxt = DeadScreen.transform.Find("scoretxt").GetComponent<Text>();
		Text CoinTxt = DeadScreen.transform.Find("cointxt").GetComponent<Text>();
		Text GemTxt = DeadScreen.transform.Find("gemtxt").GetComponent<Text>();

		ScoreTxt.text = "0";
		CoinTxt.text = "0";
		GemTxt.text = "0";
		// Each step sets runner to 2*runner+1 (1, 3, 7, 15...) and clamps the shown value; a score
		// of 10 shows 1, 3, 7, 10.
		int runner = 0;
		while (runner < Score){
			ScoreTxt.text = Mathf.Clamp(runner = runner+runner+1,0,Score).ToString();
			yield return GameFunction.WaitTime[0];
			PlayerScript.instance.PlaySound(SoundList.instance.crack);
		}
		runner = 0;
		while (runner < CoinThis){
			CoinTxt.text = Mathf.Clamp(runner = runner+runner+1,0,CoinThis).ToString();
			yield return GameFunction.WaitTime[0];
			PlayerScript.instance.PlaySound(SoundList.instance.coin);
		}
		runner = 0;
		while (runner < GemThis){
			GemTxt.text = Mathf.Clamp(runner = runner+runner+1,0,GemThis).ToString();
			yield return GameFunction.WaitTime[0];
			PlayerScript.instance.PlaySound(SoundList.instance.gem);
		}

		//Generate Item
		List<GameObject> showlist = new List<GameObject>();
		DeadScreenItemContent.transform.localPosition = new Vector3(0,0,0);
		for (int i = 0; i < ItemThis.Count; i++){
			// Rows stack downward 130 units apart starting at y -70; only the first three animate
			// in, taking 1/3, 2/3 and 1 second.
			Vector3 v = new Vector3(400,-70 - 130*i,0);
			GameObject gi = ItemThis[i].getShowContainer(DeadScreenItemContent.transform);
			gi.transform.localPosition = v;
			gi.name += i;
			gi.GetComponent<Image>().color = new Color(Random.Range(0,0.5f),Random.Range(0,0.5f),Random.Range(0,0.5f));
			showlist.Add(gi);
			//Animate 3 Items
			if (i < 3){
				iTween.MoveFrom(gi,iTween.Hash("y",-500,"local",true,"time",(i+1)/3f));
			}
		}
		// With the screen disabled the wait below is skipped and teardown follows right away.
		if (!enableDeadScreen){
			inDeadScreen = false;
		}
		while (inDeadScreen){
			if (ShareMax <= 0){
				ShareBtn.SetActive(false);
			}
			yield return null;
		}
		// Teardown after the player leaves: save, clear rows and lanes, then report the score to
		// the mode's event.
		GameFunction.instance.SaveGame();
		foreach (GameObject gi in showlist){
			Destroy(gi);
		}
		DeadScreen.SetActive (false);
		for (int i = 0; i < LaneObj.Length; i++){
			DestroyLane(i);
		}
		if (GameFunction.instance.GameMode == "Boss" && selectedBoss >= 0){
			if (selectedBoss == 0){
				GameFunction.IncreaseEvent("EVENT_ID_BOSS_ASCEN", Score);
			}else if (selectedBoss == 1){
				GameFunction.IncreaseEvent("EVENT_ID_BOSS_SOULZEN", Score);
			}else if (selectedBoss == 2){
				GameFunction.IncreaseEvent("EVENT_ID_BOSS_ISVEH", Score);
			}

			//Show Boss Story Profile
			if (Bosses[selectedBoss].HPLeft <= 0 && Bosses[selectedBoss].Cleared == 1){
				menuScript.SoundPlay("ending");

				StoryScript.instance.BG.SetActive(true);
				if (selectedBoss == 0){
					StoryScript.instance.showStoryBlock("AFTERBOSS1");
				}else if (selectedBoss == 1){
					StoryScript.instance.showStoryBlock("AFTERBOSS2");
				}else if (selectedBoss == 2){
					StoryScript.instance.showStoryBlock("AFTERBOSS3");
				}
				while (MenuScript.isWindowOpen){
					yield return null;
				}
				StoryScript.instance.BG.SetActive(false);
			}
		}else{
			GameFunction.IncreaseEvent("EVENT_ID_PLAYER_RUNNER",Score);
		}
		GameFunction.instance.addExp(Score);
		PlayerScript.instance.anim.SetBool("Dead", false);
		isDead = false;
		menuScript.audioSource.pitch = 1;
		PlayerScript.instance.JumpTimes = 1;
		PlayerScript.instance.resetSpeed();
		PostScreen.SetActive(true);
		ShareBtn.SetActive(true);
		//Show Menu in Menuscript
		menuScript.openMenu ();
	}


	/// <summary>
	/// Grants one random item scaled by score and adds it to inventory and to this session's list.
	/// Weapons get Atk + score*BonusAtk + (Atk+BonusAtk)*[0,0.2), rounded; with Atk 10, BonusAtk 2
	/// and score 1 that is 12 to about 14.4. Bodies get the same formula on Def. Outside boss mode
	/// the item is equipped at once.
	/// </summary>
	public void GiveItemFromMiniGame(float score){
		WeaponScript item = GameFunction.instance.Weaponlist.RandomWeaponByRarity();
		//Update Values
		if (item.Part == "Weapon"){
			item.Atk = Mathf.RoundToInt(item.Atk + score*item.BonusAtk + (item.Atk + item.BonusAtk)*Random.Range(0f,0.2f)); //Some Random Values
		}else if (item.Part == "Body"){
			item.Def = Mathf.RoundToInt(item.Def + score*item.BonusAtk + (item.Def + item.BonusAtk)*Random.Range(0f,0.2f));
		}
		item.AddInventory();
		GameFunction.instance.a_maxItem++;
		if (GameFunction.instance.GameMode != "Boss"){
			item.Equip(); //Auto Set
		}
		ItemThis.Add(item);
		MenuScript.instance.ShowItemScreen (item);
	}

	/// <summary>
	/// Scales the warning effects by stuck time over total defense: overlay alpha on both lanes
	/// and, at quality 4 or higher, camera vignette and blur. The "Sleepy" animation layer weight
	/// is stuck time divided by 5.
	/// </summary>
	private void DeadEffectSet(float Stucktime){
		float percent = PlayerScript.instance.StuckTime/(GameFunction.instance.Def+GameFunction.instance.DefBonus);
		Color alpha = TopDead.GetComponent<SpriteRenderer>().color;
		PlayerScript.instance.anim.SetLayerWeight(PlayerScript.instance.anim.GetLayerIndex ("Sleepy"), 1 * (PlayerScript.instance.StuckTime/5));
		if (QualitySettings.GetQualityLevel() >= 4){
			Camera.main.GetComponent<VignetteAndChromaticAberration>().intensity = percent/2 + 0.036f;
			Camera.main.GetComponent<VignetteAndChromaticAberration>().blur = percent;
		}
		alpha.a = percent;
		TopDead.GetComponent<SpriteRenderer>().color = alpha;
		BottomDead.GetComponent<SpriteRenderer>().color = alpha;
	}

	/// <summary>
	/// Stops the results coroutine, so the teardown after its wait (save, lane cleanup, menu) does
	/// not run from there.
	/// </summary>
	public void TryAgain(){
		StopCoroutine(deadScreenCoroutine);
	}

	/// <summary>
	/// Reports Score to the leaderboard for the current mode and shows whether the post succeeded.
	/// </summary>
	public void PostScore(){
		if (GameFunction.instance.GameMode == "Run"){
			Social.ReportScore(Score, "LEADERBOARD_ID_BEST_RUNNING", (bool success) => {
				if (success) {
					GameFunction.instance.Notification(GameFunction.instance.FlyingNoti,new Vector3(0,0,0),"Score Posted !");
				} else {
					GameFunction.instance.Notification(GameFunction.instance.FlyingNoti,new Vector3(0,0,0),"Error: Can't Post..");
				}
			});
		}
		if (GameFunction.instance.GameMode == "Boss"){
			Social.ReportScore(Score, "LEADERBOARD_ID_BOSS_FIGHTER", (bool success) => {
				if (success) {
					GameFunction.instance.Notification(GameFunction.instance.FlyingNoti,new Vector3(0,0,0),"Score Posted !");
				} else {
					GameFunction.instance.Notification(GameFunction.instance.FlyingNoti,new Vector3(0,0,0),"Error: Can't Post..");
				}
			});
		}
	}

	/// <summary>
	/// In run or boss mode, each share adds one gem and bumps the shown gem count, which must still
	/// hold a plain integer. It also spends one of ShareMax, and the results loop hides the button
	/// at 0. Menu mode shares level and experience and pays nothing.
	/// </summary>
	public void ShareScore(){
		Text gemTxt = DeadScreen.transform.Find("gemtxt").GetComponent<Text>();
		if (GameFunction.instance.GameMode == "Run"){
			GameFunction.instance.ShareText("I've run " + Score + " levels in SSSS !","Running " + Score + " levels in SSSS is REALLLLLY HARD ! You think you can beat me ?, Show me by playing SSSS in PlayStore... https://play.google.com/store/apps/details?id=com.example.ssss");
			GameFunction.instance.addGem(1);
			gemTxt.text = (int.Parse(gemTxt.text) + 1) + "";
			PlayerScript.instance.PlaySound(SoundList.instance.gem);
			ShareMax--;
		}else if (GameFunction.instance.GameMode == "Boss"){
			GameFunction.instance.ShareText("I've done " + Score + " on the big boss !","Dealing " + Score + " damage to a big boss is REALLLLLY HARD ! You think you can beat me ?, Show me by playing SSSS in PlayStore... https://play.google.com/store/apps/details?id=com.example.ssss");
			GameFunction.instance.addGem(1);
			gemTxt.text = (int.Parse(gemTxt.text) + 1) + "";
			PlayerScript.instance.PlaySound(SoundList.instance.gem);
			ShareMax--;
		}else if (GameFunction.instance.GameMode == "Menu"){
			GameFunction.instance.ShareText("I've gained " + GameFunction.instance.ExpNow + " so far !","I'm at level" + GameFunction.instance.Level + " (Exp: " + GameFunction.instance.ExpNow + "). What about yours ?, Show me by playing SSSS in PlayStore... https://play.google.com/store/apps/details?id=com.example.ssss");
		}
	}

	/// <summary>
	/// Score and coin text are written only if the run canvas has that child.
	/// </summary>
	void SetScoreUI(){
		if (RunCanvas.Find("scoretxt") != null){
			RunCanvas.Find("scoretxt").GetComponent<Text>().text = Score + "";
		}
	}
	void SetCoinUI(){
		if (RunCanvas.Find("cointxt") != null){
			RunCanvas.Find("cointxt").GetComponent<Text>().text = CoinThis + "";
		}
	}

	/// <summary>
	/// Ends the wait in setDeadScreen so its teardown runs.
	/// </summary>
	public void pressBackToMenu(){
		inDeadScreen = false;
	}
}
