using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Has no behaviour; it does nothing when attached.
/// </summary>
public class WheelScript : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
