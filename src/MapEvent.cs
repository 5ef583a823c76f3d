/// <summary>
/// Event kinds, plus a record pairing one kind with a trigger distance, a repeat flag and an
/// optional value that is -1 when not given.
/// </summary>
public enum EVENT_TYPE
{
	NONE,
	BOTH,
	CHOCO,
	CHILLEW,
	BG_FOG_IN_0,
	BG_FOG_IN_1,
	BG_FOG_OUT_0,
	BG_FOG_OUT_1,
	SKY_SMOKE_0,
	SKY_SMOKE_1,
	SKY_SMOKE_OUT_0,
	SKY_SMOKE_OUT_1,
	PLATFORM_GAP,
	ENEMY_SPAWN,
	SKIP_BG_FOG,
	SKIP_SKY_SMOKE,
};
public class MapEvent
{
	public EVENT_TYPE eventType;
	public int distance;
	public int val;
	public bool repeat;
	public MapEvent(EVENT_TYPE eventType, bool repeat, int distance, int val = -1)
	{
		this.eventType = eventType;
		this.repeat = repeat;
		this.distance = distance;
		this.val = val;
	}
}
