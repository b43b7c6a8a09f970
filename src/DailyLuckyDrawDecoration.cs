/*
 * A fixed map decoration that shows a title sprite for the current language and opens the daily
 * lucky-draw page when tapped in normal play. Init sets the sprite and subscribes to language
 * changes, and OnDestroy removes that subscription.
 */
using UnityEngine;
using IsoTools;
using SolneNo.UI_Page;
using SolneNo.Localization;

public class DailyLuckyDrawDecoration : Decoration {

	private MainScene mainScene;
	public SpriteRenderer spriteRendererTitle;
	public Sprite spriteTitle_Chinese;
	public Sprite spriteTitle_S_Chinese;
	public Sprite spriteTitle_English;

	override protected void Awake ()
	{
		base.Awake ();
		instanceId = -9;
		mainScene = FindObjectOfType<MainScene>();
	}

	private void OnDestroy()
	{
		SimpleBroadcastEvent.eventOnChangeLanguage -= CheckLanguage;
	}

	public void Init(int _x = 0, int _y = 0, DecorationDirection _dir = DecorationDirection.None) 
	{
      	base.Init(_x, _y, _dir, true, true);
        // The decoration cannot be moved or stored.
        this.movable = false;
        this.storable = false;
		CheckLanguage();
		SimpleBroadcastEvent.eventOnChangeLanguage += CheckLanguage;
	}
	
	/// <summary>
	/// Picks a sprite by the lower-cased language name. A language other than these three leaves
	/// the current sprite in place.
	/// </summary>
	private void CheckLanguage()
	{
		string language = Localization.language.ToLower();
		if(language == "chinese")
		{
			spriteRendererTitle.sprite = spriteTitle_Chinese;
		}
		else if(language == "s_chinese")
		{
			spriteRendererTitle.sprite = spriteTitle_S_Chinese;
		}
		else if(language == "english")
		{
			spriteRendererTitle.sprite = spriteTitle_English;
		}
	}

	public override void OnClick ()
	{
		base.OnClick ();
		// The page opens only outside edit mode and visit scenes, and the click sound plays only
		// when soundName is not empty.
		if(!mainScene.mapController.isEditMode && !mainScene.mapController.isVisitScene)
		{
			if(soundName.Length > 0)
			{
				DessertAudio.Instance.PlaySound(soundName, 1f, false, true, null);
			}
			mainScene.OpenPage(PageManager.pageResourcesPath + "DailyLuckyDrawPage", PageTransitionAniType.PlayTogether, false);
		}
	}
}
