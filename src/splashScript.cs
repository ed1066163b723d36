/*
 * Sets the loading object swinging 150 units side to side in a loop, and logs the device
 * identifier, when the splash starts.
 */
using UnityEngine;

public class splashScript : MonoBehaviour {
	// Use this for initialization
	void Start () {
		GameObject loading = transform.FindChild("loading").gameObject;

		iTween.MoveBy(loading, iTween.Hash("x", 150, 
			"easetype", "easeInOutQuad",
			"looptype", "pingpong",
			"time", 1f
			));

		print("uid: " + SystemInfo.deviceUniqueIdentifier);
	}
}
