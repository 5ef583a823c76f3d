/*
 * Holds one character's stats parsed from a JSON node: per-level gem costs, cooldowns and skill
 * values, plus speed, skill, animation ids, size and price. Parse also writes the gem animation id
 * into PlayerManager's gemIDs, so that table fills as characters load. The level getters differ in
 * base. Levelup gems take 0-based levels and return 0 out of range. Cooldowns and skill values
 * take 1-based levels and return -1 out of range.
 */
using UnityEngine;
using SimpleJSON;
using DG.Tweening;
public class PlayerData
{
	private int id;
	private int[] levelupGems = new int[GameConfig.MAX_LEVEL];
	private int[] coolTimes = new int[GameConfig.MAX_LEVEL];
	private int[] skillValues = new int[GameConfig.MAX_LEVEL];
	private int skillId;
	private bool isEnabled;
	public int animId;
	public int gemId;
	public int cash;
	public int speed;
	public float width;
	public float height;

	public const int SKILL_STOP = 1;
	public const int SKILL_SHIELD = 2;
	public const int SKILL_HINT = 3;
	public const int SKILL_SPEED = 4;
	public const int SKILL_3D = 5;
	public const int SKILL_REBIRTH = 6;
	public const int SKILL_GEM = 7;
	public const int SKILL_FLY = 8;
	public const int SKILL_SPEED2 = 9;
	public const int SKILL_SLOW = 10;
	public const int SKILL_TRANS = 11;
	public const int SKILL_HAMMER = 12;
	public const int SKILL_ICE = 13;
	public const int SKILL_HULK = 14;
	public const int SKILL_SOCCER = 15;
	public const int SKILL_ROBOT = 16;
	/// <summary>
	/// Maps a skill constant to its UI sprite name. Ids without a case return null.
	/// </summary>
	public static string GetSkillSprite(int skillID)
	{
		string s = null;
		switch(skillID)
		{
		case SKILL_STOP:
			s = "ui_skill_stop";
			break;
		case SKILL_SHIELD:
			s = "ui_skill_shield";
			break;
		case SKILL_HINT:
			s = "ui_skill_see";
			break;
		case SKILL_SPEED:
			s = "ui_skill_speed";
			break;
		case SKILL_SPEED2:
			s = "ui_skill_speed2";
			break;
		case SKILL_3D:
			s = "ui_skill_acrobatic";
			break;
		case SKILL_REBIRTH:
			s = "ui_skill_revival";
			break;
		case SKILL_FLY:
			s = "ui_skill_supergirl";
			break;
		case SKILL_GEM:
			s = "ui_skill_lucky";
			break;
		case SKILL_SLOW:
			s = "ui_skill_slow";
			break;
		case SKILL_TRANS:
			s = "ui_skill_invisible";
			break;
		case SKILL_HAMMER:
			s = "ui_skill_hammer";
			break;
		case SKILL_ICE:
			s = "ui_skill_ice";
			break;
		case SKILL_HULK:
			s = "ui_skill_hulk";
			break;
		case SKILL_SOCCER:
			s = "ui_skill_ball";
			break;
		case SKILL_ROBOT:
			s = "ui_skill_missile";
			break;
		}
		return s;
	}
	public void Parse(JSONNode node)
	{
		this.id = node["id"].AsInt;
		for(int i = 0; i < GameConfig.MAX_LEVEL; i++) {
			// JSON position 0 of cooltime and skill_value is what GetCooltime and GetSkillValue
			// return for level 1.
			this.levelupGems[i] = node["levelup_gem"][i].AsInt;
			this.coolTimes[i] = node["cooltime"][i].AsInt;
			this.skillValues[i] = node["skill_value"][i].AsInt;
		}
		this.speed = node["speed"].AsInt;
		this.skillId = node["skill_id"].AsInt;
		this.animId = node["anim_id"].AsInt;
		this.gemId = node["gem_anim_id"].AsInt;
		this.width = node["width"].AsFloat;
		this.height = node["height"].AsFloat;
		this.cash = node["cash"].AsInt;
		// The id indexes gemIDs directly, so an id of CHAR_COUNT or more throws.
		PlayerManager.Instance.gemIDs[this.id] = this.gemId;
	}
	public int GetID()
	{
		return this.id;
	}
	public string GetName()
	{
		return Lang.Instance.Get("player" + this.id);
	}
	public int GetLevelupGems(int level)
	{
		// The bound uses coolTimes.Length, which equals levelupGems.Length because both are sized
		// MAX_LEVEL.
		if(level>=0 && level < this.coolTimes.Length)
			return this.levelupGems[level];
		return 0;
	}

	public int GetCooltime(int level)
	{
		if(level>=1 && level <= this.coolTimes.Length)
			return coolTimes[level-1];
		return -1;
	}
	public int GetSkillID()
	{
		return this.skillId;
	}
	public int GetSkillValue(int level)
	{
		if(level>=1 && level <= this.coolTimes.Length)
			return skillValues[level-1];
		return -1;
	}
	public string GetSkillDetail(int level)
	{
		// level is not used: the text depends only on skillId. Format with no arguments still
		// processes braces in the localized string.
		return string.Format(Lang.Instance.Get("skill" + this.skillId));
	}
	public bool IsEnabled()
	{
		// Always returns true; the isEnabled field is never read.
		return true;
	}
	public int GetCash()
	{
		return this.cash;
	}
}
