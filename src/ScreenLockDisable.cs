using UnityEngine;

public class ScreenLockDisable : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
		// Keeps the screen from dimming or locking for as long as the setting is left unchanged.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
	}
	
	// Update is called once per frame
	void Update () {
	}
}
