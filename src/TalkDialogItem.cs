/*
 * Dialog item whose message is set through SetText. On Start it resets its local rotation, and
 * parentTransform only stores a Transform for callers.
 */
using UnityEngine;
using UnityEngine.UI;

public class TalkDialogItem : MonoBehaviour
{
    public Text textMsg;
    private Transform _parentTransform;

    public Transform parentTransform
    {
        get
        {
            return _parentTransform;
        }
        set
        {
            _parentTransform = value;
        }
    }

	// Use this for initialization
	void Start ()
    {
        this.GetComponent<RectTransform>().localRotation = Quaternion.identity;
    }
	
	// Update is called once per frame
	void Update ()
    {
	
	}

    public void SetText(string msg)
    {
        textMsg.text = msg;
    }
}
