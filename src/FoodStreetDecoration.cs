/*
 * A fixed food street building with instanceId -9 that can't be moved or stored. On tap it opens
 * the food street page once the street's data has loaded. It swaps its title sprite to match the
 * current language and exposes separate on/off and lock/unlock animators. The language listener is
 * added in Init and removed in OnDestroy.
 */
using SolneNo.Localization;
using UnityEngine;

public class FoodStreetDecoration : Decoration
{
	private MainScene mainScene;

	public Animator animatorOnOff;

	/// <summary>
	/// Last state played on animatorOnOff, used to skip replays; it starts empty, so the first call
	/// always plays.
	/// </summary>
	private string currentAnimatorOnOffState = string.Empty;

	private const string onState = "FoodExpo_ani";

	private const string offState = "FoodExpo_off_ani";

	public Animator animatorlockUnlock;

	private const string unlockState = "FoodExpo_unlock";

	private const string lockState = "FoodExpo_lock";

	private const string normalState = "FoodExpo_normal";

	public SpriteRenderer spriteRendererTitle;

	public Sprite spriteTitle_Chinese;

	public Sprite spriteTitle_S_Chinese;

	public Sprite spriteTitle_English;

	protected override void Awake()
	{
		base.Awake();
		// The fixed id is set in Awake, before any Init.
		instanceId = -9;
		mainScene = Object.FindObjectOfType<MainScene>();
	}

	protected override void Update()
	{
		base.Update();
	}

	private void OnDestroy()
	{
		SimpleBroadcastEvent.eventOnChangeLanguage -= CheckLanguage;
	}

	public void Init(int _x = 0, int _y = 0, DecorationDirection _dir = DecorationDirection.None)
	{
		Init(_x, _y, _dir, true, true);
		movable = false;
		storable = false;
		CheckLanguage();
		SimpleBroadcastEvent.eventOnChangeLanguage += CheckLanguage;
	}

	private void CheckLanguage()
	{
		// Matched after lowercasing; any language other than these three leaves the current title
		// sprite as it is.
		string language = Localization.language.ToLower();
		if (language == "chinese")
		{
			spriteRendererTitle.sprite = spriteTitle_Chinese;
		}
		else if (language == "s_chinese")
		{
			spriteRendererTitle.sprite = spriteTitle_S_Chinese;
		}
		else if (language == "english")
		{
			spriteRendererTitle.sprite = spriteTitle_English;
		}
	}

	public override void OnClick()
	{
		base.OnClick();
		// As the food truck does: the page opens outside edit mode and visits, once the street's data has loaded.
		if (!mainScene.mapController.isEditMode && !mainScene.mapController.isVisitScene && Singleton<GameDataManager>.Instance.userData.foodStreetData != null)
		{
			mainScene.OpenPage(SolneNo.UI_Page.PageManager.pageResourcesPath + "FoodStreetPage");
		}
	}

	public void SetOnOffAnimatiorState(string state)
	{
		// Repeating the current state is a no-op, and the state is still recorded when no animator
		// is assigned.
		if (!(currentAnimatorOnOffState == state))
		{
			currentAnimatorOnOffState = state;
			if (!(animatorOnOff == null))
			{
				animatorOnOff.Play(state);
			}
		}
	}

	public void SetLockUnlockAnimatiorState(string state)
	{
		// Unlike the on/off animator, this one replays the state on every call.
		if (!(animatorlockUnlock == null))
		{
			animatorlockUnlock.Play(state);
		}
	}

	public void StartUnlock()
	{
		SetLockUnlockAnimatiorState("FoodExpo_unlock");
	}
}
