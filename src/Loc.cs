/*
 * Translates identifiers written as "id|default text" using a string database loaded from the
 * loc_db resource. The first call to T runs Init, which sets the UI language and then loads only
 * that language's lines into translations. A loaded translation wins over the default text
 * embedded in the identifier. Both paths pass the caller's arguments through string.Format.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Globalization;

public static class Loc {
	private static string currentLanguage = null;
	public static Dictionary<string, string> translations = new Dictionary<string, string>();
	private static string prefix = string.Empty;
	
	private static bool initialized = false;
	/// <summary>
	/// The language must be set before LoadStringDb runs, because loading keeps only lines whose
	/// two-letter code equals currentLanguage.
	/// </summary>
	private static void Init() {
		initialized = true;
		// determine current language
		currentLanguage = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
		
		// load string database
		LoadStringDb();
	}
	
	public static string T(string identifier, params object[] args) {        
		if(!initialized) {
			Init();
		}
		
		int separatorIndex = identifier.IndexOf("|");
		
		// only support creation of new ids with |
		if(separatorIndex < 0) {
			Debug.LogError("bad loc identifier: " + identifier);
		}
		
		// there must be stuff after the |
		if(identifier.EndsWith("|")) {
			Debug.LogError("bad loc identifier: " + identifier);
		}
		
		
		// For "score|You scored {0}" with argument 42, locId is "score". If translations holds
		// "score", its text is formatted and prefixed. Otherwise the text after the bar is
		// unescaped (so "\n" becomes a newline) and formatted, giving "You scored 42".
		string locId = identifier.Substring(0, separatorIndex);
		
		// if loc_db has this, return that string and ignore default provided by developer
		if (translations.ContainsKey(locId)) { // assume default language
			return prefix + string.Format(translations[locId], args);
		}
		
		// otherwise fallback to provided string
		return string.Format(Regex.Unescape(identifier.Substring(separatorIndex + 1)), args);

	}
	/// <summary>
	/// A line starting with '$' or a word character begins a new key, cut at its first '|'. A line
	/// like "-de: Hallo" gives a language code and a translation for the most recent key. A later
	/// line for the same key and language replaces the earlier one.
	/// </summary>
	public static void LoadStringDb() {
	var dbAsset = Resources.Load("loc_db") as TextAsset; 
		var contents = dbAsset.text;
		StringReader reader = new StringReader(contents);
		
		string thisKey = null;
			while(true) {
			var line = reader.ReadLine();
			if(line == null) {
				break;
			}
				
			var keyMatch = Regex.IsMatch(line,@"^[\$\w]");
			if(keyMatch) {
				// new id
					if(line.Contains("|")) {
						line = line.Substring(0, line.IndexOf("|"));
					}
					thisKey = line.Trim();
			} else {
				var m = Regex.Match(line, @"^-(\w\w): (.*)$");
				if(m.Groups.Count == 3) {
					string lang = m.Groups[1].Value;
					string translation = Regex.Unescape(m.Groups[2].Value);
					if(lang == currentLanguage) {
						translations[thisKey] = translation;
					}
				}
			}
			
		}
		reader.Close();
	}
	
	private static void PrintTable() {
		Debug.Log("trnaslation table");
		foreach(KeyValuePair<string, string> pair in translations) {
			Debug.Log(string.Format("{0}: {1}", pair.Key, pair.Value));
		}
	}
}
