using UnityEngine;

//Holds the player while he touches it

public class ObstacleScript : MonoBehaviour {

	private bool touching;

	//From touchMeToParent on the obstacle's trigger
	public void TouchMe(Collider2D other, bool entering){
		if (other.gameObject.tag == "Player"){
			touching = entering;
		}
	}

	void Update(){
		if (touching && !PlayerScript.instance.invincible){
			PlayerScript.instance.StuckTime += Time.deltaTime;
		}
	}
}
