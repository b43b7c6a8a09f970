using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace SolneNo.Localization
{
	/// <summary>
	/// The game's texts by key, read from the table Resources/Localization (CSV: a KEY column, then
	/// one column per language). The language starts as the one saved under the "Language" pref,
	/// else defualtLanguage; a text missing in it falls back to the table's first language, and a
	/// missing key gives the key itself.
	/// </summary>
	public static class Localization
	{
		public const string kTablePath = "Localization";

		public static string defualtLanguage = "English";

		static List<string> _languages;
		static Dictionary<string, string[]> _table;
		static string _language;
		static int _column;

		public static List<string> knownLanguages
		{
			get
			{
				Load();
				return new List<string>(_languages);
			}
		}

		/// <summary>
		/// Setting it only switches the texts; callers save the choice and raise
		/// SimpleBroadcastEvent.ChangeLanguage themselves.
		/// </summary>
		public static string language
		{
			get
			{
				if (_language == null)
				{
					language = PlayerPrefs.GetString("Language", defualtLanguage);
				}
				return _language;
			}
			set
			{
				Load();
				_language = string.IsNullOrEmpty(value) ? defualtLanguage : value;
				_column = _languages.IndexOf(_language);
			}
		}

		public static string Get(string key)
		{
			string value;
			return TryGet(key, out value) ? value : key;
		}

		/// <summary>
		/// The texts of key_1, key_2, ... in order, up to the first number missing; empty when
		/// there is none.
		/// </summary>
		public static List<string> GetList(string key)
		{
			List<string> list = new List<string>();
			string value;
			for (int i = 1; TryGet(key + "_" + i, out value); i++)
			{
				list.Add(value);
			}
			return list;
		}

		static bool TryGet(string key, out string value)
		{
			value = null;
			string[] values;
			if (key == null || !Table.TryGetValue(key, out values))
			{
				return false;
			}
			int column = language == null ? -1 : _column;
			value = column >= 0 && values[column].Length > 0 ? values[column] : values[0];
			return true;
		}

		static Dictionary<string, string[]> Table
		{
			get
			{
				Load();
				return _table;
			}
		}

		static void Load()
		{
			if (_table != null)
			{
				return;
			}

			_table = new Dictionary<string, string[]>();
			_languages = new List<string>();
			TextAsset asset = Resources.Load<TextAsset>(kTablePath);
			if (asset == null)
			{
				Debug.LogError("Localization: no table at Resources/" + kTablePath);
				return;
			}

			List<List<string>> rows = ParseCsv(asset.text);
			if (rows.Count == 0)
			{
				return;
			}
			_languages.AddRange(rows[0].GetRange(1, rows[0].Count - 1));
			for (int r = 1; r < rows.Count; r++)
			{
				List<string> row = rows[r];
				if (row.Count < 2 || row[0].Length == 0)
				{
					continue;
				}
				string[] values = new string[_languages.Count];
				for (int c = 0; c < values.Length; c++)
				{
					values[c] = c + 1 < row.Count ? row[c + 1].Replace("\\n", "\n") : string.Empty;
				}
				_table[row[0]] = values;
			}
		}

		/// <summary>
		/// Comma separated rows; a field in double quotes may hold commas, line breaks and doubled
		/// quotes.
		/// </summary>
		static List<List<string>> ParseCsv(string text)
		{
			List<List<string>> rows = new List<List<string>>();
			List<string> row = new List<string>();
			StringBuilder field = new StringBuilder();
			bool quoted = false;
			for (int i = 0; i < text.Length; i++)
			{
				char ch = text[i];
				if (quoted)
				{
					if (ch == '"' && i + 1 < text.Length && text[i + 1] == '"') { field.Append('"'); i++; }
					else if (ch == '"') quoted = false;
					else field.Append(ch);
				}
				else if (ch == '"') quoted = true;
				else if (ch == ',') { row.Add(field.ToString()); field.Length = 0; }
				else if (ch == '\n' || ch == '\r')
				{
					if (ch == '\r' && i + 1 < text.Length && text[i + 1] == '\n') i++;
					row.Add(field.ToString()); field.Length = 0;
					rows.Add(row);
					row = new List<string>();
				}
				else field.Append(ch);
			}
			if (field.Length > 0 || row.Count > 0)
			{
				row.Add(field.ToString());
				rows.Add(row);
			}
			return rows;
		}
	}
}
