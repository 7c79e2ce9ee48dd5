/*
 * Moves the runner right at moveSpeed every frame unless FreezeChar is set, and makes it jump on a
 * tap when Jumpable allows. A jump is a parabola over jumpTime seconds, and boss projectiles that
 * hit the runner raise Damaged and vanish.
 */
using UnityEngine;
using TouchScript.Gestures;

//The Runner

public class PlayerScript : MonoBehaviour {

	public static PlayerScript instance;
	public Animator anim;

	//Pieces worn
	public WeaponScript Weapon;
	public WeaponScript Body;

	//This run
	public float StuckTime;
	public int Damaged;

	//Control
	public bool FreezeChar;
	public bool Jumpable;
	/// <summary>
	/// Spent by Jumps and set back to 1 on landing, so the runner gets one jump per flight unless
	/// another script raises it.
	/// </summary>
	public int JumpTimes = 1;
	public bool invincible;
	public float moveSpeed = 4f;
	public float jumpHeight = 2f;
	public float jumpTime = 0.6f;
	public GameObject HPCircle;

	private float startSpeed;
	private bool inAir;
	private float jumpClock, jumpOffset;
	private AudioSource audioSource;

	void Awake(){
		instance = this;
		anim = GetComponent<Animator>();
		audioSource = GetComponent<AudioSource>();
		startSpeed = moveSpeed;
	}

	void Start(){
		//A tap on the screen
		Camera.main.GetComponent<TapGesture>().Tapped += (sender, e) => {
			Jumps();
		};
	}

	void Update(){
		if (!FreezeChar){
			transform.Translate(Vector3.right * moveSpeed * Time.deltaTime);
		}
		//Rises and falls back by the jump's own offset, so a lane change during a jump keeps the new height
		if (inAir){
			jumpClock += Time.deltaTime;
			float p = Mathf.Clamp01(jumpClock / jumpTime);
			// With jumpHeight 2, the offset peaks at 4 × 2 × 0.5 × 0.5 = 2 when p is 0.5, and it
			// returns to 0 at p = 1.
			float offset = 4 * jumpHeight * p * (1 - p);
			transform.Translate(Vector3.up * (offset - jumpOffset));
			jumpOffset = offset;
			if (p >= 1){
				inAir = false;
				jumpOffset = 0;
				JumpTimes = 1;
			}
		}
	}

	public void Jumps(){
		if (Jumpable && JumpTimes > 0){
			JumpTimes--;
			inAir = true;
			jumpClock = 0;
		}
	}

	public void resetSpeed(){
		moveSpeed = startSpeed;
	}

	public void PlaySound(AudioClip clip){
		audioSource.clip = clip;
		audioSource.Play();
	}

	public void ShowHPCircleNoFade(bool show){
		HPCircle.SetActive(show);
	}

	//Boss Projectile
	void OnTriggerEnter2D(Collider2D other){
		if (other.gameObject.tag == "Projectile" && !invincible){
			Damaged++;
			Destroy(other.gameObject);
		}
	}
}
