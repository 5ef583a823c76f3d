/*
 * Lazily created singleton that holds up to CHAR_COUNT PlayerData entries, read from the chars
 * array of a JSON text asset. A parse exception or a null root ends the game through ExitOnError.
 * Parsing each entry also fills gemIDs. Slots beyond the array's count stay null, and the getters
 * expect ids below CHAR_COUNT.
 */
using UnityEngine;
using System;
using SimpleJSON;
public class PlayerManager
{
	private static PlayerManager _Instance = null;
	public static PlayerManager Instance {
		get {
			if(_Instance == null)
				_Instance = new PlayerManager();
			return _Instance;
		}
	}
	private PlayerData[] data = new PlayerData[GameConfig.CHAR_COUNT];
	public int[] gemIDs = new int[GameConfig.CHAR_COUNT];
	public int GetGemIdByID(int id)
	{
		return gemIDs[id];
	}
	public int GetPlayerSpeed(int playerID, int level)
	{
		// addedSpeed is indexed by level and adds a per-level bonus to the base speed.
		return data[playerID].speed + GameConfig.addedSpeed[level];
	}

	public void Load()
	{
		Util.d("PlayerManager.Load");
		TextAsset dataText = Resources.Load(GameConfig.CHAR_JSON_PATH) as TextAsset;
		JSONNode root = null;
		try {
			root = JSON.Parse(Util.dc(dataText.text));
		} catch (Exception) {
			GameController.Instance.ExitOnError("PlayerData.Load");
			return;
		}
		if(root == null) {
			GameController.Instance.ExitOnError("PlayerData.Load");
			return;
		}
		JSONNode node = root["chars"];
		for(int i = 0; i < GameConfig.CHAR_COUNT; i++) {
			if(i >= node.Count)
				break;
			this.data[i] = new PlayerData();
			this.data[i].Parse(node[i]);
		}
    }
	public PlayerData GetDataByID(int id)
	{
		return this.data[id];
	}
}
