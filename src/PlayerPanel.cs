/*
 * Builds the character selection screen from two pages of eight buttons placed one screen width
 * apart. PlayerPanel creates the buttons once and selects the current player. It slides between
 * pages with a tween while touch is blocked. Each PlayerButton shows an animated character if its
 * level is at least 1, a locked sprite otherwise, or a question mark when no character fills the
 * slot. After a play, each button counts up the gems that character gained. Clicks go to
 * PlayerPanel.UpdateSelection, which sets the game's player only for unlocked characters.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
public class PlayerButton : MonoBehaviour {
	public GameObject platformPrefab;
	public GameObject gemPrefab;
	public GameObject gemCountPrefab;
	public GameObject playerPrefab;
	public GameObject lockedPrefab;
	public GameObject infoPrefab;
	public GameObject newPrefab;
	public GameObject gemEffectPrefab;
	public GameObject qmarkPrefab;
	public GameObject ballPrefab;
	private PlayerData charData;
	private tk2dSprite playerSprite;
	private tk2dSprite platformSprite;
	private tk2dSprite lockedPlayer;
	private tk2dSpriteAnimator gemAnim;
	private tk2dTextMesh gemCountText;
	private tk2dSpriteAnimator anim;
	private tk2dSpriteAnimator gemEffectAnim;
	private bool isSelected;
	private int curCount;
	/// <summary>
	/// Caches components of the child objects. SetData and SetDummy both depend on these
	/// references.
	/// </summary>
	void Awake()
	{
		this.playerSprite = this.playerPrefab.GetComponent<tk2dSprite>();
		this.anim = this.playerPrefab.GetComponent<tk2dSpriteAnimator>();
		this.platformSprite = this.platformPrefab.GetComponent<tk2dSprite>();
		this.gemAnim = this.gemPrefab.GetComponent<tk2dSpriteAnimator>();
		this.gemEffectAnim = this.gemEffectPrefab.GetComponent<tk2dSpriteAnimator>();
		this.gemCountText = this.gemCountPrefab.GetComponent<tk2dTextMesh>();
		this.lockedPlayer = this.lockedPrefab.GetComponent<tk2dSprite>();
	}
	/// <summary>
	/// -1 marks a dummy slot, and UpdatePlayerButtons skips gem display for it.
	/// </summary>
	public int GetID()
	{
		if(this.charData == null)
			return -1;
		return this.charData.GetID();
	}
	/// <summary>
	/// Makes the slot an empty placeholder. A null charData makes GetID return -1 and makes OnClick
	/// and SetSelected do nothing. The locked sprite ends inactive, and the question mark is left
	/// shown.
	/// </summary>
	public void SetDummy()
	{
		this.charData = null;
		this.anim.gameObject.SetActive(false);
		this.lockedPlayer.gameObject.SetActive(true);
        this.qmarkPrefab.SetActive(true);
        this.lockedPlayer.gameObject.SetActive(false);
		this.gemAnim.gameObject.SetActive(false);
		this.gemCountText.gameObject.SetActive(false);
		this.gemEffectAnim.gameObject.SetActive(false);
		this.platformSprite.SetSprite("result_prop_01");
		this.infoPrefab.SetActive(false);
		this.newPrefab.SetActive(false);
        this.ballPrefab.SetActive(false);
    }
	/// <summary>
	/// Level 1 or more loads the animation library named by animId and plays stayClip, stopped
	/// unless the slot is selected. Otherwise it shows the locked sprite with a two-digit id, so id
	/// 3 gives result_char_03_0. Gem displays are hidden and curCount returns to 0.
	/// </summary>
	public void SetData(int id)
	{
		this.charData = PlayerManager.Instance.GetDataByID(id);
		Bounds b = this.playerSprite.CurrentSprite.GetBounds();
		bool isEnabled = User.Instance.GetPlayerLevel(id)>=1;
		this.qmarkPrefab.SetActive(false);
		if(isEnabled) {
			this.anim.gameObject.SetActive(true);
			this.platformSprite.gameObject.SetActive(true);
			this.lockedPlayer.gameObject.SetActive(false);
			string clip = string.Format("char{0}Animation", this.charData.animId);
			this.anim.Library = Resources.Load(clip, typeof(tk2dSpriteAnimation)) as tk2dSpriteAnimation;
			this.anim.Play("stayClip");
			if(!this.isSelected)
				this.anim.Stop();
			this.platformSprite.SetSprite("result_prop_00");
		} else {
			this.anim.gameObject.SetActive(false);
			this.platformSprite.gameObject.SetActive(false);
			this.lockedPlayer.gameObject.SetActive(true);
			lockedPlayer.SetSprite(string.Format("result_char_{0:D2}_0", id));
			this.infoPrefab.SetActive(false);
		}
		if(User.Instance.IsUpgradable(id))
			this.newPrefab.SetActive(true);
		else
			this.newPrefab.SetActive(false);
		this.gemAnim.gameObject.SetActive(false);
		this.gemCountText.gameObject.SetActive(false);
		this.gemEffectAnim.gameObject.SetActive(false);
		if(id == 14) {
            this.ballPrefab.SetActive(true);
        } else {
            this.ballPrefab.SetActive(false);
        }
        this.curCount = 0;
	}
	/// <summary>
	/// Re-runs SetData for the same character so that level or upgrade changes show. Dummy slots
	/// stay as they are.
	/// </summary>
	public void UpdateData()
	{
		if(this.charData != null)
			this.SetData(this.charData.GetID());
	}
	/// <summary>
	/// Only a visible, unlocked character animates and shows its info when selected. Deselecting
	/// resets the animation to its first frame.
	/// </summary>
	public void SetSelected(bool selected) {
		if(this.charData == null)
			return;
		this.isSelected = selected;
		this.infoPrefab.SetActive(false);
		if(this.anim.gameObject.activeSelf) {
			if(selected && User.Instance.GetPlayerLevel(this.charData.GetID()) >= 1) {
				this.anim.Play();
				this.infoPrefab.SetActive(true);
			} else
				this.anim.StopAndResetFrame();
		}
	}
	/// <summary>
	/// For an unlocked character, the popup opens only on a repeat click, which also stops its
	/// animation. A locked character is always selected with the popup.
	/// </summary>
	public void OnClick() {
		if(this.charData == null) {
			return;
		}
		if(!GameController.Instance.touchAllowed)
			return;
		if(User.Instance.GetPlayerLevel(this.charData.GetID()) >= 1) {
			int prevId = PlayerPanel.Instance.selectedPlayerButton.GetID();
			bool isSame = prevId == this.charData.GetID();
			PlayerPanel.Instance.UpdateSelection(this.charData.GetID(), isSame);
			if(isSame)
				this.anim.Stop();
		} else {
			PlayerPanel.Instance.UpdateSelection(this.charData.GetID(), true);
		}
	}
	/// <summary>
	/// Counts the label from +0 to +count in count+1 steps over at most two seconds, then pulses
	/// its scale and plays the gem effect. For example, count 5 gives a 0.5 s duration and about
	/// 0.083 s per step.
	/// </summary>
	IEnumerator ShowGem(int count)
	{
		yield return new WaitForSeconds(0.1f);
		float duration;
		if(count > 20)
			duration = 2f;
		else
			duration = 0.1f * count;
		float delay = duration / (count + 1);
		int i = 0;
		while(i <= count) {
			this.gemCountText.text = string.Format("+{0}", i);
			yield return new WaitForSeconds(delay);
			++i;
		}
		Sequence mySequence = DOTween.Sequence();
		mySequence.Append(this.gemCountText.gameObject.transform.DOScale(new Vector3(1.2f, 1.2f, 1f), 0.2f));
		mySequence.Append(this.gemCountText.gameObject.transform.DOScale(new Vector3(1f, 1f, 1f), 0.2f));
		this.gemEffectAnim.gameObject.SetActive(true);
		this.gemEffectAnim.Play();
		this.gemEffectAnim.AnimationCompleted = this.GemEffectCompleted;
	}
	void GemEffectCompleted(tk2dSpriteAnimator a, tk2dSpriteAnimationClip c)
	{
		this.gemEffectAnim.gameObject.SetActive(false);
	}
	/// <summary>
	/// Shows the gem with this character's clip set but stopped. The count replaces curCount rather
	/// than adding to it.
	/// </summary>
	public void ShowGainedGem(int count)
	{
		if(count > 0) {
			this.gemAnim.Play(string.Format("gem{0}Clip", this.charData.gemId));
			this.gemAnim.Stop();
			this.gemAnim.gameObject.SetActive(true);
			this.gemCountText.gameObject.SetActive(true);
			this.curCount = count;
			this.StartCoroutine(ShowGem(count));
		}
	}
	/// <summary>
	/// Adds to curCount and starts another count-up from +0 to the new total. For example, 3 gained
	/// and then 2 added counts up to +5.
	/// </summary>
	public void ShowAddedGem(int count)
	{
		if(count > 0) {
			this.gemAnim.Play(string.Format("gem{0}Clip", this.charData.gemId));
			this.gemAnim.Stop();
			this.gemAnim.gameObject.SetActive(true);
			this.gemCountText.gameObject.SetActive(true);
			this.curCount += count;
			StartCoroutine(ShowGem(this.curCount));
		}
	}
}
public class PlayerPanel : MonoBehaviour {
	public GameObject playerButtonPrefab;
	public GameObject leftArrow;
	public GameObject leftArrowFx;
	public GameObject rightArrow;
	public GameObject rightArrowFx;
	public GameObject selectBox;
	private List<PlayerButton> playerButtons;
	[HideInInspector]
	public PlayerButton prevPlayerButton;
	[HideInInspector]
	public PlayerButton selectedPlayerButton;
	private int page;
	private bool isLoaded;
	private int PAGE_CHAR_COUNT = 8;
	public static PlayerPanel Instance;
	private float nextUpdate;
	void Awake()
	{
		this.playerButtons = new List<PlayerButton>();
		this.isLoaded = false;
		Instance = this;
	}
	// Use this for initialization
	void Start () {
	}
	// Update is called once per frame
	void Update () {
		// blink is computed once per frame, so both arrow effects toggle in the same frame, every
		// 0.5 s.
		bool blink = Time.time > nextUpdate;
		if(this.leftArrowFx.gameObject.activeSelf && blink) {
			this.leftArrowFx.gameObject.GetComponent<Renderer>().enabled = !this.leftArrowFx.gameObject.GetComponent<Renderer>().enabled;
			this.nextUpdate = Time.time + 0.5f;
		}
		if(this.rightArrowFx.gameObject.activeSelf && blink) {
			this.rightArrowFx.gameObject.GetComponent<Renderer>().enabled = !this.rightArrowFx.gameObject.GetComponent<Renderer>().enabled;
			this.nextUpdate = Time.time + 0.5f;
		}
	}
	void OnLeftClick()
	{
		if(!GameController.Instance.touchAllowed)
			return;
		this.MoveTo(0);
	}
	void OnRightClick()
	{
		if(!GameController.Instance.touchAllowed)
			return;
		MoveTo(1);
	}
	/// <summary>
	/// Page 1 slides the panel left by one screen width in world units, and page 0 slides it back
	/// to the origin, over 0.5 s. Arrows and effects are hidden and touch is blocked until _Moved.
	/// Any other value only records the page.
	/// </summary>
	void MoveTo(int page)
	{
		if(this.page == page)
			return;
		this.page = page;
		if(page == 1) {
			this.transform.DOMove(new Vector3(-GameController.SCREEN_WIDTH / GameController.CAMERA_SCALE, 0, 0), 0.5f).OnComplete(this._Moved);
			this.leftArrow.SetActive(false);
			this.rightArrow.SetActive(false);
			this.leftArrowFx.SetActive(false);
			this.rightArrowFx.SetActive(false);
			GameController.Instance.touchAllowed = false;
		} else if(page == 0) {
			this.transform.DOMove(new Vector3(0, 0, 0), 0.5f).OnComplete(this._Moved);
			this.leftArrow.SetActive(false);
			this.rightArrow.SetActive(false);
			this.leftArrowFx.SetActive(false);
			this.rightArrowFx.SetActive(false);
			GameController.Instance.touchAllowed = false;
		}
	}
	/// <summary>
	/// Shows both arrows on either page and re-enables touch. The arrow effects stay hidden until
	/// UpdatePlayerButtons sets them.
	/// </summary>
	void _Moved()
	{
		this.leftArrow.SetActive(true);
		this.rightArrow.SetActive(true);
		GameController.Instance.touchAllowed = true;
	}
	private void Init()
	{
	}
	/// <summary>
	/// Runs once, guarded by isLoaded. With 8 buttons 1.4 apart, the first sits at 1.4*(-7)/2 =
	/// -4.9 and the last at 4.9. Page 1 repeats this row one screen width to the right, and slots
	/// past CHAR_COUNT become dummies.
	/// </summary>
	public void CreatePlayerPanel()
	{
		if(this.isLoaded)
			return;
		float spacing = 1.4f;
		float xpos = spacing * (-PAGE_CHAR_COUNT + 1) / 2;
		for(int i = 0; i < PAGE_CHAR_COUNT; i++) {
			GameObject go = Instantiate(this.playerButtonPrefab) as GameObject;
			go.transform.parent = this.gameObject.transform;
			go.transform.position = new Vector3(xpos + spacing * i, 1f, 0);
			PlayerButton pb = go.GetComponent<PlayerButton>();
			pb.SetData(i);
			this.playerButtons.Add(pb);
		}
		for(int i = 0; i < PAGE_CHAR_COUNT; i++) {
			GameObject go = Instantiate(this.playerButtonPrefab) as GameObject;
			go.transform.parent = this.gameObject.transform;
			go.transform.position = new Vector3(xpos + spacing * i + GameController.SCREEN_WIDTH / GameController.CAMERA_SCALE, 1f, 0);
			PlayerButton pb = go.GetComponent<PlayerButton>();
			if(i + PAGE_CHAR_COUNT < GameConfig.CHAR_COUNT)
				pb.SetData(i + PAGE_CHAR_COUNT);
			else
				pb.SetDummy();
			this.playerButtons.Add(pb);
		}
		// Selects the current player without a popup. A player on page 1 is shown by snapping
		// localPosition with no tween, and the right arrow is hidden.
		int curId = GameController.Instance.GetPlayerID();
		this.UpdateSelection(curId, false);
		if(curId < PAGE_CHAR_COUNT) {
			page = 0;
			this.leftArrow.SetActive(false);
			this.leftArrowFx.SetActive(false);
		} else {
			page = 1;
			gameObject.transform.localPosition = new Vector3(-GameController.SCREEN_WIDTH / GameController.CAMERA_SCALE, 0, 0);
			this.rightArrow.SetActive(false);
			this.rightArrowFx.SetActive(false);
		}
		this.isLoaded = true;
	}
	/// <summary>
	/// The matching button gets selectBox 0.3 above it, an optional buy popup, and for an unlocked
	/// character becomes the game's player. All other buttons are deselected. An id with no button
	/// deselects every button but keeps selectedPlayerButton.
	/// </summary>
	public void UpdateSelection(int id, bool showPopup)
	{
		foreach(PlayerButton pb in this.playerButtons) {
			if(pb.GetID() == id) {
				this.selectBox.transform.position = pb.gameObject.transform.position + new Vector3(0, 0.3f, 0);
				pb.SetSelected(true);
				if(showPopup)
					ResultMenu.Instance.ShowBuyPopup(pb.GetID());
				if(User.Instance.GetPlayerLevel(id) >= 1) {
					this.prevPlayerButton = null;
					GameController.Instance.SetPlayerID(id);
				} else {
					this.prevPlayerButton = this.selectedPlayerButton;
				}
				this.selectedPlayerButton = pb;
			} else
				pb.SetSelected(false);
		}
	}
	/// <summary>
	/// After a play, shows each character's gem count and lights the arrow effect of each page that
	/// gained gems, with ids under 8 counting as page 0. Otherwise both effects are switched off.
	/// </summary>
	public void UpdatePlayerButtons(bool fromPlay)
	{
		bool gotLeft = false;
		bool gotRight = false;
		foreach(PlayerButton pb in this.playerButtons) {
			pb.UpdateData();
			if(fromPlay && pb.GetID() >= 0) {
				int count = GameController.Instance.GetGemCount(pb.GetID());
				if(count > 0) {
					pb.ShowGainedGem(count);
					if(pb.GetID() < PAGE_CHAR_COUNT)
						gotLeft = true;
					else
						gotRight = true;
				}
			}
		}
		this.leftArrowFx.gameObject.SetActive(gotLeft);
		this.rightArrowFx.gameObject.SetActive(gotRight);
	}
	/// <summary>
	/// Adds gems to the first button with this id; ids with no button are ignored.
	/// </summary>
	public void UpdatePlayerButton(int id, int addedGems)
	{
		PlayerButton pb = playerButtons.Find(delegate (PlayerButton x)
		{
			return x.GetID() == id;
		});
		if(pb != null) {
			pb.ShowAddedGem(addedGems);
		}
	}
}
