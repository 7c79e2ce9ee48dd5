/*
 * Runs a scripted tutorial story as one coroutine per story state. It shows panels and generated
 * talk boxes one at a time, and each is advanced by a tap. StoryBlock wraps one panel with its
 * slide-in, child fade-out, time scale and timing options. StoryScript keeps the blocks of a named
 * set still to show in Queue and the visible ones in Showing. showStoryBlock raises
 * MenuScript.isWindowOpen and tappedHandler lowers it once Showing empties, so the story coroutine
 * waits on that flag between steps. Each state ends by storing the next state and starting a fresh
 * coroutine for it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TouchScript;
using TouchScript.Gestures;

[System.Serializable]
public class StoryBlock
{
    /// <summary>
    /// Panel shown for this block; when null, showStoryBlock skips activation and fading and still
    /// does the queue and tap bookkeeping.
    /// </summary>
    public GameObject Block;
    public Vector3 Pos = new Vector3(0,0,0);
    public bool Close = false;
    /// <summary>
    /// Seconds before the block can be dismissed: above 0 starts timedStoryBlock, below 0 waits for
    /// isCloseBlock, and 0 leaves it to a normal tap.
    /// </summary>
    public float Time = 0;
    /// <summary>
    /// Copied to Time.timeScale while the block shows, so the default 0 pauses the game until a
    /// closing tap sets it back to 1.
    /// </summary>
    public float timeScale = 0;
    /// <summary>
    /// With Time above 0, dismisses the block by itself when the time runs out instead of handing
    /// taps back.
    /// </summary>
    public bool autoClick = false;
    
    [HideInInspector]
    public bool isTalkbox = false;

    [HideInInspector]
    public bool Alone = true;

    public StoryBlock(GameObject block){
        this.Block = block;
    }

    public void fadeIn(){
        Block.SetActive(true);
        // Animates from one unit lower over half a second, so the panel slides up into its own
        // position.
        iTween.MoveFrom(Block,new Vector3(Block.transform.position.x,Block.transform.position.y-1,Block.transform.position.z),0.5f);
    }

    public void fadeOut(){
        // Fades every descendant Image and Text to alpha 0, recursing through each level of
        // children.
        fadeChildOut (Block.transform);
        if (isTalkbox)
        {
            Object.Destroy(Block, 1);
        }
        Block.SetActive(false);
    }

    private void fadeChildIn(Transform superChild){
        if(superChild.childCount>0){
            foreach (Transform child in superChild) {
				if (child.GetComponent<Image>() != null) {
					child.GetComponent<Image> ().CrossFadeAlpha (1f, 0.5f, true);
				}
				if (child.GetComponent<Text> () != null) {
					child.GetComponent<Text> ().CrossFadeAlpha (1f, 0.5f, true);
				}
				fadeChildOut (child);
			}
		}
	}

	private void fadeChildOut(Transform superChild){
		if(superChild.childCount>0){
			foreach (Transform child in superChild) {
				if (child.GetComponent<Image>() != null) {
					child.GetComponent<Image> ().CrossFadeAlpha(0f, 0.5f, true);
				}
				if (child.GetComponent<Text> () != null) {
					child.GetComponent<Text> ().CrossFadeAlpha (0f, 0.5f, true);
				}
				fadeChildOut(child);
			}
		}
	}

	/// <summary>
	/// Replaces the panel colour with black at alpha a; for example 0.5 gives half-transparent
	/// black.
	/// </summary>
	public void colChange(float a){
		Color color = new Color (0.0f, 0f, 0f,a);
		Block.GetComponent<Image>().color = color;
	}
}

public class StoryScript : MonoBehaviour {

	public GameObject TalkBox;
	public GameObject BG;

	public enum SS{
		DONT,
		STORY_START,
		WAKE,
		TT_LOSE,
		FINISHED
	};
	/// <summary>
	/// Chooses the branch of storyTelling; it is updated after each state finishes and re-read
	/// while waiting for the user to load.
	/// </summary>
	public SS storyState = SS.STORY_START;

	[System.Serializable]
	public class StoryBlockSet
	{
		public string Name;
		public StoryBlock[] blocks;
	}
	/// <summary>
	/// Named block sets looked up by showStoryBlock(string), such as "STORY1" or "RUN" used by the
	/// story coroutine.
	/// </summary>
	public StoryBlockSet[] StoryList;

	/// <summary>
	/// When true, the next tap fades out the visible group; showStoryBlock sets it from the block's
	/// Close flag or an empty Queue.
	/// </summary>
	public bool close = false;

	/// <summary>
	/// Blocks on screen in the order shown; tappedHandler removes them from the front.
	/// </summary>
	private List<StoryBlock> Showing = new List<StoryBlock>();
	/// <summary>
	/// Blocks of a set still to come; each showStoryBlock call moves the block it shows out of
	/// here.
	/// </summary>
	private List<StoryBlock> Queue = new List<StoryBlock>();

    /// <summary>
    /// Set from outside to end a block with negative Time; waitStoryBlock resets it to false after
    /// use.
    /// </summary>
    public bool isCloseBlock = false;

	public static StoryScript instance = null;

	void Update(){

	}

	void Awake(){
		instance = this;
	}

	void Start () {
		// Keeps touch layer 0 off until the first block is shown, where showStoryBlock turns it
		// on.
		TouchManager.Instance.Layers[0].enabled = false;
		StoryTelling (storyState);
	}

	void StoryTelling(SS state){
		StartCoroutine (storyTelling (state));
	}

	IEnumerator storyTelling(SS state){
		// Each frame of waiting takes storyState again, so a state set during loading decides the
		// branch.
		while (!GameFunction.instance.userLoaded) {
			yield return null;
			state = storyState;
		}

		admob.Admob.Instance().removeBanner("defaultBanner");

		if (state == SS.STORY_START) {//Story Prologue

			MenuScript.instance.SoundPlay("story");
			MenuScript.instance.audioSource.loop = false;
			BG.SetActive (true);

			showStoryBlock ("STORY1");
			// Each wait on isWindowOpen holds the story until tappedHandler has removed every
			// showing block.
			while (MenuScript.isWindowOpen) {
				yield return null;
			}

			BG.SetActive (false);
			WeaponScript weapon = GameFunction.instance.Weaponlist.getWeapon ("student");
			weapon.Equip ();

			//Story 1
			MenuScript.instance.audioSource.loop = true;
			MenuScript.instance.openBossNoSelect ();
            LevelScript.instance.fixedLane = 0;
            LevelScript.instance.oneLane = true;
            GameObject.Find("Boss_Book_Scene(Clone)").GetComponent<ProjectileScript>().enabled = false;

			ShowTalkBox (GameFunction.instance.Name, "Where is this place ?.\nWhy it's so scary ?\nIs this a <b>dream</b> ?", Color.green,1,3);
			while (MenuScript.isWindowOpen) {
				yield return null;
			}
			ShowTalkBox ("Cruel Homework", "Here you are, little student.. \n Why don't you stop running around and <b>DO HOMEWORK</b> !. \n I'll punish you so hard !", Color.red,1,3);
			while (MenuScript.isWindowOpen) {
				yield return null;
			}

			showStoryBlock ("BOSSRUN"); //Run Tutorial
			while (MenuScript.isWindowOpen) {
				yield return null;
			}
			ShowTalkBox ("???", "Hey, can you hear me ?", Color.yellow,1,1);
			while (MenuScript.isWindowOpen) {
				yield return null;
			}
			ShowTalkBox (GameFunction.instance.Name, "Who are you ?", Color.green,1,1);
			while (MenuScript.isWindowOpen) {
				yield return null;
			}
			ShowTalkBox ("???", "Can't you remember ?\nI'm with you everywhere :)", Color.yellow,1,1);
			while (MenuScript.isWindowOpen) {
				yield return null;
			}
			ShowTalkBox (GameFunction.instance.Name, "Teddy !!!\nYou are here to help me ?!", Color.green,1,1);
			while (MenuScript.isWindowOpen) {
				yield return null;
			}
			ShowTalkBox ("Teddy", "Of course :)\nYou need to fight it. Face what you don't like", Color.yellow,1,1);
			while (MenuScript.isWindowOpen) {
				yield return null;
			}
			ShowTalkBox (GameFunction.instance.Name, "But how ?\nI don't like it\nI'm not that strong too", Color.green,1,1);
			while (MenuScript.isWindowOpen) {
				yield return null;
			}
			ShowTalkBox ("Teddy", "Hold me. Run into it. \nYou must not run away.\nYou need to be strong !", Color.yellow,1,1);
			while (MenuScript.isWindowOpen) {
				yield return null;
			}
			ShowTalkBox (GameFunction.instance.Name, "Uh, Okay....", Color.green,1,2);
			while (MenuScript.isWindowOpen) {
				yield return null;
			}

			LevelScript.instance.oneLane = false;
            {
			    WeaponScript Item = GameFunction.instance.Weaponlist.getWeapon ("teddy");
			    Item.Equip ();

			    showStoryBlock ("BOSSFIGHT"); //Fight Tutorial
			    TouchManager.Instance.Layers[0].enabled = false;
			    // The fight tutorial continues until the first boss has at most 470 HP left, then
			    // the touch layer is turned back on.
			    while (LevelScript.instance.Bosses[0].HPLeft > 470) {
				    yield return null;
                }
            }
			TouchManager.Instance.Layers[0].enabled = true;

			yield return GameFunction.WaitTime[3];
			LevelScript.instance.oneLane = true;
			ShowTalkBox ("Cruel Homework", "Hey! It's too much!\n Young boy, Why don't you fear me ?!!\n<b><i>YOU JUST MADE ME ANGRY !!</i></b>", Color.red,1,1);
			while (MenuScript.isWindowOpen) {
				yield return null;
			}
			ShowTalkBox ("Teddy", "<b>STOP !!!</b> Don't you dare hurt him !!!", Color.yellow,1,2);
			while (MenuScript.isWindowOpen) {
				yield return null;
			}
			PlayerScript.instance.Jumpable = false;
			// Dropping alpha to 0 with zero duration makes the half-second fade below start from
			// fully transparent.
			BG.GetComponent<Image> ().CrossFadeAlpha (0.0f, 0f, true);
			BG.SetActive (true);
			BG.GetComponent<Image> ().CrossFadeAlpha (1f, 0.5f, true);
			// CrossFadeAlpha fades the canvas renderer and not Image.color, so the renderer's alpha
			// is waited for.
			while (BG.GetComponent<Image> ().canvasRenderer.GetAlpha () < 1) {
				yield return null;
			}
			MenuScript.instance.SoundPlay ("home");

			showStoryBlock ("STORY2");
			while (MenuScript.isWindowOpen) {
				yield return null;
			}
			BG.SetActive (false);
			PlayerScript.instance.Jumpable = true;
            LevelScript.instance.enableDeadScreen = false;
            // isDead is set while the dead screen is switched off, and the screen is switched back
            // on right after.
            LevelScript.instance.isDead = true;
            LevelScript.instance.enableDeadScreen = true;
            LevelScript.instance.Score = 0;
			LevelScript.instance.oneLane = false;
			// The next state begins only after GameMode becomes "Menu".
			while (GameFunction.instance.GameMode != "Menu") {
				yield return null;
			}
			storyState = SS.WAKE;
			StoryTelling (storyState);

		} else if (state == SS.WAKE) {
			ShowTalkBox (GameFunction.instance.Name, "Where is my <b>Teddy</b> ?.\nIsn't that a dream ??\n", Color.green,1,2);
			while (MenuScript.isWindowOpen) {
				yield return null;
			}
			ShowTalkBox (GameFunction.instance.Name, "No wayy !!!\n <b>Teddy</b> ?\nIs he really gone ??", Color.green,1,2);
			while (MenuScript.isWindowOpen) {
				yield return null;
			}
			ShowTalkBox (GameFunction.instance.Name, "He said I have to find <b>the real happiness</b>\nMaybe it means himself ?\nHe is my happiness.", Color.green,1,2);
			while (MenuScript.isWindowOpen) {
				yield return null;
			}
			ShowTalkBox (GameFunction.instance.Name, "I have to go outside.", Color.green,1,2);
			while (MenuScript.isWindowOpen) {
				yield return null;
			}

            LevelScript.instance.fixedLane = -1;
            MenuScript.instance.openRun ();
            // The waits below follow this level order: each block appears and the story moves on
            // when CurrentLevel leaves that value, then a second pass over 9, 3, 18, 20, 19, 21
            // runs before the mini game.
            LevelScript.instance.LaneQueue.AddRange(new int[] { 0, 0, 0, 0, 0, 0, 0, 9, 9, 3, 3, 18, 18, 20, 20, 19, 19, 21, 21,9,3,18,20,19,21 }); 
            LevelScript.instance.forceMiniGame = -2;
            LevelScript.instance.respawn = 99;
            while (MenuScript.isWindowOpen) {
				yield return null;
			}
			showStoryBlock ("RUN");
			while (LevelScript.instance.CurrentLevel == 0) {
				yield return null;
			}
			showStoryBlock ("BLOCK_JUMP");
			while (LevelScript.instance.CurrentLevel == 9) {
				yield return null;
			}
			showStoryBlock ("BLOCK_LAVA");
			while (LevelScript.instance.CurrentLevel == 3) {
				yield return null;
			}
			showStoryBlock ("BLOCK_SPEED");
			while (LevelScript.instance.CurrentLevel == 18) {
				yield return null;
			}
			showStoryBlock ("BLOCK_BACK");
			while (LevelScript.instance.CurrentLevel == 20) {
				yield return null;
			}
			showStoryBlock ("BLOCK_STOP");
			while (LevelScript.instance.CurrentLevel == 19) {
				yield return null;
			}
			showStoryBlock ("BLOCK_GRAVITY");
			while (LevelScript.instance.CurrentLevel == 21) {
				yield return null;
			}
			showStoryBlock ("MINIGAME");
			while (LevelScript.instance.CurrentLevel == 9) {
				yield return null;
			}
			while (LevelScript.instance.CurrentLevel == 3) {
				yield return null;
			}
			while (LevelScript.instance.CurrentLevel == 18) {
				yield return null;
			}
			while (LevelScript.instance.CurrentLevel == 20) {
				yield return null;
			}
			while (LevelScript.instance.CurrentLevel == 19) {
				yield return null;
			}
			while (LevelScript.instance.CurrentLevel == 21) {
				yield return null;
			}
            LevelScript.instance.forceMiniGame = 0;
            // Waits first for the mini game to start and then for it to end, so the frames before
            // it starts do not end the wait.
            while (!LevelScript.instance.inMiniGame)
            {
                yield return null;
            }
            while (LevelScript.instance.inMiniGame) {
				yield return null;
			}
			ShowTalkBox (GameFunction.instance.Name, "I wonder how far I can run...", Color.green,1,2);
			LevelScript.instance.forceMiniGame = -1;
			LevelScript.instance.respawn = 0;
			while (GameFunction.instance.GameMode != "Menu") {
				yield return null;
			}
			storyState = SS.TT_LOSE;
			StoryTelling (storyState);

		}else if (state == SS.TT_LOSE) {
			// The loss screen block waits until any open window closes; FINISHED and DONT have no
			// branch, so a later call runs no story steps.
			while (MenuScript.isWindowOpen) {
				yield return null;
			}
			showStoryBlock ("LOSE+MENU");
			storyState = SS.FINISHED;
		}
	}

	/// <summary>
	/// Clones the TalkBox template under the same parent, fills its two texts, tints it with bg at
	/// alpha 0.7 and shows it like any block. It is never in Queue and Alone stays true, so once
	/// Queue is empty a tap closes it alone; time is handled as the block's Time.
	/// </summary>
	public void ShowTalkBox(string Name,string Text,Color bg,float timeScale = 1,float time = 0){
		StoryBlock talkbox = new StoryBlock (Object.Instantiate (TalkBox, TalkBox.transform.position, Quaternion.identity, TalkBox.transform.parent));
		talkbox.isTalkbox = true;
		talkbox.timeScale = timeScale;
		talkbox.Time = time;
		talkbox.Block.transform.Find("BigText").GetComponent<Text>().text = Name;
		talkbox.Block.transform.Find ("SmallText").GetComponent<Text> ().text = Text;
		bg.a = 0.7f;
		talkbox.Block.GetComponent<Image> ().color = bg;
		showStoryBlock (talkbox);
		PlayerScript.instance.PlaySound (SoundList.instance.notification);
	}

	public void showWaitBlock(int i,int j){
		showStoryBlock (StoryList [i].blocks [j]);
	}

	public void showStoryBlock(string name){
		// Only the first set with a matching name is queued, and an unknown name does nothing.
		for (int i = 0; i < StoryList.Length; i++) {
			if (StoryList [i].Name == name) {
				showStoryBlock (i);
				break;
			}
		}
	}

	public void showStoryBlock (int i,int j){
		showStoryBlock(StoryList[i].blocks[j]);
	}

	/// <summary>
	/// Example: a set of three blocks with Close false. The first tap shows the second block and
	/// the next shows the third, which sets close because Queue is now empty. The last tap fades
	/// all three, stopping at the Alone third block, and closes the window.
	/// </summary>
	public void showStoryBlock(int i){
		for (int j = 0; j < StoryList [i].blocks.Length; j++) {
			if (j != StoryList [i].blocks.Length - 1) {
				StoryList [i].blocks [j].Alone = false;
			} else {
				StoryList [i].blocks [j].Alone = true;
			}
			Queue.Add (StoryList [i].blocks [j]);
		}
		showStoryBlock (Queue [0]);
	}

	public void showStoryBlock(StoryBlock story){
		MenuScript.isWindowOpen = true;
		// Taken from the block each time, so the last block shown decides the game speed until a
		// closing tap.
		Time.timeScale = story.timeScale;
		if (story.Block != null) {
			story.Block.SetActive (true);
			story.fadeIn ();
		}
		Showing.Add (story);
		if (Queue.Contains (story)) {
			Queue.Remove (story);
		}
		if (story.Close || Queue.Count == 0) {
			close = true;
		} else {
			close = false;
		}
		// The tap handler is attached only for the first showing block, and taken off first, so it
		// is never added twice, also when a tap that closed the blocks shows the next one.
		if (Showing.Count == 1) {
			TouchManager.Instance.Layers[0].enabled = true;
			Camera.main.gameObject.GetComponent<TapGesture> ().Tapped -= tappedHandler;
			Camera.main.gameObject.GetComponent<TapGesture> ().Tapped += tappedHandler;
		}
		// Time above 0 hands over to timedStoryBlock and below 0 to waitStoryBlock; both detach
		// the tap handler until they finish.
		if (story.Time > 0) {
			StartCoroutine (timedStoryBlock (story.Time, story.autoClick));
		}
		if (story.Time < 0) {
			StartCoroutine (waitStoryBlock ());
		}
	}

	IEnumerator timedStoryBlock(float sec,bool autoClick){
		Camera.main.gameObject.GetComponent<TapGesture> ().Tapped -= tappedHandler;
		// The seconds are truncated to index WaitTime, so 2.7 uses WaitTime[2].
		yield return GameFunction.WaitTime[(int)sec];
		if (autoClick) {
			// Calls the handler with no sender, the same as a tap.
			tappedHandler (null, null);
		} else {
			Camera.main.gameObject.GetComponent<TapGesture> ().Tapped += tappedHandler;
		}
	}

	IEnumerator waitStoryBlock(){
		Camera.main.gameObject.GetComponent<TapGesture> ().Tapped -= tappedHandler;
		while (!isCloseBlock) {
			yield return null;
		}
		isCloseBlock = false;
		Camera.main.gameObject.GetComponent<TapGesture> ().Tapped += tappedHandler;
		tappedHandler (null, null);
	}

	void tappedHandler(object sender, System.EventArgs e){
		// Fades blocks from the front of Showing up to and including the first Alone block,
		// counting them in i so exactly those are removed.
		if (close) {
			Time.timeScale = 1;
			int i = 0;
			foreach(StoryBlock story in Showing){
				story.fadeOut ();
				i++;
				if (story.Alone) {
					break;
				}
			}
			Showing.RemoveRange (0, i);
		}
		// Shows the next queued block even when nothing was closed, so taps while close is false
		// step through the set.
		if (Queue.Count > 0) {
			showStoryBlock (Queue [0]);
		}
		// Once nothing is visible, releases the story wait, turns touch layer 0 off and removes
		// the handler so later taps do nothing.
		if(Showing.Count == 0){
			MenuScript.isWindowOpen = false;
			TouchManager.Instance.Layers[0].enabled = false;
			Camera.main.gameObject.GetComponent<TapGesture> ().Tapped -= tappedHandler;
		}
	}

}
