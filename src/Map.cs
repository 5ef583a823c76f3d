using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

/// <summary>
/// The cave the hero runs through: floor (down) and ceiling (up) rocks laid in pairs on the grid,
/// the ceiling's slam cycle, one hole a slam, gems, birds, particles, themes and the fade layer.
/// Every rock, gem and effect comes from a pool parented under this object.
/// </summary>
public class Map : MonoBehaviour {
	
	public static Map Instance;
	
	public const float GRID_SCALE = 0.5f;
	
	public GameObject rockPrefab;
	public GameObject gemPrefab;
	public GameObject gemBoxPrefab;
	public GameObject rockFragPrefab;
	public GameObject dustPrefab;
	public GameObject particlePrefab;
	public GameObject birdPrefab;
	public DistanceIndicator distanceIndicator;
	public MapEffect mapEffect;
	public GameObject fadeObject;
	public int upRockLayer = 8, downRockLayer = 9, defaultLayer = 0;
	
	// Camera y is VIEW_HEIGHT / 2 + baseY, so the view spans baseY .. baseY + VIEW_HEIGHT.
	[HideInInspector]
	public float baseY = 0f;
	
	public GameObject BGPanel {
		get { return GameController.bgPanel; }
	}
	
	// Rows are grid rows from baseY (row r has its top at r * GRID_SCALE).
	const int FLOOR_MIN_ROW = 2;		// lowest floor top: 1 unit above the view's bottom
	const int START_ROW = 4;			// floor under the start; its ceiling is at 7, 1 unit over the hero
	const int GAP_ROWS = 10;			// ceiling bottom over its own floor at rest, the slam travel
	const int TOP_ROW = 30;				// top of every ceiling rock, above the view even when slammed
	const int BOTTOM_ROW = -8;			// bottom of every floor rock
	const int MAX_STEP_UP = 2;			// rows a floor may rise from one column to the next (jump apex 1.7)
	const float START_X = 0.5f;			// where Hero.InitPlayer drops the hero
	const float LAY_AHEAD = 4.5f;		// columns are laid this far past the view's right edge
	const float LAY_BEHIND = 1f;		// and kept this far behind its left edge
	const int SLAMS_PER_DATA = 5;
	const int SLAMS_PER_THEME = 10;
	const int THEME_COUNT = 5;
	const float UP_VEL = 7f;
	const float SLOW_RATE = 0.3f;
	const float SHAKE = 0.06f;
	const float SINK_AFTER = 0.2f;
	const float SINK_DURING = 0.3f;
	const float GEM_Y = 0.35f;			// gem centre over the floor, in the hero's reach standing
	const float GEM_AIR_Y = 1.3f;		// in reach with a jump
	const float FADE_DURATION = 0.3f;
	const float BLINK_DURATION = 0.2f;
	const int SPEED_PATTERN = 3;
	const int BIRD_PERCENT = 8;
	const int PARTICLE_COUNT = 8;
	
	static int[] themeParticles = new int[] { 0, 3, 5, 4, 6 };
	static float[] burstX = new float[] { -0.6f, -0.3f, 0f, 0.3f, 0.6f };
	static float[] burstY = new float[] { 0.2f, 0.5f, 0.7f, 0.5f, 0.2f };
	
	/// <summary>
	/// A floor rock and the ceiling rock over it, width grid cells wide from gridX.
	/// </summary>
	class Column {
		public Rock up;
		public Rock down;
		public int gridX;
		public int width;
		public int floorRow;
		public int sinkRows;
		
		public float Left { get { return gridX * GRID_SCALE; } }
		public float Right { get { return (gridX + width) * GRID_SCALE; } }
		public float Center { get { return (gridX + width * 0.5f) * GRID_SCALE; } }
		// Floor top, counting a sink that has been started.
		public float FloorY { get { return (floorRow - sinkRows) * GRID_SCALE; } }
	}
	
	private		List<Column>	columns = new List<Column>();
	private		List<Rock>		rocks = new List<Rock>();
	private		List<Gem>		gems = new List<Gem>();
	private		List<GemBox>	gemBoxes = new List<GemBox>();
	private		List<RockFrag>	frags = new List<RockFrag>();
	private		List<Dust>		dusts = new List<Dust>();
	private		List<Particle>	particles = new List<Particle>();
	private		List<Bird>		birds = new List<Bird>();
	
	private		ObjectPool	upPool, downPool, gemPool, gemBoxPool, fragPool, dustPool, particlePool, birdPool;
	private		bool		isPoolReady = false;
	
	private		MapData		data;
	private		float		offsetY;			// the whole ceiling's offset; 0 or more at rest, -GAP when slammed
	private		float		shakeOffset;
	private		float		extraStopDuration;
	private		bool		isSlow;
	private		bool		isUpRockSlide = true;
	private		bool		isFollowGem;
	private		int			patternID;
	private		int			themeID = -1;
	private		int			runToken;			// bumped to stop a running shake
	
