/*
 * Chooses the icon slots and the animator state from how many ingredient sprites are given. Events
 * reach OnAnimationCallback only after Start hooks it up, and names other than "played" and
 * "animFinish" are ignored.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

/// <summary>
/// Cooking effect showing one to three ingredient icons; "played" calls the callback and
/// "animFinish" removes the effect.
/// </summary>
public class FacilityCookEffect : MonoBehaviour
{
    public Animator animator;
    public AnimationCallback animCallback;
    public Action callback;
    public List<SpriteRenderer> listIcons = new List<SpriteRenderer>();

    void Awake()
    {

    }

    // Use this for initialization
    void Start()
    {
        animCallback.eventCallback = OnAnimationCallback;
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void SetMaterialIcon(Sprite icon1, Sprite icon2 = null, Sprite icon3 = null)
    {
        // One sprite uses slot 0 and two sprites use slots 1 and 2. With icon3 given, icon3 takes
        // slot 0 while icon1 and icon2 take slots 1 and 2, so listIcons needs at least three
        // entries.
        if (icon2 == null && icon3 == null)
        {
            listIcons[0].sprite = icon1;
            animator.Play("OneMaterial");
        }
        else if (icon2 != null && icon3 == null)
        {
            listIcons[1].sprite = icon1;
            listIcons[2].sprite = icon2;
            animator.Play("TwoMaterial");
        }
        else
        {
            listIcons[0].sprite = icon3;
            listIcons[1].sprite = icon1;
            listIcons[2].sprite = icon2;
            animator.Play("ThreeMaterial");
        }
    }

    public void OnAnimationCallback(string s, GameObject gameObject)
    {
        if (s == "played")
        {
            // The callback is optional; without it, "played" does nothing.
            if (callback != null)
            {
                callback();
            }
        }
        else if (s == "animFinish")
        {
            Destroy(this.gameObject);
        }
    }
}
