/*
 * Keeps user settings as one JSON object saved in PlayerPrefs, indexed through keys, whose order
 * must match OptionData. Load must run before Get or Set because root starts null. An empty stored
 * string builds defaults: sound 1, vibration 0, Korean or US language by system language, and last
 * player 0. Save writes nothing before Load.
 */
using UnityEngine;
using SimpleJSON;
public enum OptionData
{
	SOUND,
	VIBRATION,
	LANG,
	LAST_PLAYER,
};
public class Option
{
	private static Option _Instance = null;
	public static Option Instance {
		get {
			if(_Instance == null)
				_Instance = new Option();
			return _Instance;
		}
	}
	private JSONNode root;
	private static string[] keys = { "sound", "vibration", "lang", "last_player" };
	public void Save()
	{
		if(root != null) {
			Util.d("Option SAVE: " + root.ToString());
			PlayerPrefs.SetString(GameConfig.PREF_OPTION, root.ToString());
		}
	}
	public int Get(OptionData opt)
	{
		string key = keys[(int)opt];
		return root[key].AsInt;
	}
	public void Set(OptionData opt, int val)
	{
		string key = keys[(int)opt];
		root[key].AsInt = val;
	}
	public void Load()
	{
		string json = PlayerPrefs.GetString(GameConfig.PREF_OPTION);
		Util.d("Option LOAD: " + json);
		if(json.Length == 0) {
			json = "{}";
			root = JSON.Parse(json);
			this.Set(OptionData.SOUND, 1);
			this.Set(OptionData.VIBRATION, 0);
			if(Application.systemLanguage == SystemLanguage.Korean)
				this.Set(OptionData.LANG, (int)Language.KO);
			else
				this.Set(OptionData.LANG, (int)Language.US);
			this.Set(OptionData.LAST_PLAYER, 0);
		} else {
			root = JSON.Parse(json);
		}
	}
}