	private		Column		hole;
	private		bool		holeHint;
	
	private		float		viewX;				// camera x the layout works around
	private		float		heroX;
	private		int			nextGridX;			// left grid x of the next column on the right
	private		int			lastFloorRow;
	private		int			runLeft;			// columns left at lastFloorRow
	private		int			flatUntilGridX;
	
	void Awake() {
		Instance = this;
	}
	
	// ---- title and play ----
	
	public void InitMap() {
		if (!isPoolReady) {
			upPool = MakePool(rockPrefab, 48);
			downPool = MakePool(rockPrefab, 48);
			gemPool = MakePool(gemPrefab, 80);
			gemBoxPool = MakePool(gemBoxPrefab, 4);
			fragPool = MakePool(rockFragPrefab, 12);
			dustPool = MakePool(dustPrefab, 40);
			particlePool = MakePool(particlePrefab, 12);
			birdPool = MakePool(birdPrefab, 6);
			isPoolReady = true;
		}
		if (fadeObject) {
			fadeObject.SetActive(false);
		}
		CleanUp();
		themeID = -1;
		LoadTheme(0, 0);
		// The hero is not hidden yet here: lay around the camera.
		viewX = Camera.main ? Camera.main.transform.position.x : 0f;
		heroX = viewX - 2f;
		StartLayout(viewX);
		LayColumns();
		LoadParticles(themeID);
	}
	
	public void UpdateTitleRocks() {
		UpdateView();
		LayColumns();
		// Particles move themselves ahead of the hero, who stands still here, so wrap them by the camera.
		foreach (Particle p in particles) {
			Vector3 pos = p.transform.position;
			if (p.gameObject.activeSelf && pos.x < viewX - GameController.VIEW_WIDTH) {
				p.transform.position = new Vector3(pos.x + GameController.VIEW_WIDTH * 2f, pos.y, pos.z);
			}
		}
		PlaceFade();
	}
	
	/// <summary>
	/// Leaves no rock, gem, gem box, effect, offset or hole behind.
	/// </summary>
	public void CleanUp() {
		runToken++;
		foreach (Rock rock in rocks) {
			if (rock.gameObject.activeSelf) {
				rock.SetActive(false);
			}
		}
		columns.Clear();
		hole = null;
		foreach (Gem gem in gems) {
			gem.SetActive(false, false);
		}
		foreach (GemBox box in gemBoxes) {
			box.SetActive(false);
		}
		foreach (Bird bird in birds) {
			bird.SetActive(false, false);
		}
		foreach (Dust dust in dusts) {
			dust.SetActive(false, false);
		}
		foreach (RockFrag frag in frags) {
			frag.SetActive(false, false);
		}
		data = null;
		offsetY = 0f;
		shakeOffset = 0f;
		extraStopDuration = 0f;
		isSlow = false;
		isUpRockSlide = true;
		isFollowGem = false;
		patternID = 0;
		if (distanceIndicator) {
			distanceIndicator.Show(false);
		}
	}
	
	public void InitPlay() {
		data = MapManager.Instance.GetData(GetMapDataID());
		offsetY = RestOffset();
		// The camera and the hero are not placed yet: lay around where the run starts.
		heroX = START_X;
		viewX = START_X + 2f;
		if (themeID != 0) {
			LoadTheme(0, 0);
		}
		// A flat start under the hero's landing spot.
		StartLayout(START_X + 2.5f);
		LayColumns();
		LoadParticles(themeID);
		if (mapEffect) {
			mapEffect.InitPlay();
		}
	}
	
	public void EndPlay() {
		runToken++;
		shakeOffset = 0f;
		isSlow = false;
		extraStopDuration = 0f;
		patternID = 0;
		isFollowGem = false;
		if (Hero.Instance) {
			Hero.Instance.EndPlay();
		}
	}
	
	public void InitRockOffset() {
		runToken++;
		shakeOffset = 0f;
		isUpRockSlide = true;
		offsetY = RestOffset();
		ApplyOffsets();
	}
	
