/*
 * A short-lived emoji that plays an animation and destroys itself when the animation raises the
 * "EmojiEnd" event, calling its callback first.
 */
using UnityEngine;
using System;

public class EmojiItem : MonoBehaviour
{
    Transform _parentTransform;
    public System.Action<EmojiItem> callback;
    public AnimationCallback animationCallback;
    public Vector3 deltaPosition = Vector3.zero;
    public float scale = .3f;

    public Transform parentTransform
    {
        get { return _parentTransform; }
        set { _parentTransform = value; }
    }

    // Use this for initialization
    void Start()
    {
        // The event hook is taken from a child named "Animator" unless it was already assigned.
        // Start also resets the rotation and applies the scale evenly on all three axes, 0.3 by
        // default.
        if (animationCallback == null)
        {
            animationCallback = transform.Find("Animator").GetComponent<AnimationCallback>();
        }

        animationCallback.eventCallback = OnAnimationEvent;

        GetComponent<RectTransform>().localRotation = Quaternion.identity;
        GetComponent<RectTransform>().localScale = new Vector3(scale, scale, scale);
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void OnAnimationEvent(string param, GameObject gameObject)
    {
        if (param == "EmojiEnd")
        {
            // The callback runs before the object is destroyed, so it still receives this item
            // intact.
            if (callback != null)
            {
                callback(this);
            }

            Destroy(this.gameObject);
        }
    }
}
