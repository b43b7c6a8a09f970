/*
 * Plays a short animation in which an icon flies to the inventory, then removes itself. SetIcon
 * puts the sprite on every listed renderer and starts the animation, and the animation callback
 * hooked in Start destroys the object.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SolneNo.Localization;
using SolneNo.Audio;

public class InventoryCollectEffect : MonoBehaviour
{
	public Animator animator;
	public AnimationCallback animCallback;
	public List<SpriteRenderer> listIcons = new List<SpriteRenderer>();

	void Awake ()
	{

	}

	void Start ()
	{
		animCallback.eventCallback = new System.Action<string, GameObject>(OnAnimationCallback);
	}

	// Update is called once per frame
	void Update ()
	{

	}

	public void SetIcon(Sprite icon)
	{
		foreach(SpriteRenderer spriteRenderer in listIcons)
		{
			spriteRenderer.sprite = icon;
		}
		animator.Play("goToInventory");
	}

	public void OnAnimationCallback (string s, GameObject gameObject) 
	{
		// Any callback event from the animation destroys the whole effect object.
		Destroy(this.gameObject);
	}
}