	/// <summary>
	/// Lays the rocks for the next slam, then its hole and gems. next is false for the first slam of
	/// a run, laid before the hero is placed.
	/// </summary>
	public void MakeRocks(bool next, int skillID) {
		data = MapManager.Instance.GetData(GetMapDataID());
		if (next) {
			UpdateView();
		} else {
			heroX = START_X;
			viewX = START_X + 2f;
		}
		LayColumns();
		
		int heroSkill = (next && Hero.Instance) ? Hero.Instance.GetActiveSkill() : -1;
		bool hint = GameController.Instance.IsShowHint() || skillID == PlayerData.SKILL_HINT || heroSkill == PlayerData.SKILL_HINT;
		MakeHole(next, hint);
		
		int turn = Gem.GEM_DROP_NONE;
		if (skillID == PlayerData.SKILL_GEM || heroSkill == PlayerData.SKILL_GEM) {
			turn = Gem.GEM_DROP_FULL;
		} else if (data.gemData != null) {
			turn = data.gemData.turns[GameController.Instance.GetSlamCount() % GemData.GEM_TURNS];
		}
		MakeGems(turn);
	}
	
	public void ShowHintDusts() {
		if (hole == null || !holeHint) {
			return;
		}
		Rock up = hole.up;
		float bottom = up.transform.position.y - up.GetGridHeight() * GRID_SCALE * 0.5f;
		for (int i = 0; i < 3; i++) {
			Dust dust = Spawn(dustPool, dusts);
			if (dust == null) {
				return;
			}
			dust.InitWith(2, Random.Range(hole.Left + 0.1f, hole.Right - 0.1f), bottom, 0f, 0f, 1f);
		}
	}
	
	public void UpdateMap() {
		UpdateView();
		LayColumns();
		ApplyOffsets();
		
		float left = viewX - GameController.VIEW_WIDTH / 2f - 1f;
		foreach (Gem gem in gems) {
			if (gem.IsActive() && gem.transform.position.x < left) {
				gem.SetActive(false);
			}
		}
		foreach (GemBox box in gemBoxes) {
			if (box.IsActive() && box.transform.position.x < left) {
				box.SetActive(false);
			}
		}
		UpdateDistanceIndicator();
		PlaceFade();
	}
	
	// ---- the slam cycle; each phase calls done once, when it ends ----
	
	public void UpdateInStop(float elapse, System.Action done) {
		if (data == null) {
			data = MapManager.Instance.GetData(GetMapDataID());
		}
		UpdateView();
		CheckHole();
		if (elapse >= data.upStopDuration + extraStopDuration) {
			done();
		}
	}
	
	public IEnumerator PrepareRockDown(System.Action done) {
		int token = runToken;
		isUpRockSlide = true;
		float duration = data != null ? data.upShakeDuration : 0.5f;
		float elapse = 0f;
		while (elapse < duration) {
			if (token != runToken) {
				yield break;
			}
			if (Time.deltaTime > 0f) {
				shakeOffset = Random.Range(-SHAKE, SHAKE);
				ApplyOffsets();
			}
			elapse += Time.deltaTime;
			yield return null;
		}
		if (token != runToken) {
			yield break;
		}
		shakeOffset = 0f;
		ApplyOffsets();
		done();
	}
	
	/// <summary>
	/// The ceiling comes down until every ceiling rock meets its floor (the hole's leaves its pocket).
	/// SetUpRockSlide(false) stops it where it is.
	/// </summary>
	public void UpdateInDown(float dt, System.Action done) {
		if (!isUpRockSlide) {
			done();
			return;
		}
		float bottom = -GAP_ROWS * GRID_SCALE;
		offsetY -= data.downVelY * (isSlow ? SLOW_RATE : 1f) * dt;
		if (offsetY <= bottom) {
			offsetY = bottom;
			ApplyOffsets();
			UpdateView();
			MakeSlamDusts();
			done();
			return;
		}
		ApplyOffsets();
	}
	
	public void UpdateInDownStop(float elapse, System.Action done) {
		if (elapse >= data.downStopDuration) {
			done();
		}
	}
	
	public void UpdateInUp(float dt, System.Action done) {
		float rest = RestOffset();
		offsetY += UP_VEL * dt;
		if (offsetY >= rest) {
			offsetY = rest;
			ApplyOffsets();
			// The ceiling is up: the old hole and broken rocks can take their shape back safely.
			RestoreColumns(true);
			done();
			return;
		}
		ApplyOffsets();
	}
	
	public int GetMapDataID() {
		if (GameController.Instance == null) {
			return 0;
		}
		return GameController.Instance.GetSlamCount() / SLAMS_PER_DATA;
	}
	
	public bool IsHoleOut() {
		if (hole == null || Camera.main == null) {
			return false;
		}
		return hole.Left > Camera.main.transform.position.x + GameController.VIEW_WIDTH / 2f;
	}
	
	public Rock GetOutScreenHoleRock() {
		if (hole == null || hole.up.IsInCamera()) {
			return null;
		}
		return hole.up;
	}
	
	public Rock GetCollideRock(bool up) {
		float x = Hero.Instance ? Hero.Instance.transform.position.x : heroX;
		Column column = ColumnAt(x);
		if (column == null && columns.Count > 0) {
			column = x < columns[0].Left ? columns[0] : columns[columns.Count - 1];
		}
		if (column == null) {
			return null;
		}
		return up ? column.up : column.down;
	}
	
