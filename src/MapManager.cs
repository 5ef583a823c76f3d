/*
 * Loads the gem table and then the map table from CSV text assets, passing the text through
 * Util.dc, into a lazily created singleton. Each map row is given a gem row by its gemPattern
 * column, so gems must be parsed first. A failure in the gem section returns before the map
 * section runs. Any parse or lookup exception ends the game through ExitOnError. GetData returns
 * the last row for any id past the end.
 */
using System;
using System.Globalization;
using UnityEngine;
public class MapData
{
	public int phase;
	public float downVelY;
	public float upStopDuration;
	public float upShakeDuration;
	public float downStopDuration;
	public int holeHalfPercent;
	public int holeLeftPercent;
	public int holeOutPercent;
	public int holeBottomPercent;
	public int gemPattern;
	public int maxHeight;
	public int offsetY;
	public GemData gemData;
}
public class GemData
{
	public int id;
	public int type;
	public int[] turns = new int[GEM_TURNS];
	public const int GEM_TURNS = 5;
}
public class MapManager
{
	private static MapManager _Instance = null;
	private MapData[] mapData;
	private GemData[] gemData;
	public static MapManager Instance
	{
		get
		{
			if(_Instance == null)
				_Instance = new MapManager();
			return _Instance;
		}
	}
	public void Load()
	{
		Util.d("MapManager.Load");
		// Gem
		{
			TextAsset csvText = Resources.Load(GameConfig.GEM_PATH) as TextAsset;
			try {
				string[,] grid = CsvParser.SplitCsvGrid(Util.dc(csvText.text));
				// GetUpperBound(1) is the last row index, so size is the row count minus two. Row
				// 0 is skipped and rows 1 to size-1 fill size-1 entries. For example, a grid with
				// 10 rows gives size 8 and 7 gems, so its last two rows are never read.
				int size = grid.GetUpperBound(1) - 1;
				gemData = new GemData[size - 1];
				for (int i = 1; i < size; i++) {
					GemData gem = new GemData();
					gem.id = int.Parse(grid[0, i]);
					gem.type = int.Parse(grid[1, i]);
					gem.turns[0] = int.Parse(grid[2, i]);
					gem.turns[1] = int.Parse(grid[3, i]);
					gem.turns[2] = int.Parse(grid[4, i]);
					gem.turns[3] = int.Parse(grid[5, i]);
					gem.turns[4] = int.Parse(grid[6, i]);
					gemData[i - 1] = gem;
				}
			} catch (Exception) {
				GameController.Instance.ExitOnError("GemData.Load");
				return;
			}
		}
		// Map
		{
			TextAsset csvText = Resources.Load(GameConfig.MAP_PATH) as TextAsset;
			try {
				string[,] grid = CsvParser.SplitCsvGrid(Util.dc(csvText.text));
				int size = grid.GetUpperBound(1) - 1;
				mapData = new MapData[size - 1];
				for (int i = 1; i < size; i++) {
					MapData data = new MapData();
					data.phase = int.Parse(grid[0, i]);
					// Floats use the invariant culture, so a dot decimal separator parses the same
					// on every device locale.
					data.downVelY = float.Parse(grid[1, i], CultureInfo.InvariantCulture);
					data.upStopDuration = float.Parse(grid[2, i], CultureInfo.InvariantCulture);
					data.upShakeDuration = float.Parse(grid[3, i], CultureInfo.InvariantCulture);
					data.downStopDuration = float.Parse(grid[4, i], CultureInfo.InvariantCulture);
					data.holeHalfPercent = int.Parse(grid[5, i]);
					data.holeLeftPercent = int.Parse(grid[6, i]);
					data.holeOutPercent = int.Parse(grid[7, i]);
					data.holeBottomPercent = int.Parse(grid[8, i]);
					data.gemPattern = int.Parse(grid[9, i]);
					// gemPattern is used as a zero-based position in gemData, not matched against
					// gem ids. A value out of range throws and goes to ExitOnError.
					data.gemData = gemData[data.gemPattern];
					data.maxHeight = int.Parse(grid[10, i]);
					data.offsetY = int.Parse(grid[11, i]);
					mapData[i - 1] = data;
				}
			} catch (Exception) {
				GameController.Instance.ExitOnError("MapData.Load");
			}
		}
	}
	public MapData GetData(int id)
	{
		if(id >= this.mapData.Length)
			return this.mapData[this.mapData.Length - 1];
		return this.mapData[id];
	}
}
