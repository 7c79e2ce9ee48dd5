using UnityEngine;

/// <summary>
/// Forwards trigger enter and exit to the parent's ObstacleScript; the parent must have one or
/// these throw.
/// </summary>
public class touchMeToParent : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnTriggerEnter2D(Collider2D other) {
		transform.parent.GetComponent<ObstacleScript> ().TouchMe ( other, true );
	}

	void OnTriggerExit2D(Collider2D other) {
		transform.parent.GetComponent<ObstacleScript> ().TouchMe ( other, false );
	}
}