	public void SetPatternID(int patternID) {
		this.patternID = patternID;
	}
	
	public void SetExtraStopDuration(float duration) {
		extraStopDuration = duration;
	}
	
	public void SetFollowGem(bool isFollow) {
		isFollowGem = isFollow;
		foreach (Gem gem in gems) {
			if (gem.IsActive()) {
				gem.SetFollowGem(isFollow, isFollow);
			}
		}
	}
	
	public void SetSlow(bool isSlow) {
		this.isSlow = isSlow;
	}
	
	public void SetUpRockSlide(bool isSlide) {
		isUpRockSlide = isSlide;
	}
	
	// ---- gems and effects ----
	
	/// <summary>
	/// Spills gems of the box's character around it; they fly to the hero.
	/// </summary>
	public void GemBoxBurst(float x, float y, int gemID) {
		for (int i = 0; i < burstX.Length; i++) {
			Gem gem = SpawnGem(gemID, x + burstX[i], y + burstY[i]);
			if (gem) {
				gem.SetFollowGem(true, true);
			}
		}
	}
	
	public void CreateRockFrag(float x, float y) {
		RockFrag frag = Spawn(fragPool, frags);
		if (frag) {
			frag.InitWith(x, y);
		}
	}
	
	/// <summary>
	/// Breaks the ceiling rock over the hero, once: after it the pocket is higher than the hero.
	/// </summary>
	public void DoHulk() {
		Rock rock = GetCollideRock(true);
		if (rock == null || Hero.Instance == null) {
			return;
		}
		Vector3 pos = Hero.Instance.transform.position;
		float bottom = rock.transform.position.y - rock.GetGridHeight() * GRID_SCALE * 0.5f;
		if (bottom >= pos.y + 0.9f || rock.GetGridHeight() <= 2) {
			return;
		}
		rock.Demolish();
		rock.SetOffsetY(offsetY + shakeOffset);
		Relink();
		CreateRockFrag(pos.x - 0.5f, pos.y + 2f);
		CreateRockFrag(pos.x + 0.5f, pos.y + 2f);
	}
	
	// ---- themes ----
	
	public void UpdateTheme(int slamCount) {
		int id = (slamCount / SLAMS_PER_THEME) % THEME_COUNT;
		if (id == themeID) {
			return;
		}
		LoadTheme(slamCount, id);
		LoadParticles(id);
	}
	
	public void UpdateRockTheme() {
		foreach (Column column in columns) {
			column.up.UpdateTheme(themeID);
			column.down.UpdateTheme(themeID);
		}
	}
	
	/// <summary>
	/// slamCount is -1 when a skill forces the theme.
	/// </summary>
	public void LoadTheme(int slamCount, int themeID) {
		this.themeID = themeID;
		Rock.LoadTheme(themeID);
		UpdateRockTheme();
		if (BGPanel) {
			foreach (BG bg in BGPanel.GetComponentsInChildren<BG>()) {
				bg.LoadTheme(themeID);
			}
		}
	}
	
	public void LoadParticles(int themeID) {
		foreach (Particle p in particles) {
			if (p.gameObject.activeSelf) {
				p.SetActive(false, false);
			}
		}
		int type = themeParticles[Mathf.Clamp(themeID, 0, THEME_COUNT - 1)];
		float w = GameController.VIEW_WIDTH;
		float h = GameController.VIEW_HEIGHT;
		for (int i = 0; i < PARTICLE_COUNT; i++) {
			Particle p = Spawn(particlePool, particles);
			if (p == null) {
				return;
			}
			// A few leaves in the fog theme and smoke in the sky-smoke theme.
			int t = type;
			if (i % 4 == 3 && themeID == 0) {
				t = 2;
			} else if (i % 4 == 3 && themeID == 2) {
				t = 1;
			}
			float y = (t == 6) ? Random.Range(baseY + h * 0.5f, baseY + h) : Random.Range(baseY + 1f, baseY + h - 1f);
			p.InitWith(viewX + Random.Range(-w * 0.5f, w * 1.5f), y, t);
		}
	}
	
	// ---- fade layer ----
	
	public void Fade(bool fadeIn, System.Action done) {
		if (fadeObject == null) {
			if (done != null) {
				done();
			}
			return;
		}
		Transform tf = fadeObject.transform;
		Vector3 full = new Vector3(GameController.VIEW_WIDTH, GameController.VIEW_HEIGHT, 1f);
		Vector3 flat = new Vector3(GameController.VIEW_WIDTH, 0f, 1f);
		fadeObject.SetActive(true);
		PlaceFade();
		if (fadeIn) {
			tf.localScale = flat;
			tf.DOScale(full, FADE_DURATION).OnComplete(() => {
				if (done != null) {
					done();
				}
			});
		} else {
			tf.localScale = full;
			tf.DOScale(flat, FADE_DURATION).OnComplete(() => {
				fadeObject.SetActive(false);
				if (done != null) {
					done();
				}
			});
		}
	}
	
