/*
 * Keeps the loading popup's language-specific art in step with the current localization language:
 * it subscribes to the language-change broadcast in Awake, applies the language once in Start and
 * unsubscribes in OnDestroy.
 */
using UnityEngine;
using SolneNo.UI_Page;
using SolneNo.Localization;

public class PopupLoading : LoadingPopupPage
{
	public GameObject zhObject;
	public GameObject engObject;
	public UnityEngine.UI.Image imageText1;
	public Sprite spriteText1_SC; 

	protected override void Awake()
	{
		base.Awake();

		SimpleBroadcastEvent.eventOnChangeLanguage += ChangeLanguage;
	}

	protected override void Start()
	{
		base.Start();

		ChangeLanguage();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		SimpleBroadcastEvent.eventOnChangeLanguage -= ChangeLanguage;
	}

	private void ChangeLanguage()
	{
		// Any language containing Chinese shows the Chinese art, and S_Chinese also swaps in its
		// own text sprite; languages other than these leave both objects as they are.
		if (Localization.language.Contains("Chinese")) 
		{
			if (zhObject != null)
			{
				zhObject.SetActive(true);

				if (Localization.language == "S_Chinese")
					imageText1.sprite = spriteText1_SC;
			}
			if (engObject != null)
				engObject.SetActive(false);
		} else if (Localization.language == "English") 
		{
			if (zhObject != null)
				zhObject.SetActive(false);
			if (engObject != null)
				engObject.SetActive(true);
		}
	}
}
