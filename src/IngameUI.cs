/*
 * Runs the in-game HUD. Awake caches components and builds the skill cooldown gauges, and Start
 * takes the UI camera from GameController. InitPlay resets the HUD for each run, and UpdateUI
 * refreshes the distance text, the arrow, the gauges and the skill background from GameController
 * and Hero. CheckMoveControl turns touches into the public button flags and needs the camera set
 * in Start first. The pause handlers swap the controls for the pause panel.
 */
using UnityEngine;

public class IngameUI : MonoBehaviour {
	/// <summary>
	/// Assigned in Awake, so other scripts can use it only after this object has awoken.
	/// </summary>
	public static IngameUI Instance;
	
	public GameObject pausePanel;
	public GameObject rightArrow;
	
	public GameObject leftButton;
	public GameObject rightButton;
	public GameObject jumpButton;
	public GameObject skillButton;
	
	/// <summary>
	/// Pressed buttons are drawn 10% larger in x and y; released ones go back to normalVec.
	/// </summary>
	private Vector3 scaledVec = new Vector3(1.1f, 1.1f, 1f);
	private Vector3 normalVec = new Vector3(1f, 1f, 1f);
	
	public GameObject skillObject;
	public GameObject meterObject;
	public GameObject mObject;
	
	public GameObject pauseButtonObject;
	public GameObject menuButtonObject;
	public GameObject resumeButtonObject;
	
	public GameObject skillCoolPrefabObject;
	public GameObject skillBackObject;
	
	private GameObject pauseBG;
	
	private tk2dTextMesh meterText;
	
	private tk2dSprite skillSprite;
	
	private tk2dSpriteAnimator skillBackAnim;
	private tk2dSpriteAnimationClip skillActiveClip;
	private tk2dSpriteAnimationClip skillInactiveClip;
	
	private Camera uiCamera;
	
	/// <summary>
	/// These flags are cleared and recomputed on every CheckMoveControl call, so they stay false
	/// until the first call.
	/// </summary>
	[HideInInspector]
	public bool isLeft;
	[HideInInspector]
	public bool isRight;
	[HideInInspector]
	public bool isJump;
	[HideInInspector]
	public bool isSkill;
	
	private tk2dSprite[] coolGauges;
	
	private bool isSkillEnable = false;
	
	/// <summary>
	/// Fixed number of gauge sprites created in Awake; GetMaxCoolCount decides how many are shown.
	/// </summary>
	private int maxSkillCount = 10;
	
	void Awake() {
		Instance = this;
		
		// Child of the pause panel whose texture Pause replaces on each pause.
		pauseBG = pausePanel.transform.Find("pauseBG").gameObject;
		
		meterText = meterObject.gameObject.GetComponent<tk2dTextMesh>();
		
		skillSprite = skillObject.gameObject.GetComponent<tk2dSprite>();
		
		skillBackAnim = skillBackObject.gameObject.GetComponent<tk2dSpriteAnimator>();
		skillActiveClip = skillBackAnim.GetClipByName("skillActiveClip");
		skillInactiveClip = skillBackAnim.GetClipByName("skillInactiveClip");
		
		rightArrow.animation.wrapMode = WrapMode.Loop;
		
		pausePanel.SetActive(false);
		
		// skill cooltime gauge init
		coolGauges = new tk2dSprite[maxSkillCount];
		// Gauges are children of skillObject and move with it; each sits at local x = 0.4 + i *
		// 0.13, so i = 3 gives 0.79.
		for(int i = 0; i  < maxSkillCount; i++) {
			var obj = (GameObject)Instantiate(skillCoolPrefabObject);
			obj.transform.parent = skillObject.transform;
			obj.transform.localPosition = new Vector3(0.4f + i * 0.13f, 0.0f, 0.0f);
			coolGauges[i] = obj.GetComponent<tk2dSprite>();
		}
	}
	
	// Use this for initialization
	void Start () {
		// Converts touch positions in CheckMoveControl, which therefore must not run before Start.
		uiCamera = GameController.Instance.transform.Find("UICamera").gameObject.GetComponent<Camera>();
	}
	
	public void SetSkillEnable(bool enable) {
		isSkillEnable = enable;
		skillButton.SetActive(isSkillEnable);
	}
	
	public void InitPlay(PlayerData data) {
		int skillId = data.GetSkillID();
		var skillName = PlayerData.GetSkillSprite(skillId);
		if(skillName != null) {
			skillSprite.SetSprite(skillName);
		}
		// Each run starts on the inactive background; UpdateUI switches it while a skill is
		// active.
		skillBackAnim.Play(skillInactiveClip);
		
		// Only the first GetMaxCoolCount gauges are shown; with 4, indices 0 to 3 are active and 4
		// to 9 hidden.
		for(int i = 0; i  < maxSkillCount; i++) {
			if(i < GameController.Instance.GetMaxCoolCount()) {
				coolGauges[i].gameObject.SetActive(true);
			} else {
				coolGauges[i].gameObject.SetActive(false);
			}
		}
		
		// The skill button stays hidden until SetSkillEnable(true).
		isSkillEnable = false;
		skillButton.SetActive(isSkillEnable);
	}
	