	public void Blink() {
		if (fadeObject == null) {
			return;
		}
		fadeObject.SetActive(true);
		PlaceFade();
		fadeObject.transform.localScale = new Vector3(GameController.VIEW_WIDTH, GameController.VIEW_HEIGHT, 1f);
		fadeObject.transform.DOScale(new Vector3(GameController.VIEW_WIDTH, 0f, 1f), BLINK_DURATION).OnComplete(() => {
			fadeObject.SetActive(false);
		});
	}
	
	void PlaceFade() {
		if (fadeObject && fadeObject.activeSelf && Camera.main) {
			Vector3 cam = Camera.main.transform.position;
			fadeObject.transform.position = new Vector3(cam.x, cam.y, -5f);
		}
	}
	
	// ---- layout ----
	
	ObjectPool MakePool(GameObject prefab, int max) {
		if (prefab == null) {
			return null;
		}
		ObjectPool pool = gameObject.AddComponent<ObjectPool>();
		pool.Init(prefab, max, transform);
		return pool;
	}
	
	/// <summary>
	/// Takes a free object from the pool and keeps its component in list; the caller activates it.
	/// </summary>
	T Spawn<T>(ObjectPool pool, List<T> list) where T : Component {
		if (pool == null) {
			return null;
		}
		GameObject obj = pool.Create();
		if (obj == null) {
			return null;
		}
		T item = obj.GetComponent<T>();
		if (item != null && !list.Contains(item)) {
			list.Add(item);
		}
		return item;
	}
	
	/// <summary>
	/// In play the camera is the hero x + 2, but GameController moves it after the phase updates, so
	/// the view is taken from the hero while it is shown and from the camera otherwise (title).
	/// </summary>
	void UpdateView() {
		if (Hero.Instance && Hero.Instance.gameObject.activeSelf) {
			heroX = Hero.Instance.transform.position.x;
			viewX = heroX + 2f;
		} else {
			viewX = Camera.main ? Camera.main.transform.position.x : 0f;
			heroX = viewX - 2f;
		}
	}
	
	static int GridX(float x) {
		return (int)Mathf.Floor(x / GRID_SCALE);
	}
	
	/// <summary>
	/// The next LayColumns starts from the view's left (no column is left) with flat floor at
	/// START_ROW up to flatUntilX.
	/// </summary>
	void StartLayout(float flatUntilX) {
		lastFloorRow = START_ROW;
		runLeft = 0;
		flatUntilGridX = GridX(flatUntilX);
	}
	
	float RestOffset() {
		return data != null ? Mathf.Clamp(data.offsetY, 0, 2) * GRID_SCALE : 0f;
	}
	
	int MaxHeight() {
		return data != null ? Mathf.Clamp(data.maxHeight, 0, 4) : 2;
	}
	
	/// <summary>
	/// Recycles columns left behind the view, and lays new ones so that floor covers the view from
	/// LAY_BEHIND behind it to LAY_AHEAD past its right edge.
	/// </summary>
	void LayColumns() {
		float left = viewX - GameController.VIEW_WIDTH / 2f - LAY_BEHIND;
		float right = viewX + GameController.VIEW_WIDTH / 2f + LAY_AHEAD;
		while (columns.Count > 0 && columns[0].Right < left) {
			RemoveColumn(columns[0]);
		}
		if (columns.Count == 0) {
			nextGridX = GridX(left);
		}
		// The hero may walk back: lay to the left as well.
		while (columns.Count > 0 && columns[0].Left > left) {
			if (!AddColumn(true)) {
				break;
			}
		}
		while (nextGridX * GRID_SCALE < right) {
			if (!AddColumn(false)) {
				break;
			}
		}
		Relink();
	}
	
	bool AddColumn(bool atLeft) {
		Rock down = Spawn(downPool, rocks);
		Rock up = Spawn(upPool, rocks);
		if (down == null || up == null) {
			return false;
		}
		Column column = new Column();
		column.down = down;
		column.up = up;
		bool flat = patternID == SPEED_PATTERN || nextGridX < flatUntilGridX;
		column.width = (flat && !atLeft) ? 4 : Random.Range(2, 5);
		if (atLeft) {
			column.gridX = columns[0].gridX - column.width;
			column.floorRow = Mathf.Clamp(columns[0].floorRow + Random.Range(-1, 2), FLOOR_MIN_ROW, FLOOR_MIN_ROW + MaxHeight());
		} else {
			column.gridX = nextGridX;
			column.floorRow = NextFloorRow(flat);
			nextGridX += column.width;
		}
		down.gameObject.layer = downRockLayer;
		up.gameObject.layer = upRockLayer;
		InitDown(column, false, false, false);
		InitUp(column, 0, false, false, false);
		if (atLeft) {
			columns.Insert(0, column);
		} else {
			columns.Add(column);
			AddExtras(column);
		}
		return true;
	}
	
