/*
 * Holds the sound-effect clips set in the scene, reached through instance after Awake.
 */
using UnityEngine;

//Sound Effects

public class SoundList : MonoBehaviour {

	public static SoundList instance;
	public AudioClip correct, wrong, coin, crack, achievement, evillaugh, end, gem, wearing, notification, eraser, miss, punch;

	void Awake(){
		instance = this;
	}
}
