/// <summary>
/// Option values for OptionData.LANG: US (0) reads the English texts with plain sprite names, KO
/// (1) the Korean texts with "_ko" sprites.
/// </summary>
public enum Language
{
	US,
	KO,
};