	/// <summary>
	/// Floors keep a height for 1 to 3 columns, within maxHeight rows over the lowest floor, and
	/// never rise more than a jump can climb.
	/// </summary>
	int NextFloorRow(bool flat) {
		if (flat) {
			return lastFloorRow;
		}
		runLeft--;
		if (runLeft <= 0) {
			runLeft = Random.Range(1, 4);
			int row = Random.Range(FLOOR_MIN_ROW, FLOOR_MIN_ROW + MaxHeight() + 1);
			lastFloorRow = row > lastFloorRow + MAX_STEP_UP ? lastFloorRow + MAX_STEP_UP : row;
		}
		return lastFloorRow;
	}
	
	/// <summary>
	/// The floor rock, its top at floorRow; it clears a sink.
	/// </summary>
	void InitDown(Column column, bool isHole, bool isHalf, bool showHint) {
		column.sinkRows = 0;
		column.down.InitWith(column.gridX, column.floorRow, column.width, column.floorRow - BOTTOM_ROW, 0, 0f,
			false, isHole, isHalf, showHint);
	}
	
	/// <summary>
	/// The ceiling rock mirrors its floor's top GAP_ROWS higher, so one offset of -GAP slams every
	/// ceiling onto its floor; a hole's is cut rows shorter (2, or 1 when half: Rock.Demolish's rule).
	/// </summary>
	void InitUp(Column column, int cut, bool isHole, bool isHalf, bool showHint) {
		column.up.InitWith(column.gridX, TOP_ROW, column.width, UpHeight(column) - cut, 0, offsetY + shakeOffset,
			true, isHole, isHalf, showHint);
	}
	
	// Floor top now: a floor dug by the hammer (Rock.DemolishDown) or sunk (offsetY2) is lower.
	int FloorTopRow(Column column) {
		return column.down.GetLeftUpGridY() + Mathf.RoundToInt(column.down.GetOffsetY2() / GRID_SCALE);
	}
	
	int UpHeight(Column column) {
		return TOP_ROW - FloorTopRow(column) - GAP_ROWS;
	}
	
	bool IsHeroOver(Column column) {
		if (Hero.Instance == null || !Hero.Instance.gameObject.activeSelf) {
			return false;
		}
		float x = Hero.Instance.transform.position.x;
		return x > column.Left - 0.35f && x < column.Right + 0.35f;
	}
	
	void RemoveColumn(Column column) {
		column.up.SetActive(false);
		column.down.SetActive(false);
		columns.Remove(column);
		if (column == hole) {
			hole = null;
		}
	}
	
	/// <summary>
	/// InitWith and Demolish clear a rock's links, so they are set again from the column order.
	/// </summary>
	void Relink() {
		for (int i = 0; i < columns.Count; i++) {
			Column column = columns[i];
			Column left = i > 0 ? columns[i - 1] : null;
			Column right = i < columns.Count - 1 ? columns[i + 1] : null;
			column.down.leftRock = left != null ? left.down : null;
			column.down.rightRock = right != null ? right.down : null;
			column.up.leftRock = left != null ? left.up : null;
			column.up.rightRock = right != null ? right.up : null;
			column.down.counterRock = column.up;
			column.up.counterRock = column.down;
		}
	}
	
	/// <summary>
	/// Gives back the normal shape to every column but the current hole. A dug or sunk floor comes
	/// back up once the hero is off it (so no pit stays to trap it); ceilings are reshaped to mirror
	/// their floor with ceilings true, only while the ceiling is up, where no change can crush.
	/// </summary>
	void RestoreColumns(bool ceilings) {
		foreach (Column column in columns) {
			if (column == hole) {
				continue;
			}
			Rock down = column.down;
			bool isLow = down.GetLeftUpGridY() != column.floorRow || down.GetOffsetY2() != 0f;
			bool isSinking = column.sinkRows > 0 && down.GetOffsetY2() > -column.sinkRows * GRID_SCALE + 0.001f;
			bool fixUp = ceilings;
			if (!isSinking && (down.IsHole() || isLow) && !(isLow && IsHeroOver(column))) {
				InitDown(column, false, false, false);
				fixUp = true;
			}
			Rock up = column.up;
			if (fixUp && (up.IsHole() || up.GetLeftUpGridY() != TOP_ROW || up.GetGridHeight() != UpHeight(column))) {
				InitUp(column, 0, false, false, false);
			}
		}
		Relink();
	}
	
