/*
 * Provides localized strings and sprite names through a lazily created singleton. Load reads the
 * "lang" CSV from Resources and fills the dictionary from the column chosen by the language
 * option. Get reads that dictionary, so a language change takes effect only after Load runs again.
 * GetResource picks sprite names by the current option on each call.
 */
using UnityEngine;
using System.Collections.Generic;

public class Lang {
	public const string QUIT_PLAY			= "quit_play";
	public const string QUIT_GAME			= "quit_game";
	public const string DISTANCE			= "distance";
	public const string MAX_DISTANCE		= "max_distance";
	public const string LANGUAGE			= "language";
	public const string LANGUAGE_VAL		= "language_val";
	public const string NOT_ENOUGH_GEM		= "not_enough_gem";
	public const string TO_BE_UPDATED		= "to_be_updated";
	public const string LEVEL				= "level";
	public const string COOLTIME			= "cooltime";
	public const string SPEED				= "speed";
	
	private string LANG_PATH = "lang";
	
	private static Lang _Instance = null;
	/// <summary>
	/// Created on first access; no loading happens here.
	/// </summary>
	public static Lang Instance {
		get {
			if(_Instance == null) {
				_Instance = new Lang();
			}
			
			return _Instance;
		}
	}
	
	public string GetResource(string resource) {
		// US keeps the base sprite name; any other value adds "_ko", e.g. "ui_menu" to
		// "ui_menu_ko".
		if(Option.Instance.Get(OptionData.LANG) == (int)Language.US) {
			return resource;
		}
		return resource + "_ko";
	}
	
	Dictionary<string, string> texts = new Dictionary<string, string>();
	
	public void Load() {
		Util.d("Lang.Load");
		TextAsset langData = (TextAsset)Resources.Load(LANG_PATH);
		var csvGrid = CsvParser.SplitCsvGrid(langData.text);
		
		// Rows 1 to lastY - 1 are read and row 0 is skipped; an upper bound of 10 gives lastY 9
		// and rows 1 to 8.
		int lastY = csvGrid.GetUpperBound(1) - 1;
		
		// Clearing lets Load run again after a language change; Add throws if the CSV repeats a
		// key.
		texts.Clear();
		
		// Column 0 holds keys; US reads column 2, others column 1.
		var lang = (Option.Instance.Get(OptionData.LANG) == (int)Language.US) ? 2 : 1;
		
		for(int y = 1; y < lastY; y++) {
			string val = csvGrid[lang, y];
			texts.Add(csvGrid[0, y], val);
		}
	}
	
	public string Get(string key) {
		string val;
		if(texts.TryGetValue(key, out val)) {
			return val;	
		}
		// Missing keys, or any key before Load, give an empty string.
		return string.Empty;
	}
}
