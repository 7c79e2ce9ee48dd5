/*
 * Runs an egg-opening reveal as one coroutine started from Start. The first three Smash calls each
 * fire the animator's Smash trigger and play a crack sound, and the first two also swap the egg
 * sprite. After the third, an overlay fades in, the egg is replaced by the item and its tab, and
 * the overlay fades out. Close then lets the sequence play the leave animation and destroy the
 * object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ItemShow : MonoBehaviour
{
	public GameObject item, itemtab, CloseBtn;
	public GameObject Egg;
	public Sprite Egg1, Egg2;
	public bool smash, close;
	public Image Effect;

	void Start()
	{
		CloseBtn.SetActive(false);
		item.SetActive(false);
		itemtab.SetActive(false);

		StartCoroutine(ItemShowProgress());
	}

	IEnumerator ItemShowProgress()
	{
		while (!smash) yield return null;
		// Clearing the flag after each wait makes each stage need its own Smash call.
		smash = false;
		Egg.GetComponent<Image>().sprite = Egg1;
		GetComponent<Animator>().SetTrigger("Smash");
		PlayerScript.instance.PlaySound(SoundList.instance.crack);
		while (!smash) yield return null;
		smash = false;
		GetComponent<Animator>().SetTrigger("Smash");
		PlayerScript.instance.PlaySound(SoundList.instance.crack);
		Egg.GetComponent<Image>().sprite = Egg2;
		while (!smash) yield return null;
		smash = false;
		GetComponent<Animator>().SetTrigger("Smash");
		PlayerScript.instance.PlaySound(SoundList.instance.crack);
		// Alpha rises 0.1 per frame, so from 0 it takes about ten frames, and the egg-to-item swap
		// happens under the opaque overlay.
		while (Effect.color.a < 1)
		{
			Color cl = Effect.color;
			cl.a += 0.1f;
			Effect.color = cl;
			yield return null;
		}
		Egg.SetActive(false);
		item.SetActive(true);
		itemtab.SetActive(true);
		while (Effect.color.a > 0)
		{
			Color cl = Effect.color;
			cl.a -= 0.1f;
			Effect.color = cl;
			yield return null;
		}
		CloseBtn.SetActive(true);
		while (!close) yield return null;
		PlayerScript.instance.PlaySound(SoundList.instance.achievement);
		GetComponent<Animator>().Play("Leave");
		Destroy(gameObject, GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).length);
	}

	public void Close()
	{
		close = true;
		// close is set regardless, but player control is restored only while a level is in a mini
		// game.
		if (LevelScript.instance != null && LevelScript.instance.inMiniGame)
		{
			LevelScript.instance.inMiniGame = false;
			PlayerScript.instance.FreezeChar = false;
			PlayerScript.instance.Jumpable = true;
		}
	}

	public void Smash() { smash = true; }
}
