/*
 * Runs the whole game as one Unity component: Update dispatches each frame on a top-level screen
 * state (title, tutorial, play, share, result, credit, option), and during play on a second state
 * machine for one rock cycle. Map callbacks and a map coroutine move the rock cycle forward
 * through ChangeState, which resets elapseTime. The down-stop callback counts slams, advances the
 * skill cooldown and starts skills. On death EndPlay saves the run and the share screen follows.
 * The result screen starts the next run once isPlayReady is set, either straight from OnPlayClick
 * or after an interstitial is skipped, closed or fails. The component also applies sound,
 * vibration and language options and captures a square screenshot around the hero.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using System.Collections;
using DG.Tweening;
using GoogleMobileAds.Api;
using System;

/// <summary>
/// Awake stores this component in the static Instance, so other components reach it through
/// GameController.Instance; a later instance would replace that reference.
/// </summary>
public class GameController : MonoBehaviour
{
	public GoogleAnalyticsV3 googleAnalytics;
	/// <summary>
	/// Top-level screen that Update switches on; ShowCredit, ShowResult, ShowShare, ShowTutorial
	/// and StartPlay return early when the state already matches.
	/// </summary>
	public enum STATE
	{
		ST_TITLE, ST_RESULT, ST_CREDIT, ST_OPTION, ST_PLAY, ST_SHARE, ST_TUTORIAL
	}
	/// <summary>
	/// One rock cycle: ST_UP_STOP waits, ST_DOWN_PREPARE plays the shake while a map coroutine
	/// runs, ST_DOWN drops the rocks, ST_DOWN_STOP handles the crash and its result, ST_UP raises
	/// them, and then the cycle returns to ST_UP_STOP; ST_HOLD does nothing in UpdatePlay and is
	/// reached only through ChangeStateForce.
	/// </summary>
	public enum PLAY_STATE
	{
		ST_UP_STOP, ST_DOWN_PREPARE, ST_DOWN, ST_DOWN_STOP, ST_UP, ST_HOLD
	}
	public GameObject creditBackButtonObject;
	public GameObject optionBackButtonObject;
	public GameObject langObject;
	public GameObject langButtonObject;
	public GameObject noAdsButtonObject;
	public GameObject restoreButtonObject;
	public GameObject versionObject;
	public GameObject tutorialPanel;
	tk2dTextMesh tutorialLoadingText;
	public GameObject sharePanel;
	/// <summary>
	/// Static, so it can be assigned before Awake runs; Awake reparents it under this object only
	/// if it is already set.
	/// </summary>
	public static GameObject bgPanel;

	public static GameController Instance;
	/// <summary>
	/// Fixed design resolution of 1280x800 set in Awake, independent of the device screen.
	/// </summary>
	public static int SCREEN_WIDTH, SCREEN_HEIGHT;
	public static float VIEW_WIDTH, VIEW_HEIGHT;
	/// <summary>
	/// Pixels per world unit; with 100 the view is 12.8 by 8 world units.
	/// </summary>
	public static float CAMERA_SCALE;
	Hero player;
	Map map;
	bool isTutorialScreenDone;

	/// <summary>
	/// Cleared while panels slide in ShowOption and ShowCredit and set again when the tween
	/// completes; the button handlers ignore clicks while it is false.
	/// </summary>
	[HideInInspector]
	public bool touchAllowed;
	
	STATE state;
	PLAY_STATE playState;
	/// <summary>
	/// Indexed by character id, so AddGem and GetGemCount need ids from 0 to GameConfig.CHAR_COUNT
	/// - 1.
	/// </summary>
	int [] gemCounts = new int[GameConfig.CHAR_COUNT];
	bool isPaused;
	/// <summary>
	/// Largest whole x the player has reached in this run; UpdatePlay only ever raises it.
	/// </summary>
	int distance;
	int playCount;
	int slamCount;
	/// <summary>
	/// coolCount counts slams since the last skill while no skill is active; a skill starts on the
	/// slam where it equals maxCoolCount.
	/// </summary>
	int coolCount, maxCoolCount;
	int skillValue;
	int skillID;
	/// <summary>
	/// Seconds left for the active skill, counted down by UpdateSkill; StartPlay sets it to -1.
	/// </summary>
	public float skillDuration;//for skill
	
	int playerID;
	PlayerData data;
	
	/// <summary>
	/// Seconds since the last ChangeState; EndSkill also resets it. Map.UpdateInStop and
	/// Map.UpdateInDownStop use it to time their phases.
	/// </summary>
	float elapseTime;
	/// <summary>
	/// Music position saved by Pause(true); -1 means no position is saved.
	/// </summary>
	float bg1Time;//for pause

	/// <summary>
	/// When set on the result screen, UpdateResult clears it and starts a run on that frame.
	/// </summary>
	bool isPlayReady;

	private GameObject titlePanel;
	tk2dTextMesh titleLoadingText;

	private GameObject darkPanel;
	private GameObject creditPanel;
	private tk2dSprite soundSprite;
	private tk2dSprite vibrationSprite;
	private GameObject optionPanel;
	private GameObject resultPanel;
	private GameObject worldPanel;
	private GameObject uiPanel;
	private GameObject wallCamera;
	[HideInInspector]
	public Popup popup;
	AudioSource bgAudioSource1, bgAudioSource2;
	public tk2dSpriteAnimator ballAnim;
	public tk2dSpriteAnimator missileAnim1;
	public tk2dSpriteAnimator missileAnim2;
	/// <summary>
	/// Set once a capture completes and cleared at play start; a dying crash captures only while it
	/// is still false.
	/// </summary>
	bool isScreenShotTaken;

	private InterstitialAd interstitial;
	/// <summary>
	/// Public flag that IsAdsTurn consumes, so the next ad turn is skipped once.
	/// </summary>
	public bool isJustAdsWatch;
	public Texture2D screenShot;
	public RenderTexture rt;
	/// <summary>
	/// Set at play start and by StartSkill, cleared when TakeScreenShot finishes; CheckCapture
	/// captures only while it is set.
	/// </summary>
	bool isScreenShotDirty;

	/// <summary>
	/// Order matters: Instance is set first, user data loads before LoadOption because LoadOption
	/// checks the saved player's level, and language loading follows the options, in the same order
	/// OnLanguageClick uses.
	/// </summary>
	private void Awake()
	{
		Instance = this;
		if (bgPanel)
		{
			bgPanel.transform.parent = transform;
		}
		SCREEN_WIDTH = 1280;
		SCREEN_HEIGHT = 800;
		CAMERA_SCALE = 100.0f;

		// Muted until Init applies the saved sound option in Start.
		AudioListener.volume = 0;
		
		VIEW_WIDTH = SCREEN_WIDTH * 1.0f / CAMERA_SCALE;
		VIEW_HEIGHT = SCREEN_HEIGHT * 1.0f / CAMERA_SCALE;
		User.Instance.LoadData ();
		LoadOption ();
		Lang.Instance.Load ();
		InitPanels();

		bg1Time = -1.0f;
		DOTween.Init(true, false, LogBehaviour.ErrorsOnly);
		if (Advertisement.isSupported)
		{
			Advertisement.Initialize(GameConfig.UNITY_ADS_ID, GameConfig.ADS_TEST_MODE);
		}
		Util.d("lang:" + Application.systemLanguage);
	}

	/// <summary>
	/// Restores the last used character only if its level is at least 1; otherwise character 0 is
	/// used.
	/// </summary>
	void LoadOption ()
	{
		Option.Instance.Load ();
		int id = Option.Instance.Get (OptionData.LAST_PLAYER);
		if (User.Instance.GetPlayerLevel (id) >= 1) {
			playerID = id;
		} else {
			playerID = 0;
		}
	}

	public STATE GetState()
	{
		return state;
	}

	public int GetDistance()
	{
		return distance;
	}

	public int GetSlamCount()
	{
		return slamCount;
	}

	public int GetCoolCount()
	{
		return coolCount;
	}

	public int GetMaxCoolCount()
	{
		return maxCoolCount;
	}

	public Hero GetPlayer()
	{
		return player;
	}

	public int [] GetGemCounts()
	{
		return gemCounts;
	}

	public int GetGemCount(int playerID)
	{
		return gemCounts[playerID];
	}
	
	public PLAY_STATE GetPlayState()
	{
		return playState;
	}

	/// <summary>
	/// True for the first three slams of a run, while slamCount is 0, 1 or 2.
	/// </summary>
	public bool IsShowHint()
	{
		return slamCount <= 2;
	}

	public int GetPlayCount()
	{
		return playCount;
	}

	// Use this for initialization
	void Start ()
	{
		PlayerManager.Instance.Load ();
		MapManager.Instance.Load ();
		InitGooglePlay ();
		InitAds();
		InitSocial ();
		Init ();
		elapseTime = 0;

		state = STATE.ST_TITLE;
		playState = PLAY_STATE.ST_UP_STOP;
		
		ShowTitle();
		touchAllowed = true;
	}
	
	void InitPlay()
	{
		// Seeds from the frame count plus whole seconds since start, so runs started at different
		// moments get different rock layouts.
		UnityEngine.Random.seed = Time.frameCount + (int)Time.time;
		map.CleanUp ();
		map.InitPlay ();
		// Builds the opening rocks with no skill, which is what the -1 means here as in
		// UpdateInDownStop.
		map.MakeRocks (false, -1);
	}

	void InitUI()
	{
		Pause (false);
	}

	/// <summary>
	/// Finds child panels by name; because .gameObject or GetComponent is taken directly from the
	/// lookup result, a renamed child throws here during Awake.
	/// </summary>
	private void InitPanels ()
	{
		titlePanel = transform.Find ("TITLE").gameObject;
		
		titleLoadingText = titlePanel.transform.FindChild ("loadingSprite").GetComponent <tk2dTextMesh> ();
		resultPanel = transform.Find ("RESULT").gameObject;
		creditPanel = transform.Find ("CREDIT").gameObject;
		uiPanel = transform.Find ("UI").gameObject;
		darkPanel = transform.Find ("DARK").gameObject;
		optionPanel = transform.Find ("OPTION").gameObject;
		
		GameObject soundButton = optionPanel.transform.FindChild ("soundButton").gameObject;
		soundSprite = soundButton.GetComponent<tk2dSprite> ();
		
		GameObject vibrationButton = optionPanel.transform.FindChild ("vibrateButton").gameObject;
		vibrationSprite = vibrationButton.GetComponent<tk2dSprite> ();
	
		restoreButtonObject.SetActive(false);

		worldPanel = transform.Find ("WORLD").gameObject;
		player = worldPanel.transform.Find("player").GetComponent<Hero>();
		ballAnim = worldPanel.transform.Find("Ball").GetComponent<tk2dSpriteAnimator>();
		ballAnim.gameObject.SetActive(false);
		
		missileAnim1 = worldPanel.transform.Find("Missile1").GetComponent<tk2dSpriteAnimator>();
		missileAnim1.gameObject.SetActive(false);
		missileAnim2 = worldPanel.transform.Find("Missile2").GetComponent<tk2dSpriteAnimator>();
		missileAnim2.gameObject.SetActive(false);

		popup = transform.Find ("POPUP").gameObject.GetComponent<Popup> ();

		tutorialLoadingText = tutorialPanel.transform.FindChild ("loadingSprite").GetComponent <tk2dTextMesh> ();
		tutorialPanel.SetActive (false);

		versionObject.GetComponent<tk2dTextMesh>().text = string.Format("ver.{0}", CurrentBundleVersion.version);
		// Requires at least two AudioSource components: the first plays background music and the
		// second plays the one-shot effects in PlaySound.
		bgAudioSource1 = gameObject.GetComponents<AudioSource> ()[0];
		bgAudioSource2 = gameObject.GetComponents<AudioSource> ()[1];

		int width = Screen.width;
		int height = Screen.height;
		// Square clip whose side is two thirds of the screen height, matching TakeScreenShot; on
		// an 800 px high screen it is 533 px. The render texture covers the full screen with a
		// 24-bit depth buffer.
		int clipWidth = Screen.height * 2 / 3;
		int clipHeight = clipWidth;
		rt = new RenderTexture (width, height, 24);
		screenShot = new Texture2D (clipWidth, clipHeight, TextureFormat.RGB24, false);
	}
	
	void LoadData()
	{
	}
	
	/// <summary>
	/// Applies the saved options: listener volume, the two toggle sprites and, when sound is on,
	/// background music.
	/// </summary>
	void Init()
	{
		map = Map.Instance;
		map.InitMap ();

		playCount = 0;
		
		bool isSoundOn = Option.Instance.Get (OptionData.SOUND) == 1;
		bool isVibrationOn = Option.Instance.Get (OptionData.VIBRATION) == 1;

		AudioListener.volume = isSoundOn ? 1 : 0;
		
		soundSprite.SetSprite (isSoundOn ? "result_sound_on" : "result_sound_off");
		vibrationSprite.SetSprite (isVibrationOn ? "result_vibe_on" : "result_vibe_off");
		
		if (isSoundOn)
		{
			bgAudioSource1.Play ();
		}

		player.Show (false);
		// The UI only needs updating when the language is not US.
		if (Option.Instance.Get (OptionData.LANG) != (int)Language.US)
		{
			UpdateLang();
		}

		UpdateWithAdsOption();
	}
	
	/// <summary>
	/// Resets the run counters, rebuilds the map before player.InitPlayer, then reads cooldown and
	/// skill strength for the current character level before the UI is shown.
	/// </summary>
	void StartPlay()
	{
		if (state == STATE.ST_PLAY)
		{
			return;
		}
		state = STATE.ST_PLAY;
		distance = 0;
		slamCount = 0;
		coolCount = 0;
		for(int i = 0; i < gemCounts.Length; i++)
		{
			gemCounts[i] = 0;
		}

		tk2dUIManager.Instance.UseMultiTouch = true;
		elapseTime = 0;
		isScreenShotDirty = true;

		playState = PLAY_STATE.ST_UP_STOP;
		InitPlay ();

		player.InitPlayer (playerID);
		data = PlayerManager.Instance.GetDataByID (playerID);
		// Number of slams needed to fill the cooldown and trigger the character's skill.
		maxCoolCount = data.GetCooltime (User.Instance.GetPlayerLevel (playerID));
		skillValue = data.GetSkillValue (User.Instance.GetPlayerLevel (playerID));
		skillID = data.GetSkillID ();

		skillDuration = -1.0f;
		IngameUI.Instance.InitPlay (data);

		ShowWorld();
		InitUI ();
		player.Show (true);

		map.Fade(false, () => {});
		map.ShowHintDusts ();

		isScreenShotTaken = false;
	}

	/// <summary>
	/// If the map reports a hole rock off screen, slides the camera over one second to two units
	/// left of it and returns true; otherwise the camera stays and it returns false.
	/// </summary>
	bool UpdateCameraOnEnd ()
	{
		Rock rock = map.GetOutScreenHoleRock();
		Util.d("rock out1");
		if (rock)
		{
			Util.d("rock out");
			float x = rock.GetX () - 2;
			Camera.main.transform.DOMoveX (x, 1);
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// fromPlay is true when the run ended in play; only then does the camera move and is the run
	/// counted in playCount and the saved user data. Quitting passes false.
	/// </summary>
	bool EndPlay(bool fromPlay)
	{
		player.Show (false);
		bool res = false;
		if (fromPlay)
		{
			res = UpdateCameraOnEnd();
		}
		map.EndPlay ();


		if(fromPlay)
		{
			playCount ++;

			User.Instance.UpdatePlayData (1);
			User.Instance.SaveData();
		}
		return res;
	}

	/// <summary>
	/// Clears gems and distance before EndPlay(false) and the result screen, so nothing from the
	/// abandoned run is carried over.
	/// </summary>
	public void QuitPlay()
	{
		map.InitRockOffset ();
		for(int i = 0; i < gemCounts.Length; i++)
		{
			gemCounts[i] = 0;
		}
		distance = 0;
		EndPlay(false);
		ShowResult (false);
	}
	
	public int GetPlayerID()
	{
		return playerID;
	}

	public void ChangeStateForce(PLAY_STATE state)
	{
		ChangeState (state);
	}
	
	/// <summary>
	/// The parameter named state hides the screen-state field here, so only playState changes.
	/// elapseTime is reset before the switch, so the new phase starts timing from zero.
	/// ST_DOWN_PREPARE leaves the advance to ST_DOWN to the PrepareRockDown coroutine callback,
	/// which is why UpdateInDownPrepare is empty.
	/// </summary>
	void ChangeState(PLAY_STATE state)
	{
		playState = state;
		elapseTime = 0;
		switch (state)
		{
		case PLAY_STATE.ST_DOWN_PREPARE:
			PlaySound (AudioManager.Instance.shake);

			StartCoroutine (map.PrepareRockDown(() => {
				ChangeState (PLAY_STATE.ST_DOWN);
			} ));
			break;
			
		case PLAY_STATE.ST_DOWN:
			break;
			
		case PLAY_STATE.ST_DOWN_STOP:
			PlaySound (AudioManager.Instance.crash);
			Vibrate();
			// A survivor's safe effect is delayed by 0.1 s through Invoke by name, and a capture
			// is taken if the screenshot is dirty; after a death the capture runs only if no shot
			// was taken yet in this run.
			if (!player.IsDead ())
			{
				Invoke ("ShowSafe", 0.1f);
				CheckCapture();
			}
			else if(!isScreenShotTaken)
			{
				CheckCapture();
			}
			break;
		}
	}

	void ShowSafe ()
	{
		player.ShowSafe ();
	}
	
	/// <summary>
	/// The map decides from elapseTime when the wait is over and then calls back to start the drop.
	/// </summary>
	void UpdateInStop (float deltaTime)
	{
		map.UpdateInStop (elapseTime, () => {
										ChangeState (PLAY_STATE.ST_DOWN_PREPARE);
									} );
	}
	
	void UpdateInDownPrepare (float deltaTime)
	{
	}
	
	/// <summary>
	/// The map calls back once the rocks land; the state changes to ST_DOWN_STOP before the camera
	/// shake starts.
	/// </summary>
	void UpdateInDown (float deltaTime)
	{
		map.UpdateInDown (deltaTime, () => {
			ChangeState (PLAY_STATE.ST_DOWN_STOP);
			//shake
			StartCoroutine(Util.Shake (Camera.main.gameObject, 0.2f, 0.3f, 1.0f, 1.0f));
		} );
	}
	
	/// <summary>
	/// Checked every frame of ST_DOWN_STOP. On death the cycle is parked in ST_UP_STOP, the run is
	/// ended and ShowShare switches the screen state, so UpdatePlay stops running. A survivor waits
	/// for the dust callback, which raises the rocks and scores the slam.
	/// </summary>
	void UpdateInDownStop (float deltaTime)
	{
		if (player.IsDead ())
		{
			ChangeState (PLAY_STATE.ST_UP_STOP);
			//shake
			StartCoroutine(Util.Shake (Camera.main.gameObject, 0.2f, 0.3f, 1.0f, 1.0f));
			EndPlay(true);
			ShowShare ();
		}
		else 
		{
			//dust
			map.UpdateInDownStop (elapseTime, () => {
				ChangeState (PLAY_STATE.ST_UP);
				
				if (!player.IsDead ())
				{
					// rock up
					slamCount ++;
					
					//handle skill
					bool skillStart = false;
					if (player.IsSkillActive ())
					{
					}
					else
					{
						
						// With maxCoolCount 5, slams one to five count up and the fifth triggers
						// the skill; StartSkill sets coolCount back to 0. The test is equality, so
						// the cooldown only fires on the exact count.
						coolCount ++;
						if (coolCount == maxCoolCount)
						{
							skillStart = true;
						}
					}
					// Order matters here. StartSkillPreMap changes the pattern or theme before
					// MakeRocks builds the next rocks, and StartSkill runs after them so it can
					// act on rocks that already exist, for example GetCollideRock for the fly
					// skill.
					if (skillStart)
					{
						StartSkillPreMap (skillID);
					}
					// On the slam that starts a skill, and always while skillID is the ice skill,
					// the theme is not advanced by slamCount, so the theme loaded for the skill is
					// not overwritten.
					if (!skillStart && skillID != PlayerData.SKILL_ICE)
					{
						map.UpdateTheme (slamCount);
					}
					// The skill id reaches MakeRocks only on the slam that starts the skill; every
					// other slam passes -1.
					map.MakeRocks (true, skillStart ? skillID : -1);

					if (skillStart)
					{
						StartSkill (skillID);
					}
				}
			});
		}
	}
	
	/// <summary>
	/// The map calls back when the rocks are fully up, and the cycle restarts with ST_UP_STOP.
	/// </summary>
	void UpdateInUp (float deltaTime)
	{
		map.UpdateInUp (deltaTime, () => {
										ChangeState (PLAY_STATE.ST_UP_STOP);
									} );
	}
	
	/// <summary>
	/// The local skillID comes from the player and hides the field of the same name; -1 means no
	/// skill is active. It runs only from UpdatePlay after the pause checks, so the countdown stops
	/// while paused. With skillValue 5 the skill ends after about five seconds of play.
	/// </summary>
	void UpdateSkill()
	{
		int skillID = player.GetActiveSkill ();
		if (skillID != -1)
		{
			// The 3D and rebirth skills are never timed out here, and skillDuration is not
			// counted down for them.
			if (skillID == PlayerData.SKILL_REBIRTH || skillID == PlayerData.SKILL_3D)
			{
				//no timeout
			}
			else
			{
				skillDuration -= Time.deltaTime;
				// The gem skill still counts down its duration, but player.UpdateSkill is not
				// called for it.
				if (skillID != PlayerData.SKILL_GEM)
				{
					
					player.UpdateSkill ();
				}
				if (skillDuration <= 0)
				{
					EndSkill (skillID);
				}
			}
		}
	}

	/// <summary>
	/// Only the two speed skills (map pattern 3) and the ice skill (theme and particles 4) change
	/// the map here; the other cases do nothing.
	/// </summary>
	public void StartSkillPreMap (int skillID)
	{
		switch (skillID)
		{
		case PlayerData.SKILL_GEM:
			break;
		case PlayerData.SKILL_SHIELD:
			break;
		case PlayerData.SKILL_HINT:
			break;
		case PlayerData.SKILL_3D:
			break;
		case PlayerData.SKILL_SPEED:
			map.SetPatternID (3);
			break;
		case PlayerData.SKILL_SPEED2:
			map.SetPatternID (3);
			break;
		case PlayerData.SKILL_STOP:
			break;
		case PlayerData.SKILL_ICE:
			map.LoadTheme (-1, 4);
			map.LoadParticles (4);
			break;
		case PlayerData.SKILL_REBIRTH:
			break;
		case PlayerData.SKILL_FLY:
			break;
		case PlayerData.SKILL_TRANS:
			break;
		case PlayerData.SKILL_HAMMER:
			break;

		case PlayerData.SKILL_HULK:
			break;
		}
	}

	void SetScreenShotDirty()
	{
		isScreenShotDirty = true;
		Util.d("SetScreenShotDirty");
	}
	
	/// <summary>
	/// Resets the cooldown, marks the skill active and the screenshot dirty, then sets the
	/// duration: skillValue for most skills, a fixed second for the gem skill, unchanged for
	/// rebirth. DoCapture is scheduled with Invoke by its method name, so renaming that method
	/// breaks these captures. Several cases pass skillDuration + 2 to map.SetExtraStopDuration, 7
	/// for a skillValue of 5, and EndSkill sets it back to 0.
	/// </summary>
	public void StartSkill (int skillID)
	{
		coolCount = 0;
		player.SetActiveSkill (skillID);
		isScreenShotDirty = true;
		switch (skillID)
		{
		case PlayerData.SKILL_GEM:
			skillDuration = 1;
			Invoke ("DoCapture", 0.5f);
			break;
		case PlayerData.SKILL_SHIELD:
			Invoke ("DoCapture", 0.5f);
			skillDuration = skillValue;
			break;
		case PlayerData.SKILL_HINT:
			Invoke ("DoCapture", 0.5f);
			skillDuration = skillValue;
			break;
		case PlayerData.SKILL_3D:
			Invoke ("DoCapture", 0.5f);
			skillDuration = skillValue;
			map.SetExtraStopDuration (skillDuration + 2);
			map.SetFollowGem (true);
			break;
		case PlayerData.SKILL_SPEED:
			skillDuration = skillValue;
			Invoke ("DoCapture", 1f);
			map.SetExtraStopDuration (skillDuration + 2);
			break;
		case PlayerData.SKILL_SPEED2:
			skillDuration = skillValue;
			Invoke ("DoCapture", 1f);
			map.SetExtraStopDuration (skillDuration + 2);
			break;
		case PlayerData.SKILL_STOP:
			skillDuration = skillValue;
			Invoke ("DoCapture", 2f);
			map.SetExtraStopDuration (skillDuration + 2);
			break;
		case PlayerData.SKILL_ICE:
			skillDuration = skillValue;
			Invoke ("DoCapture", 2f);
			map.SetExtraStopDuration (skillDuration + 2);
			break;
		case PlayerData.SKILL_REBIRTH:
			// The rebirth skill leaves skillDuration as it was, which is fine because UpdateSkill
			// never times it out.
			Invoke ("DoCapture", 1f);
			break;
		case PlayerData.SKILL_FLY:
			Invoke ("DoCapture", 2f);
			skillDuration = skillValue;
			player.UpdateFlyTarget(map.GetCollideRock(false));
			map.SetExtraStopDuration (skillDuration + 2);
			map.SetFollowGem (true);
			break;
		case PlayerData.SKILL_SLOW:
			skillDuration = skillValue;
			break;
		case PlayerData.SKILL_TRANS:
			skillDuration = skillValue;
			break;
		case PlayerData.SKILL_HAMMER:
			skillDuration = skillValue;
			// Hammer, soccer and robot enable the skill control in the in-game UI, and EndSkill
			// disables it again.
			IngameUI.Instance.SetSkillEnable (true);
			break;
		case PlayerData.SKILL_HULK:
			skillDuration = skillValue;
			break;
		case PlayerData.SKILL_SOCCER:
			skillDuration = skillValue;
			IngameUI.Instance.SetSkillEnable (true);
			break;
		case PlayerData.SKILL_ROBOT:
			skillDuration = skillValue;
			IngameUI.Instance.SetSkillEnable (true);
			break;
		}
	}
	
	/// <summary>
	/// Clears the player's active skill before undoing per-skill map changes. Most cases reset
	/// elapseTime, so the current rock phase restarts its timer; the speed skills also restore map
	/// pattern 0.
	/// </summary>
	public void EndSkill (int skillID)
	{
		player.SetActiveSkill (-1);
		
		
		switch (skillID)
		{
		case PlayerData.SKILL_SHIELD:
			break;
		case PlayerData.SKILL_HINT:
			elapseTime = 0;
			break;
		case PlayerData.SKILL_3D:
			map.SetExtraStopDuration (0);
			elapseTime = 0;
			map.SetFollowGem (false);
			break;
		case PlayerData.SKILL_SPEED:
			map.SetExtraStopDuration (0);
			elapseTime = 0;
			map.SetPatternID (0);
			break;
		case PlayerData.SKILL_SPEED2:
			map.SetExtraStopDuration (0);
			elapseTime = 0;
			map.SetPatternID (0);
			break;
		case PlayerData.SKILL_STOP:
			map.SetExtraStopDuration (0);
			elapseTime = 0;
			break;
		case PlayerData.SKILL_ICE:
			map.SetExtraStopDuration (0);
			// The theme tied to the slam count is reapplied to the map and its rocks, replacing
			// the one loaded for the ice skill.
			map.UpdateTheme (slamCount);
			map.UpdateRockTheme ();
			elapseTime = 0;
			break;
		case PlayerData.SKILL_REBIRTH:
			map.SetExtraStopDuration (0);
			elapseTime = 0;
			Util.d("extra 0");
			break;
		case PlayerData.SKILL_FLY:
			map.SetExtraStopDuration (0);
			elapseTime = 0;
			map.SetFollowGem (false);
			break;
		case PlayerData.SKILL_SLOW:
			elapseTime = 0;
			break;
		case PlayerData.SKILL_TRANS:
			elapseTime = 0;
			break;
		case PlayerData.SKILL_HAMMER:
			IngameUI.Instance.SetSkillEnable (false);
			elapseTime = 0;
			break;
		case PlayerData.SKILL_HULK:
			elapseTime = 0;
			break;
		case PlayerData.SKILL_SOCCER:
			IngameUI.Instance.SetSkillEnable (false);
			elapseTime = 0;
			break;
		case PlayerData.SKILL_ROBOT:
			IngameUI.Instance.SetSkillEnable (false);
			elapseTime = 0;
			break;
		}
	}
	
	/// <summary>
	/// Only the matching update runs each frame, so input handling depends on the screen state.
	/// </summary>
	void Update()
	{
		switch (state)
		{
		case STATE.ST_PLAY:
			UpdatePlay();
			break;
		case STATE.ST_TUTORIAL:
			UpdateTutorial ();
			break;
		case STATE.ST_TITLE:
			UpdateTitle();
			break;
		case STATE.ST_RESULT:
			UpdateResult();
			break;
		case STATE.ST_CREDIT:
			UpdateCredit();
			break;
		case STATE.ST_OPTION:
			UpdateOption();
			break;
		case STATE.ST_SHARE:
			UpdateShare ();
			break;
		}
	}
	
	void UpdateCamera (float x, float y)
	{
		Camera.main.transform.position = new Vector3 (x, y, Camera.main.transform.position.z);
	}
	
	/// <summary>
	/// gpsLoginState becomes 1 after a successful init and 2 after a failed one; at 2 init is not
	/// tried again. When init is skipped, isGooglePlayInited is set at once; otherwise it is set in
	/// the callbacks.
	/// </summary>
	void InitGooglePlay ()
	{
		if (GameConfig.useGA) {
			if (ServiceAPI.Instance && User.Instance.gpsLoginState != 2) {
				ServiceAPI.Instance.Init (() => {
					isGooglePlayInited = true;
					User.Instance.gpsLoginState = 1;
				}, () => {
					isGooglePlayInited = true;
					User.Instance.gpsLoginState = 2;
				});
			} else {
				isGooglePlayInited = true;
			}

		} else {
			isGooglePlayInited = true;
		}
	}

	/// <summary>
	/// The title waits while the service init is pending and gpsLoginState is still 0, and, when
	/// AndroidHub exists, until its billing setup reports done.
	/// </summary>
	bool IsTitleLoaded ()
	{
		if (!isGooglePlayInited && User.Instance.gpsLoginState == 0)
		{
			return false;
		}
		if (AndroidHub.Instance)
		{
			if (AndroidHub.Instance.IsBillDone ())
			{
				return true;
			}
			return false;
		}
		else
		{
			return true;
		}
	}

	bool isGooglePlayInited;
	bool touchToStartShow;
	/// <summary>
	/// Alpha moves by 0.1 every 0.05 s and reverses at 0 and 1, so one fade takes roughly half a
	/// second. The loop ends once the text is no longer active in the hierarchy.
	/// </summary>
	private IEnumerator blinkText (tk2dTextMesh textMesh)
	{
		float alpha = 1;
		float vel = 2.0f;
		while(textMesh.gameObject.activeInHierarchy)
		{
			alpha += 0.05f * vel;
			if (alpha >= 1.0f)
			{
				alpha = 1.0f;
				vel = -2.0f;
			}
			else if (alpha <= 0.0f)
			{
				alpha = 0.0f;
				vel = 2.0f;
			}
			
			textMesh.color = new Color(1,1,1, alpha);
			yield return new WaitForSeconds(0.05f);
		}
		yield return null;
	}


	/// <summary>
	/// Destroys any earlier interstitial before creating a new one, so each load uses a fresh ad
	/// object with one set of close and fail handlers.
	/// </summary>
	private void InitAds ()
	{
		Util.d("InitAds1");
		if (!IsShowAds ())
		{
			return;
		}
		Util.d("InitAds2");
		
		if (interstitial != null)
		{
			interstitial.Destroy ();
			interstitial = null;
		}
		interstitial = new InterstitialAd ("YOUR_ADMOB_INTERSTITIAL_AD_UNIT_ID");
		interstitial.AdClosed += OnAdsClosed;
		interstitial.AdFailedToLoad += OnAdsFailed;
	}

	private void InitSocial ()
	{
	}
	
	/// <summary>
	/// Ads wait until the player has made MIN_PLAY_COUNT_FOR_ADS runs in all, then come every
	/// ADS_SHOW_INTERVAL runs of this session; a rewarded video just watched skips one turn.
	/// </summary>
	private bool IsAdsTurn ()
	{
		if (isJustAdsWatch)
		{
			isJustAdsWatch = false;
			return false;
		}
		// With an interval of 3 the turn comes after runs 3, 6 and 9 of the session, because
		// EndPlay increments playCount before the result screen.
		return User.Instance.GetTotalPlayCount () >= GameConfig.MIN_PLAY_COUNT_FOR_ADS
			&& playCount % GameConfig.ADS_SHOW_INTERVAL == 0;
	}

	bool isAdsDirty = true;
	/// <summary>
	/// Called from ShowResult, so the ad loads while the result screen shows and OnPlayClick can
	/// show it. isAdsDirty stays false while an unshown ad is loaded, which prevents reloading it.
	/// </summary>
	private void LoadAds ()
	{
		isAdsShowRequested = false;
		if (!IsShowAds () || !IsAdsTurn ())
		{
			return;
		}
		if (!isAdsDirty)
		{
			return;
		}
		InitAds ();
		Util.d("LoadAds1");
		AdRequest request = new AdRequest.Builder().Build();
		
		interstitial.LoadAd(request);
		isAdsDirty = false;
		isPlayReady = false;
		Util.d("LoadAds2");

	}
	
	bool isAdsShowRequested;
	/// <summary>
	/// Returns false only when no interstitial exists. A loaded ad is shown and the next run waits
	/// for OnAdsClosed or OnAdsFailed; an ad that is not loaded sets isPlayReady, so the run starts
	/// without one.
	/// </summary>
	private bool ShowAds ()
	{
		if (interstitial == null)
		{
			return false;
		}
		if (interstitial.IsLoaded())
		{
			Util.d("ShowAds");
			interstitial.Show();
			isAdsDirty = true;
			isAdsShowRequested = true;
		}
		else
		{
			Util.d("SkipAds");
			isPlayReady = true;
		}
		return true;
	}
	
	public void OnAdsClosed(object sender, EventArgs args)
	{
		isPlayReady = true;
		isAdsShowRequested = false;
		Util.d("OnAdsClosed");
	}
	
	/// <summary>
	/// Unblocks the result screen only if a show was requested, and always marks the ad dirty so
	/// the next LoadAds tries again.
	/// </summary>
	public void OnAdsFailed(object sender, AdFailedToLoadEventArgs args)
	{
		if (isAdsShowRequested)
		{
			isPlayReady = true;
			isAdsShowRequested = false;
		}
		isAdsDirty = true;
	}

	/// <summary>
	/// Vibrates only when the vibration option is 1.
	/// </summary>
	public void Vibrate ()
	{
		if (Option.Instance.Get (OptionData.VIBRATION) == 1)
		{
			Handheld.Vibrate ();
		}
	}

	/// <summary>
	/// The prompt and its blink start once, on the first frame the title is loaded. A tap after
	/// loading resets the map and opens the tutorial; until then the camera pans right at two world
	/// units per second over the title rocks.
	/// </summary>
	void UpdateTitle()
	{
		bool inited = IsTitleLoaded ();
		if (inited)
		{
			if (!touchToStartShow)
			{
				titleLoadingText.text = "TOUCH TO START";
				StartCoroutine(blinkText(titleLoadingText));
				touchToStartShow = true;
				if (ServiceAPI.Instance)
				{
					ServiceAPI.Instance.UpdateWithCurrent ();
				}
			}
		}
		if (inited && Input.GetMouseButtonDown(0))
		{
			map.EndPlay ();
			ShowTutorial ();
		}
		else
		{
			//demo motion
			float x = Camera.main.transform.position.x + Time.deltaTime * 2.0f;
			float y = Camera.main.transform.position.y;
			UpdateCamera (x, y);
			map.UpdateTitleRocks ();
		}
	}

	/// <summary>
	/// GetMouseButtonDown is true only on the frame of the press, and the title tap changes state
	/// on that frame, so starting play needs a second tap.
	/// </summary>
	void UpdateTutorial ()
	{
		if (Input.GetMouseButtonDown (0))
		{
			StartPlay ();
		}
	}
	
	void UpdateCredit()
	{
		if (Input.GetKeyDown (KeyCode.Escape))
		{
			ShowResult (false);
		}
	}
	
	void UpdateOption()
	{
		if (Input.GetKeyDown (KeyCode.Escape))
		{
			ShowResult (false);
		}
	}
	
	/// <summary>
	/// Escape first closes an open popup, then the buy popup, and only then asks to quit. The
	/// isPlayReady check runs every frame regardless of Escape.
	/// </summary>
	void UpdateResult()
	{
		if (Input.GetKeyDown (KeyCode.Escape))
		{
			if (popup.IsOpen ())
			{
				popup.NoClicked();
				return;
			}
			else if (ResultMenu.Instance.IsBuyPopupOpen ())
			{
				ResultMenu.Instance.CloseBuyPopup ();
				return;
			}
			else
			{
				popup.ShowPopup (Lang.QUIT_GAME, () => {
					Application.Quit ();
				}, null);
			}
		}
		
		if (isPlayReady)
		{
			isPlayReady = false;
			StartPlay ();
		}
	}
	
	void UpdateShare()
	{
		if (Input.GetKeyDown (KeyCode.Escape))
		{
			SocialShare.Instance.OnResumeClick();
		}
	}
	
	/// <summary>
	/// Escape handling comes first, and a paused game returns before any timing, so elapseTime and
	/// skills freeze. After the phase update the camera follows the living player two units ahead,
	/// at half the view height above map.baseY.
	/// </summary>
	void UpdatePlay()
	{
		if (popup.IsOpen() && Input.GetKeyDown (KeyCode.Escape)) 
		{
			popup.NoClicked ();
			return ;
		}
		if (isPaused)
		{
			if (Input.GetKeyDown (KeyCode.Escape))
			{
				IngameUI.Instance.OnResumeClick ();
			}
			return ;
		}
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			IngameUI.Instance.OnPauseClick();
			return ;
		}
		float deltaTime = Time.deltaTime;
		elapseTime += deltaTime;
		UpdateSkill ();
		switch (playState)
		{
		case PLAY_STATE.ST_UP_STOP:
			UpdateInStop (deltaTime);
			break;

		case PLAY_STATE.ST_DOWN_PREPARE:
			UpdateInDownPrepare (deltaTime);
			break;

		case PLAY_STATE.ST_DOWN:
			UpdateInDown (deltaTime);
			break;

		case PLAY_STATE.ST_DOWN_STOP:
			UpdateInDownStop (deltaTime);
			break;

		case PLAY_STATE.ST_UP:
			UpdateInUp (deltaTime);
			break;
		case PLAY_STATE.ST_HOLD:
			break;

		}
		if(!player.IsDead())
		{
			float x = player.gameObject.transform.position.x + 2.0f;
			UpdateCamera (x, VIEW_HEIGHT / 2 + map.baseY);
		}
		// distance keeps the truncated maximum, so moving back never lowers it; an x of 12.7
		// records 12.
		float playerX = player.GetX ();
		if (distance < playerX)
		{
			distance = (int) playerX;
		}
		map.UpdateMap();
		IngameUI.Instance.UpdateUI ();
		player.UpdatePlayer ();
	}
	
	void Clear()
	{
	}
	
	
	/// <summary>
	/// Activates the title and world panels together so the demo rocks show behind the title.
	/// </summary>
	void ShowTitle()
	{
		state = STATE.ST_TITLE;
		titlePanel.SetActive(true);
		worldPanel.SetActive(true);
		uiPanel.SetActive(false);
		resultPanel.SetActive(false);
		creditPanel.SetActive(false);
		optionPanel.SetActive(false);

		sharePanel.SetActive (false);
	}
	
	/// <summary>
	/// The result panel slides up by VIEW_HEIGHT while the option panel rises from -VIEW_HEIGHT to
	/// 0, both over 0.5 s; touches stay blocked until _ShowOption hides the result panel.
	/// </summary>
	void ShowOption()
	{
		state = STATE.ST_OPTION;
		
		titlePanel.SetActive(false);
		uiPanel.SetActive(false);
		creditPanel.SetActive(false);
		optionPanel.SetActive(true);
		resultPanel.transform.DOMoveY (GameController.VIEW_HEIGHT, 0.5f).OnComplete (_ShowOption);
		optionPanel.transform.position = new Vector3(0, -GameController.VIEW_HEIGHT, 0);
		optionPanel.transform.DOMoveY (0, 0.5f);
		
		touchAllowed = false;
	}

	void _ShowOption ()
	{
		resultPanel.SetActive (false);
		touchAllowed = true;
	}

	/// <summary>
	/// Same slide as ShowOption but for the credit panel, guarded against a repeated call.
	/// </summary>
	void ShowCredit()
	{
		if(state == STATE.ST_CREDIT)
		{
			return;
		}
		state = STATE.ST_CREDIT;
		
		titlePanel.SetActive(false);
		uiPanel.SetActive(false);
		creditPanel.SetActive(true);
		optionPanel.SetActive(false);

		resultPanel.transform.DOMoveY (GameController.VIEW_HEIGHT, 0.5f).OnComplete (_ShowCredit);
		
		creditPanel.transform.position = new Vector3(0, -GameController.VIEW_HEIGHT, 0);
		creditPanel.transform.DOMoveY (0, 0.5f);
		touchAllowed = false;
	}
	
	void _ShowCredit ()
	{
		resultPanel.SetActive (false);
		touchAllowed = true;
	}
	
	void _ShowResultPanel ()
	{
		creditPanel.SetActive (false);
		optionPanel.SetActive (false);
		touchAllowed = true;
	}
	
	/// <summary>
	/// From credit or option the panels slide back and ResultMenu is told the result is not from
	/// play; from any other state the panels switch at once, ResultMenu receives fromPlay and an ad
	/// is loaded. Every branch clears isPlayReady, so a stale request cannot start a run.
	/// </summary>
	public void ShowResult(bool fromPlay)
	{
		if(state == STATE.ST_RESULT)
		{
			return;
		}
		darkPanel.SetActive (true);
		if(state == STATE.ST_CREDIT)
		{
			state = STATE.ST_RESULT;
			
			titlePanel.SetActive(false);
			uiPanel.SetActive(false);
			resultPanel.SetActive(true);
			optionPanel.SetActive(false);
			worldPanel.SetActive (true);
			ResultMenu.Instance.ShowResult (false);
			resultPanel.transform.DOMoveY (0, 0.5f).OnComplete (_ShowResultPanel);
			creditPanel.transform.DOMoveY (-GameController.VIEW_HEIGHT, 0.5f);
		}
		else if (state == STATE.ST_OPTION)
		{
			state = STATE.ST_RESULT;
			
			titlePanel.SetActive(false);
			uiPanel.SetActive(false);
			resultPanel.SetActive(true);
			creditPanel.SetActive (false);
			resultPanel.transform.DOMoveY (0, 0.5f).OnComplete (_ShowResultPanel);
			optionPanel.transform.DOMoveY (-GameController.VIEW_HEIGHT, 0.5f);
			
		}
		else
		{
		state = STATE.ST_RESULT;
		
		titlePanel.SetActive(false);
		uiPanel.SetActive(false);
		resultPanel.SetActive(true);
		creditPanel.SetActive(false);
		optionPanel.SetActive(false);
		sharePanel.SetActive (false);
			ResultMenu.Instance.ShowResult (fromPlay);
		LoadAds ();
		}
		isPlayReady = false;
	}
	
	/// <summary>
	/// Only switches panels; the caller sets the state.
	/// </summary>
	private void ShowWorld()
	{
		titlePanel.SetActive(false);
		worldPanel.SetActive (true);
		uiPanel.SetActive(true);
		resultPanel.SetActive(false);
		creditPanel.SetActive(false);
		optionPanel.SetActive(false);
		darkPanel.SetActive (false);
		tutorialPanel.SetActive (false);
		sharePanel.SetActive (false);
	}

	/// <summary>
	/// The in-game UI is hidden at once, and the share view opens only after the map fade
	/// completes.
	/// </summary>
	private void ShowShare ()
	{
		if (state == STATE.ST_SHARE)
		{
			return;
		}
		state = STATE.ST_SHARE;
		uiPanel.SetActive (false);
		map.Fade (true, () => {
			SocialShare.Instance.Show ();
		});
	}

	/// <summary>
	/// Hides the world panel and marks the tutorial as seen, so later OnPlayClick calls skip it.
	/// </summary>
	private void ShowTutorial ()
	{
		if(state == STATE.ST_TUTORIAL)
		{
			return;
		}

		state = STATE.ST_TUTORIAL;
			titlePanel.SetActive(false);
			uiPanel.SetActive(false);
			resultPanel.SetActive(false);
			creditPanel.SetActive(false);
			optionPanel.SetActive(false);
			worldPanel.SetActive (false);
			tutorialPanel.SetActive (true);
			tutorialLoadingText.text = "TOUCH TO START";
			StartCoroutine(blinkText(tutorialLoadingText));
		isTutorialScreenDone = true;
	
	}

	/// <summary>
	/// Sets the time scale to 0 or 1, which also stops Time.deltaTime-driven play. Music is touched
	/// only when sound is on: the position is saved on pause and restored on resume, and a saved
	/// position of 0 or the -1 marker skips the resume.
	/// </summary>
	public void Pause (bool isPaused)
	{
		this.isPaused = isPaused;
		Time.timeScale = isPaused ? 0 : 1;
		if (Option.Instance.Get (OptionData.SOUND) == 1)
		{
			if (isPaused)
			{
				bgAudioSource1.Pause ();
				bg1Time = bgAudioSource1.time;
			}
			else
			{
				if (bg1Time > 0)
				{
					bgAudioSource1.time = bg1Time;
					bgAudioSource1.Play ();
					bg1Time = -1.0f;
				}
			}
		}
	}
	
	public void OnCreditBackClick()
	{
		if (!touchAllowed)
		{
			return ;
		}
		PlaySound (AudioManager.Instance.select);
		ShowResult(false);
	}
	
	public void OnOptionBackClick()
	{
		if (!touchAllowed)
		{
			return ;
		}
		PlaySound (AudioManager.Instance.select);
		ShowResult(false);
	}
	
	/// <summary>
	/// Turning sound on starts the music if it is idle; the listener volume then mutes or unmutes
	/// every source.
	/// </summary>
	public void OnSoundClick()
	{
		if (!touchAllowed)
		{
			return ;
		}
		PlaySound (AudioManager.Instance.select);
		bool isSoundOn = Option.Instance.Get (OptionData.SOUND) == 1;
		isSoundOn = !isSoundOn;
		if (isSoundOn && !bgAudioSource1.isPlaying)
		{
			bgAudioSource1.Play ();
		}
		Option.Instance.Set (OptionData.SOUND, isSoundOn ? 1 : 0);
		soundSprite.SetSprite (isSoundOn ? "result_sound_on" : "result_sound_off");
		AudioListener.volume = isSoundOn ? 1 : 0;
	}
	
	public void OnVibrationClick()
	{
		if (!touchAllowed)
		{
			return ;
		}
		PlaySound (AudioManager.Instance.select);
		bool isVibrationOn = Option.Instance.Get (OptionData.VIBRATION) == 1;
		isVibrationOn = !isVibrationOn;
		Option.Instance.Set (OptionData.VIBRATION, isVibrationOn ? 1 : 0);
		vibrationSprite.SetSprite (isVibrationOn ? "result_vibe_on" : "result_vibe_off");
	}

	/// <summary>
	/// Cycles the language option between 0 and 1, reloads the strings and refreshes the option
	/// labels.
	/// </summary>
	public void OnLanguageClick ()
	{
		if (!touchAllowed)
		{
			return ;
		}
		PlaySound (AudioManager.Instance.select);
		int lang = Option.Instance.Get (OptionData.LANG);
		lang = (lang + 1) % 2;
		Util.d("Lang" + lang);
		Option.Instance.Set (OptionData.LANG, lang);
		Lang.Instance.Load ();
		UpdateLang ();
	}

	/// <summary>
	/// Updates the back buttons, language labels and restore button, then the result menu.
	/// </summary>
	private void UpdateLang ()
	{
		creditBackButtonObject.GetComponent<tk2dSprite>().SetSprite(Lang.Instance.GetResource("result_05"));
		optionBackButtonObject.GetComponent<tk2dSprite>().SetSprite(Lang.Instance.GetResource("result_05"));
		langObject.GetComponent<tk2dTextMesh>().text = Lang.Instance.Get(Lang.LANGUAGE);
		langButtonObject.GetComponent<tk2dTextMesh>().text = Lang.Instance.Get(Lang.LANGUAGE_VAL);
		restoreButtonObject.GetComponent<tk2dSprite>().SetSprite(Lang.Instance.GetResource("restore"));
		ResultMenu.Instance.UpdateLang ();
	}
	
	/// <summary>
	/// After the fade the tutorial is shown if it has not been seen; otherwise the run starts
	/// through isPlayReady, at once or after an ad. ShowAds sets isPlayReady itself when no ad is
	/// loaded.
	/// </summary>
	public void OnPlayClick()
	{
		if (!touchAllowed)
		{
			return ;
		}
		PlaySound (AudioManager.Instance.select);

		map.Fade(true, () => {
			if (isTutorialScreenDone)
			{
				if (IsShowAds() && IsAdsTurn ())
				{
					bool adsShown = ShowAds();
					if (!adsShown)
					{
						isPlayReady = true;
					}
				}
				else
				{
					isPlayReady = true;
				}
			}
			else
			{
				ShowTutorial ();
			}
		});
	}
	
	public void OnOptionClick()
	{
		if (!touchAllowed)
		{
			return ;
		}
		PlaySound (AudioManager.Instance.select);
		ShowOption();
	}
	
	public void OnCreditClick()
	{
		if (!touchAllowed)
		{
			return ;
		}
		PlaySound (AudioManager.Instance.select);
		ShowCredit();
	}
	
	public void OnGooglePlayButton()
	{
		if (ServiceAPI.Instance)
		{
			PlaySound (AudioManager.Instance.select);
			ServiceAPI.Instance.OnGooglePlayButton ();
		}
	}
	
	public void OnLeaderboardButton()
	{
		if (ServiceAPI.Instance)
		{
			PlaySound (AudioManager.Instance.select);
			ServiceAPI.Instance.OnLeaderboardButton ();
		}
	}
	
	public void OnAchievementButton()
	{
		if (ServiceAPI.Instance)
		{
			PlaySound (AudioManager.Instance.select);
			ServiceAPI.Instance.OnAchievementButton ();
		}
	}
	
	/// <summary>
	/// Saved as the last player, so LoadOption restores it; the new character takes effect at the
	/// next StartPlay.
	/// </summary>
	public void SetPlayerID(int id)
	{
		Util.d("SetPlayerID " + id);
		playerID = id;
		Option.Instance.Set (OptionData.LAST_PLAYER, id);
	}
	
	/// <summary>
	/// Uses the second audio source's PlayOneShot, so effects can overlap without stopping the
	/// music on the first source.
	/// </summary>
	public void PlaySound (AudioClip clip, float volumeScale = 1.0f)
	{
		if (Option.Instance.Get(OptionData.SOUND) == 1)
		{
			bgAudioSource2.PlayOneShot (clip, volumeScale);
		}
	}
	
	/// <summary>
	/// Adds to the running count for one character; StartPlay and QuitPlay reset all counts.
	/// </summary>
	public void AddGem (int id, int cnt)
	{
		gemCounts [id] += cnt;
	}
	
	/// <summary>
	/// Saves options and user data and flushes PlayerPrefs before AndroidHub is released.
	/// </summary>
	private void OnApplicationQuit()
	{
		Option.Instance.Save ();
		User.Instance.SaveData ();
		PlayerPrefs.Save ();
		if (AndroidHub.Instance)
		{
			AndroidHub.Instance.Release ();
		}
	}
	
	/// <summary>
	/// Backgrounding the app during unpaused play goes through the in-game pause button handler, so
	/// the pause UI and Pause(true) stay in step.
	/// </summary>
	void OnApplicationPause(bool pauseStatus)
	{
		Util.d("OnApplicationPause " + pauseStatus);
		if (state == STATE.ST_PLAY && !isPaused)
		{
			IngameUI.Instance.OnPauseClick ();
		}
	}

	/// <summary>
	/// Ads are on only when the game config enables them and the user has not removed them by
	/// purchase.
	/// </summary>
	bool IsShowAds ()
	{
		return GameConfig.SHOW_ADS && !User.Instance.IsAdsRemoved ();
	}
	
	private void TestShowAds ()
	{
		if (IsShowAds ())
		{
			ShowAds ();
		}
	}

	public void ExitOnError (string msg)
	{
		Util.d("ExitOnError: " + msg);
		Application.Quit();
	}
	
	/// <summary>
	/// Logs the store address through Util.LogEvent before opening it; the next two handlers do the
	/// same.
	/// </summary>
	public void OnTapSpaceButton ()
	{
		string url = "market://details?id=com.example.game.tapspace";
		Util.LogEvent(string.Format("url {0}", url));
		Application.OpenURL (url);
	}
	
	public void OnTemplarButton ()
	{
		string url = "market://details?id=com.example.knight";
		Util.LogEvent(string.Format("url {0}", url));
		Application.OpenURL (url);
	}
	
	public void OnImgButton ()
	{
		string url = "http://studio.example";
		Util.LogEvent(string.Format("url {0}", url));
		Application.OpenURL (url);
	}
	
	/// <summary>
	/// Does nothing when AndroidHub is absent.
	/// </summary>
	public void OnNoAdsClick ()
	{
		if (AndroidHub.Instance)
		{
			AndroidHub.Instance.TryBuy ("item_no_ads");
		}
	}

	/// <summary>
	/// Hides the no-ads button once ads are removed.
	/// </summary>
	public void UpdateWithAdsOption ()
	{
		noAdsButtonObject.SetActive (!User.Instance.IsAdsRemoved ());
	}
	
	public void OnRestoreClick ()
	{
		if (AndroidHub.Instance)
		{
			AndroidHub.Instance.RestoreCompletedTransactions ();
		}
	}

	/// <summary>
	/// Captures only while isScreenShotDirty is set, so repeated crashes without a new skill reuse
	/// the last shot.
	/// </summary>
	public void CheckCapture ()
	{
		if (isScreenShotDirty)
		{
			DoCapture ();
		}
	}

	/// <summary>
	/// Called by name through Invoke from StartSkill as well as directly.
	/// </summary>
	public void DoCapture ()
	{
		StartCoroutine (TakeScreenShot ());
	}
	
	public void DoCapture1 ()
	{
	}
	
	/// <summary>
	/// Waits for the end of the frame, then renders the main camera into rt and reads the clip from
	/// it. The target and active textures are reset to null afterwards so the camera renders to the
	/// screen again.
	/// </summary>
	public IEnumerator TakeScreenShot ()
	{
		yield return new WaitForEndOfFrame();
		int resWidth = Screen.width;
		int resHeight = Screen.height;
		
		int clipWidth = Screen.height * 2 / 3;
		int clipHeight = clipWidth;
		// The clip is a square whose side is two thirds of the screen height, centred one world
		// unit above the hero; on a 1280x800 screen the side is 533 px. It is clamped to stay
		// inside the screen.
		Vector3 heroPos = Camera.main.WorldToScreenPoint(Hero.Instance.transform.position + new Vector3(0, 1.0f, 0));
		int clipX = (int)(heroPos.x - clipWidth / 2);
		int clipY = (int)(heroPos.y - clipHeight / 2);
		// With a 533 px clip and the hero at screen x 100, clipX is 100 - 266 = -166 and clamps to
		// 0; clipY is clamped the same way by hand.
		if (clipY < 0)
		{
			clipY = 0;
		}
		if (clipY > resHeight - clipHeight)
		{
			clipY = resHeight - clipHeight;
		}
		clipX = Mathf.Clamp(clipX, 0, resWidth - clipWidth);
		Camera.main.targetTexture = rt;
		Camera.main.Render ();
		RenderTexture.active = rt;
		screenShot.ReadPixels (new Rect(clipX, clipY, clipWidth, clipHeight), 0, 0);
		Camera.main.targetTexture = null;
		RenderTexture.active = null;

		
		Util.d("TakeScreenShot");

		isScreenShotDirty = false;
		isScreenShotTaken = true;
	}

	/// <summary>
	/// Encodes the last captured clip to PNG and writes it under Snapshots in the persistent data
	/// path.
	/// </summary>
	public void SaveScreenShot ()
	{
		if (screenShot == null)
			return;
		
		byte[] bytes = screenShot.EncodeToPNG();
		string filename = fileName(screenShot.width, screenShot.height);
		string path = Application.persistentDataPath + "/Snapshots/" + filename;
		Util.d("screen shot!! " + path);
		System.IO.File.WriteAllBytes(path, bytes);
	}

	/// <summary>
	/// Names the file from the image size and the local time to the second, for example
	/// screen_533x533_ followed by the timestamp.
	/// </summary>
	private string fileName(int width, int height) {
		return string.Format("screen_{0}x{1}_{2}.png",
		                     width, height,
		                     System.DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss"));
	}
	
}
