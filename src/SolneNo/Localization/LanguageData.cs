using System;
using System.Collections.Generic;
using UnityEngine;

namespace SolneNo.Localization
{
	/// <summary>
	/// A text table kept as an asset (the tutorial's, the loading tips, the store's products): the
	/// languages it holds and, per key, one value for each of them in that order. A value missing
	/// in a language falls back to the first language's.
	/// </summary>
	public class LanguageData : ScriptableObject
	{
		[Serializable]
		public class KeyData
		{
			public string key;
			public List<string> values = new List<string>();
		}

		public List<string> languages = new List<string>();
		public List<KeyData> keysData = new List<KeyData>();

		public Dictionary<string, string> GetDictionary(string language)
		{
			int column = languages.IndexOf(language);
			Dictionary<string, string> dict = new Dictionary<string, string>();
			foreach (KeyData data in keysData)
			{
				if (data.values.Count == 0)
				{
					continue;
				}
				string value = column >= 0 && column < data.values.Count ? data.values[column] : null;
				dict[data.key] = string.IsNullOrEmpty(value) ? data.values[0] : value;
			}
			return dict;
		}

		/// <summary>
		/// The key's text in the current language, or the key itself when the table lacks it.
		/// </summary>
		public string GetText(string key)
		{
			string value;
			return GetDictionary(Localization.language).TryGetValue(key, out value) ? value : key;
		}
	}
}
