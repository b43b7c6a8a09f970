/*
 * Caches the child Text components whose names mark them as Chinese or English, then re-checks the
 * current language at Start and on every language-change broadcast.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonLocalization : MonoBehaviour
{
	private Text textChinese;

	private Text textEnglish;

	public int minSize = 25;

	public int maxSize = 35;

	private void Awake()
	{
		Text[] componentsInChildren = GetComponentsInChildren<Text>();
		// A name containing both words counts as Chinese. If several children match, the last one
		// found wins.
		foreach (Text val in componentsInChildren)
		{
			string text = ((UnityEngine.Object)val).name.ToLower();
			if (text.Contains("chinese"))
			{
				textChinese = val;
			}
			else if (text.Contains("english"))
			{
				textEnglish = val;
			}
		}
		// Unsubscribed in OnDestroy, so later broadcasts never reach a destroyed object.
		SimpleBroadcastEvent.eventOnChangeLanguage += ChangeLanguage;
	}

	private void Start()
	{
		ChangeLanguage();
	}

	private void Update()
	{
	}

	private void OnDestroy()
	{
		SimpleBroadcastEvent.eventOnChangeLanguage -= ChangeLanguage;
	}

	private void ChangeLanguage()
	{
		// The language is lowercased, so the comparisons below ignore case.
		string text = SolneNo.Localization.Localization.language.ToLower();
		if ((Object)(object)textChinese != (Object)null)
		{
			if (text == "s_chinese")
			{
				if (((UnityEngine.Object)textChinese.font).name.Contains("Mix"))
				{
				}
			}
			else if (text == "chinese" && ((UnityEngine.Object)textChinese.font).name.Contains("Mix"))
			{
			}
		}
		if ((Object)(object)textEnglish != (Object)null)
		{
		}
	}
}
