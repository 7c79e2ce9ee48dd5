/*
 * Every fireWait seconds, spawns a projectile at BossBody under this object, sends it in a
 * straight line over flyTime seconds to where the player stood at that moment, and destroys it on
 * arrival.
 */
using UnityEngine;

//Boss Scene: fires at the player while enabled

public class ProjectileScript : MonoBehaviour {

	public Transform BossBody;
	public GameObject projectile;
	public float fireWait = 3f;
	public float flyTime = 2f;
	private float timer;

	void Update(){
		timer += Time.deltaTime;
		if (timer >= fireWait){
			timer = 0;
			GameObject shot = Instantiate(projectile, BossBody.position, Quaternion.identity, transform);
			Vector3 target = PlayerScript.instance.transform.position;
			iTween.MoveTo(shot, iTween.Hash("x", target.x, "y", target.y, "time", flyTime, "easetype", iTween.EaseType.linear));
			Destroy(shot, flyTime);
		}
	}
}