	void ApplyOffsets() {
		foreach (Column column in columns) {
			column.up.SetOffsetY(offsetY + shakeOffset);
			// A sinking floor only changes its offsetY2; SetOffsetY moves it there. Rock's sink steps
			// past its end and snaps back up, which would lift the floor into a hero standing on it:
			// the overshoot is taken back here.
			float offsetY2 = column.down.GetOffsetY2();
			if (offsetY2 != 0f) {
				float end = -column.sinkRows * GRID_SCALE;
				column.down.SetOffsetY(offsetY2 < end ? end - offsetY2 : 0f);
			}
		}
	}
	
	Column ColumnAt(float x) {
		foreach (Column column in columns) {
			if (x >= column.Left && x < column.Right) {
				return column;
			}
		}
		return null;
	}
	
	Column PickColumn(float minX, float maxX, Column exclude) {
		List<Column> list = new List<Column>();
		foreach (Column column in columns) {
			// Making a hole raises a dug or sunk floor: never under the hero.
			bool isLow = column.down.GetLeftUpGridY() != column.floorRow || column.down.GetOffsetY2() != 0f;
			if (column != exclude && column.Left >= minX && column.Right <= maxX && !(isLow && IsHeroOver(column))) {
				list.Add(column);
			}
		}
		return list.Count > 0 ? list[Random.Range(0, list.Count)] : null;
	}
	
	/// <summary>
	/// Picks this slam's hole: behind the hero (holeLeftPercent), past the right edge
	/// (holeOutPercent) or ahead in the view; half (holeHalfPercent) or sinking (holeBottomPercent).
	/// The previous hole keeps its pocket until the ceiling is up again.
	/// </summary>
	void MakeHole(bool next, bool hint) {
		Column old = hole;
		hole = null;
		bool isHalf = Random.Range(0, 100) < data.holeHalfPercent;
		// A sink runs as a coroutine on the rock: not for the first section, laid while WORLD may be off.
		bool isBottom = next && Random.Range(0, 100) < data.holeBottomPercent;
		float left = viewX - GameController.VIEW_WIDTH / 2f;
		float right = viewX + GameController.VIEW_WIDTH / 2f;
		float reach = Reach(next && GameController.Instance.GetPlayState() == GameController.PLAY_STATE.ST_UP);
		Column column = null;
		if (Random.Range(0, 100) < data.holeLeftPercent) {
			column = PickColumn(Mathf.Max(left + 0.5f, heroX - reach), heroX - 1f, old);
		} else if (Random.Range(0, 100) < data.holeOutPercent) {
			// A column whose left edge is in reach will do: columns are at most 2 units wide.
			column = PickColumn(right, Mathf.Clamp(heroX + reach, right, right + 2.5f) + 2f, old);
		}
		if (column == null) {
			column = PickColumn(heroX + 1.5f, Mathf.Clamp(heroX + reach, heroX + 2.5f, right - 0.5f), old);
		}
		if (column == null) {
			column = PickColumn(heroX - reach - 1f, heroX + reach + 1f, old);
		}
		if (column == null) {
			column = PickColumn(heroX + 1f, right + LAY_AHEAD, old);
		}
		if (column == null) {
			return;
		}
		// A pit must stay climbable: its walls no higher than 2 rows over its sunk floor.
		int index = columns.IndexOf(column);
		int sink = isHalf ? 1 : 2;
		for (int i = index - 1; i <= index + 1; i += 2) {
			if (i >= 0 && i < columns.Count && columns[i].floorRow > column.floorRow - sink + 2) {
				isBottom = false;
			}
		}
		hole = column;
		holeHint = hint;
		InitDown(column, true, isHalf, hint);
		InitUp(column, isBottom ? 0 : sink, true, isHalf, hint);
		if (isBottom) {
			column.sinkRows = sink;
			column.down.SetOffsetAfter(-sink * GRID_SCALE, SINK_AFTER, SINK_DURING);
		}
		Relink();
	}
	
	/// <summary>
	/// How far the hero walks before the coming slam ends (from the ceiling's lowest point when
	/// fromDown), with a margin for steps and stopping.
	/// </summary>
	float Reach(bool fromDown) {
		int id = GameController.Instance.GetPlayerID();
		float speed = PlayerManager.Instance.GetPlayerSpeed(id, User.Instance.GetPlayerLevel(id)) * 7f / 80f;
		float time = data.upStopDuration + data.upShakeDuration + GAP_ROWS * GRID_SCALE / data.downVelY;
		if (fromDown) {
			time += (GAP_ROWS * GRID_SCALE + RestOffset()) / UP_VEL;
		}
		return speed * time * 0.6f;
	}
	
