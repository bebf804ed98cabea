// Stand-in for Unity Localization (UnityEngine.Localization): two locales (a non-Japanese one first, "ja" second)
// and string tables that hold no entries, so a lookup gives its key back.
using System;
using System.Collections.Generic;
using UnityEngine.Localization.Tables;

namespace UnityEngine.Localization
{
	public class Locale : ScriptableObject
	{
		internal Locale(string name) { this.name = name; }
	}

	[Serializable]
	public class LocalizedStringTable
	{
		public StringTable GetTable() => new StringTable();
	}
}

namespace UnityEngine.Localization.Tables
{
	public class StringTable
	{
		public StringTableEntry this[string key] => new StringTableEntry(key);
	}

	public class StringTableEntry
	{
		internal StringTableEntry(string value) { Value = value; }
		public string Value { get; }
	}
}

namespace UnityEngine.Localization.Settings
{
	public class LocalesProvider
	{
		public List<Locale> Locales { get; } = new List<Locale> { new Locale("English (en)"), new Locale("Japanese (ja)") };
	}

	public class LocalizationSettings : ScriptableObject
	{
		public static LocalesProvider AvailableLocales { get; } = new LocalesProvider();
		public static Locale SelectedLocale { get; set; } = AvailableLocales.Locales[0];
	}
}
