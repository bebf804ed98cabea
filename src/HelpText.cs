/*
 * Holds a Unity asset of hover help entries and returns the help text for a key in Japanese or
 * English. Each HoverText pairs a key with a Japanese string and an English string. GetHoverText
 * searches the helps array for an entry with that key and returns the string for the language code
 * it is given.
 */
using System;
using OPS.Obfuscator.Attribute;
using UnityEngine;

/// <summary>
/// CreateAssetMenu lets the Unity editor make instances of this asset from its Create menu under
/// ScriptableObjects/HelpText, with Data as the default file name.
/// </summary>
[CreateAssetMenu(fileName = "Data", menuName = "ScriptableObjects/HelpText")]
[NotObfuscatedCauseAttribute("Class: Obfuscator Free is used.")]
[NotObfuscatedCauseAttribute("Namespace: Obfuscator Free is used.")]
[NotObfuscatedCauseAttribute("Namespace: Obfuscator Free is used.")]
public class HelpText : ScriptableObject {
	[NotObfuscatedCauseAttribute("Is in ScriptableObject and this ScriptableObject gets not obfuscated: Obfuscator Free is used.")]
	[NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
	public HoverText[] helps;

	[NotObfuscatedCauseAttribute("Because of the global Method obfuscation settings.")]
	public string GetHoverText(string key,string language) {
		// Only the first entry with a matching key is used, so a later entry with the same key is
		// never returned.
		if (System.Linq.Enumerable.Any(helps, h => h.key == key)) {
			// The language codes are compared exactly, so "JA" or "en-US" matches neither branch
			// and ends at the empty string below.
			if (language == "ja") return System.Linq.Enumerable.First(helps, h => h.key == key).ja;
			if (language == "en") return System.Linq.Enumerable.First(helps, h => h.key == key).en;
		}
		// The empty string is returned both for a key with no entry and for a language other than
		// "ja" or "en".
		return "";
	}
}

[System.Serializable, NotObfuscatedCauseAttribute("Class: Because of compatibility component: .Net Framework - Compatibility : Because of the 'Do not obfuscate serializable classes' settings.")]
[NotObfuscatedCauseAttribute("Namespace: Obfuscator Free is used.")]
public class HoverText {
	[NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
	public string key = "Key";
	[NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
	public string ja = "Japanese";
	[NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
	public string en = "English";
}