	/// <summary>
	/// While the ceiling is up: moves a lost or out of reach hole (after a skill carried the hero
	/// far) near the hero again, and raises the floors the hero has left.
	/// </summary>
	void CheckHole() {
		float left = viewX - GameController.VIEW_WIDTH / 2f;
		float right = viewX + GameController.VIEW_WIDTH / 2f;
		if (hole != null && hole.Right > left && hole.Left < right + LAY_AHEAD + 4f) {
			RestoreColumns(false);
			return;
		}
		MakeHole(true, holeHint);
		RestoreColumns(true);
	}
	
	int GemOwner() {
		if (data == null || data.gemData == null || data.gemData.type == 0) {
			return GameController.Instance.GetPlayerID();
		}
		return Random.Range(0, GameConfig.CHAR_COUNT);
	}
	
	Gem SpawnGem(int owner, float x, float y) {
		Gem gem = Spawn(gemPool, gems);
		if (gem == null) {
			return null;
		}
		gem.InitWith(owner, x, y);
		if (isFollowGem) {
			gem.SetFollowGem(true, true);
		}
		return gem;
	}
	
	void GemOn(Column column, float dy) {
		if (column != null) {
			GemAt(column.Center, dy);
		}
	}
	
	void GemAt(float x, float dy) {
		Column column = ColumnAt(x);
		if (column != null) {
			SpawnGem(GemOwner(), x, column.FloorY + dy);
		}
	}
	
	void MakeGems(int turn) {
		float right = viewX + GameController.VIEW_WIDTH / 2f;
		float from = heroX + 1f;
		switch (turn) {
		case Gem.GEM_DROP_1:
		case Gem.GEM_DROP_2:
			for (int i = 0; i < turn; i++) {
				GemOn(PickColumn(from, right - 0.5f, null), Random.Range(0, 2) == 0 ? GEM_Y : GEM_AIR_Y);
			}
			break;
		case Gem.GEM_DROP_INVERVAL:
			for (float x = from; x < right - 0.5f; x += 1f) {
				GemAt(x, GEM_Y);
			}
			break;
		case Gem.GEM_DROP_OUT:
			GemOn(PickColumn(right + 0.5f, right + LAY_AHEAD, null), GEM_Y);
			break;
		case Gem.GEM_DROP_HOLE:
			GemOn(hole, GEM_Y);
			break;
		case Gem.GEM_DROP_NEXT_HOLE:
			// Next to the hole, on its right.
			if (hole != null) {
				GemOn(ColumnAt(hole.Right + 0.01f), GEM_Y);
			}
			break;
		case Gem.GEM_DROP_RARE: {
			Column column = PickColumn(from, right - 0.5f, null);
			GemBox box = column != null ? Spawn(gemBoxPool, gemBoxes) : null;
			if (box) {
				box.InitWith(column.Center, column.FloorY + 0.4f, GemOwner());
			}
			break;
		}
		case Gem.GEM_DROP_FULL:
			for (float x = from; x < right; x += 0.5f) {
				GemAt(x, GEM_Y);
			}
			break;
		}
	}
	
	/// <summary>
	/// A new column on the right: a gem on each column of the speed skills' easy section, and now
	/// and then a bird sitting ahead of the view.
	/// </summary>
	void AddExtras(Column column) {
		if (patternID == SPEED_PATTERN) {
			GemOn(column, GEM_Y);
		}
		if (column.width < 3 || column.Left < viewX + GameController.VIEW_WIDTH / 2f || Random.Range(0, 100) >= BIRD_PERCENT) {
			return;
		}
		Bird bird = Spawn(birdPool, birds);
		if (bird) {
			bird.InitWith(column.Center, column.FloorY, false);
		}
	}
	
	void MakeSlamDusts() {
		float left = viewX - GameController.VIEW_WIDTH / 2f;
		float right = viewX + GameController.VIEW_WIDTH / 2f;
		foreach (Column column in columns) {
			if (column.Right < left || column.Left > right) {
				continue;
			}
			Dust dust = Spawn(dustPool, dusts);
			if (dust == null) {
				return;
			}
			dust.InitWith(1, Random.Range(column.Left, column.Right), column.FloorY + 0.3f, 0f, 0f, Random.Range(0.4f, 0.8f));
		}
	}
	
	void UpdateDistanceIndicator() {
		if (distanceIndicator == null) {
			return;
		}
		int best = User.Instance.GetMaxDistance();
		if (best <= 0) {
			distanceIndicator.Show(false);
			return;
		}
		Column column = ColumnAt(best);
		distanceIndicator.Show(true);
		distanceIndicator.SetPosition(best, best, column != null ? column.FloorY : baseY + 1f);
	}
}