	public void UpdateUI () {
		meterText.text = string.Format("{0}", GameController.Instance.GetDistance());
		
		var state = GameController.Instance.GetPlayState();
		// The arrow is updated only in these two states; in other states it keeps its last
		// visibility.
		if(state == GameController.PLAY_STATE.ST_UP_STOP || state == GameController.PLAY_STATE.ST_DOWN_PREPARE) {
			rightArrow.SetActive(Map.Instance.IsHoleOut());
		}
		
		// skill cooltime
		var maxCount = GameController.Instance.GetMaxCoolCount();
		var coolCount = GameController.Instance.GetCoolCount();
		
		// The first coolCount gauges get the _0 sprite and the rest up to maxCount get _1; with
		// max 5 and count 2, gauges 0 and 1 get _0 and 2 to 4 get _1.
		for(int i = 0; i < maxCount; i++) {
			if(i < coolCount) {
				coolGauges[i].SetSprite("ui_skill_cooltime_0");
			} else {
				coolGauges[i].SetSprite("ui_skill_cooltime_1");
			}
		}
		
		// A clip is played only when it differs from the current one, so the animation is not
		// restarted on every update.
		if(Hero.Instance.GetActiveSkill() == -1) {
			if(skillBackAnim.CurrentClip != skillInactiveClip) {
				skillBackAnim.Play(skillInactiveClip);
			}
		} else {
			if(skillBackAnim.CurrentClip != skillActiveClip) {
				skillBackAnim.Play(skillActiveClip);
			}
		}
	}
	
	public void CheckMoveControl() {
		int i = 0;
		
		// Touches hit a button within a radius of range world units; squared distances are
		// compared, so no square root is needed.
		var range = 1f;
		var distX = 0f;
		var distY = 0f;
		
		isRight = false;
		isLeft = false;
		isJump = false;
		isSkill = false;
		
		// Ended touches are skipped; touches in every other phase count as held.
		for(; i < Input.touchCount; i++) {
			Touch touch = Input.GetTouch(i);
			if(touch.phase == TouchPhase.Ended) {
				continue;
			}
			var pos = uiCamera.ScreenToWorldPoint(touch.position);
			
			distX = leftButton.transform.position.x - pos.x;
			distY = leftButton.transform.position.y - pos.y;
			
			// Left and right exclude each other; when fingers are on both, the touch processed
			// last wins.
			if(distX * distX + distY * distY <= range * range) {
				isLeft = true;
				isRight = false;
			}
			
			distX = rightButton.transform.position.x - pos.x;
			distY = rightButton.transform.position.y - pos.y;
			
			if(distX * distX + distY * distY <= range * range) {
				isLeft = false;
				isRight = true;
			}
			if(isSkillEnable) {
				distX = skillButton.transform.position.x - pos.x;
				distY = skillButton.transform.position.y - pos.y;
				
				if(distX * distX + distY * distY <= range * range * 1f) {
					isSkill = true;
				}
			}
			distX = jumpButton.transform.position.x - pos.x;
			distY = jumpButton.transform.position.y - pos.y;
			
			// With the skill disabled the squared radius is multiplied by 9, so the jump radius
			// grows from 1 to 3; a touch 2 units away counts as a jump only then.
			if(distX * distX + distY * distY <= range * range * (isSkillEnable ? 1f : 3f  * 3f)) {
				isJump = true;
			}
		}
		
		if(isRight) {
			rightButton.transform.localScale = scaledVec;
		} else {
			rightButton.transform.localScale = normalVec;
		}
		
		if(isLeft) {
			leftButton.transform.localScale = scaledVec;
		} else {
			leftButton.transform.localScale = normalVec;
		}
		
		if(isJump) {
			jumpButton.transform.localScale = scaledVec;
		} else {
			jumpButton.transform.localScale = normalVec;
		}
		
		if(isSkill) {
			skillButton.transform.localScale = scaledVec;
		} else {
			skillButton.transform.localScale = normalVec;
		}
	}
	
	
	#region Pause relative
	public void OnPauseClick() {
		Pause(true);
	}
	
	public void OnResumeClick() {
		Pause(false);
	}
	
	public void OnMenuClick() {
		// popup here
		GameController.Instance.popup.ShowPopup(Lang.QUIT_PLAY, delegate() {
			Pause(false);
			GameController.Instance.popup.ClosePopup();
			GameController.Instance.QuitPlay();
		}, null);
	}
	
	/// <summary>
	/// Pauses or resumes GameController and swaps the control buttons and HUD for the pause panel.
	/// The skill button is not toggled here.
	/// </summary>
	private void Pause(bool isPaused) {
		GameController.Instance.Pause(isPaused);
		
		pausePanel.SetActive(isPaused);
		
		jumpButton.SetActive(!isPaused);
		leftButton.SetActive(!isPaused);
		rightButton.SetActive(!isPaused);
		
		mObject.SetActive(!isPaused);
		meterObject.SetActive(!isPaused);
		skillObject.SetActive(!isPaused);
		
		if(isPaused) {
			rightArrow.SetActive(false);
			// The background texture and the two localized button labels are set again on every
			// pause.
			pauseBG.renderer.material.mainTexture = Rock.GetTexture();
			
			menuButtonObject.GetComponent<tk2dSprite>().SetSprite(Lang.Instance.GetResource("ui_menu"));
			resumeButtonObject.GetComponent<tk2dSprite>().SetSprite(Lang.Instance.GetResource("ui_resume"));
		}
	}
	
	#endregion
}
