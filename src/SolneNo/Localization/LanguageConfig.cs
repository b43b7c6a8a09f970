using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The languages the game offers, under their three names: the code the server stores
/// ("en"), the name shown in the settings list ("English") and the localization table's
/// column ("English"). Unknown values convert to English.
/// </summary>
public static class LanguageConfig
{
	static readonly string[] langCodes = { "en", "zh-HK", "zh-CN" };
	static readonly string[] localizationLanguages = { "English", "Chinese", "S_Chinese" };

	public static List<string> displayLanuageList = new List<string> { "English", "繁體中文", "简体中文" };

	static string Convert(string value, IList<string> from, IList<string> to)
	{
		int index = from.IndexOf(value);
		return to[index < 0 ? 0 : index];
	}

	public static string ConvertLangCodeToLang(string langCode)
	{
		return Convert(langCode, langCodes, displayLanuageList);
	}

	public static string ConvertLangToLangCode(string lang)
	{
		return Convert(lang, displayLanuageList, langCodes);
	}

	public static string ConvertLangCodeToLocalizationLanguage(string langCode)
	{
		return Convert(langCode, langCodes, localizationLanguages);
	}

	public static string ConvertLocalizationLanguageToLangCode(string language)
	{
		return Convert(language, localizationLanguages, langCodes);
	}

	public static string GetLocalizationLanguageFromSystem()
	{
		switch (Application.systemLanguage)
		{
			case SystemLanguage.Chinese:
			case SystemLanguage.ChineseTraditional:
				return "Chinese";
			case SystemLanguage.ChineseSimplified:
				return "S_Chinese";
			default:
				return "English";
		}
	}
}
