using UnityEngine;

public class AnimationCallback : MonoBehaviour {
    public System.Action<string, GameObject> eventCallback;

    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void OnAnimationEvent(string param){
		// Does nothing when no callback is assigned; the string comes from the animation event's
		// parameter.
		if (null != eventCallback) {
			eventCallback (param, this.gameObject);
		}

	}

}
