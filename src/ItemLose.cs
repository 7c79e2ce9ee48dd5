/*
 * Reveals an item: Start hides the item, its tab and the close button, and then runs a coroutine.
 * The coroutine fades an effect image in, shows the item, fades the effect out and enables the
 * close button. Close sets a flag that the coroutine polls before it plays the exit animation and
 * destroys the object. Close also returns control to the player after a mini-game.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class ItemLose : MonoBehaviour
{
	public GameObject item;
	public GameObject itemtab;
	public GameObject CloseBtn;
	public bool close;
	public Image Effect;
	// Use this for initialization
	void Start ()
	{
		CloseBtn.SetActive (false);
		item.SetActive (false);
		itemtab.SetActive (false);
		StartCoroutine (ItemShowProgress ());
	}

	IEnumerator ItemShowProgress ()
	{
		PlayerScript.instance.PlaySound (SoundList.instance.crack);
		// Alpha rises by 0.1 each frame, so fading in from zero takes about ten frames.
		while (Effect.color.a < 1) {
			Color cl = Effect.color;
			cl.a += 0.1f;
			Effect.color = cl;
			yield return null;
		}
		item.SetActive (true);
		itemtab.SetActive (true);
		while (Effect.color.a > 0) {
			Color cl = Effect.color;
			cl.a -= 0.1f;
			Effect.color = cl;
			yield return null;
		}
		CloseBtn.SetActive (true);
		// Polls once per frame until Close sets the flag.
		while (!close)
			yield return null;
		PlayerScript.instance.PlaySound (SoundList.instance.crack);
		GetComponent<Animator> ().Play ("Leave");
		Destroy (gameObject, GetComponent<Animator> ().GetCurrentAnimatorStateInfo (0).length);
	}

	public void Close ()
	{
		close = true;
		// Movement and jumping are restored only when a mini-game was active.
		if (LevelScript.instance.inMiniGame) {
			LevelScript.instance.inMiniGame = false;
			PlayerScript.instance.FreezeChar = false;
			PlayerScript.instance.Jumpable = true;
		}
	}
}
