/*
 * Shows the purchase and upgrade popup for one player character and carries out the purchase. Show
 * reads the character's data, the user's level and the gem count, then fills in name, level,
 * cooltime, speed, skill, cost and a preview animation. It switches layout for three cases: not
 * owned (level 0), maximum level, and upgradable. OnBuyClick either starts a cash purchase through
 * AndroidHub or spends gems to raise the level, then saves and redraws the player buttons and the
 * popup. The data field set by Show is what OnBuyClick and UpdateWithIAB act on, so Show must run
 * first.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class BuyPopup : MonoBehaviour {

    /// <summary>
    /// Character shown by the last Show call; null until then, which UpdateWithIAB checks.
    /// </summary>
    private PlayerData data;
    
    public GameObject arrowFrame;
    public GameObject nameObject;
    public GameObject lvObject;
    public GameObject lvupObject;
    public GameObject lvupDetailObject;
    public GameObject skillSpriteObject;
    public GameObject buyObject;
    public GameObject gem1Object;
    public GameObject gem2Object;
    public GameObject gem1TextObject;
    public GameObject gem2TextObject;
    public GameObject skillTextObject;
    public GameObject cooltimeObject;
    public GameObject playerObject;
    public GameObject messageObject;
    public GameObject levelArrowObject;
    public GameObject cooltimeArrowObject;
    public GameObject speedTextObject;
    public GameObject speedUpTextObject;
    public GameObject speedUpArrowObject;
    public GameObject newSpriteObject;

    public GameObject ballSpriteObject;

    public void Show(int id) {
        this.gameObject.SetActive(true);

        data = PlayerManager.Instance.GetDataByID(id);
        tk2dTextMesh nameMesh = nameObject.GetComponent<tk2dTextMesh>();
        nameMesh.text = data.GetName();

        // parameters
        int lv = User.Instance.GetPlayerLevel(id);
        // Gems are counted per character, so an upgrade spends only that character's own gems.
        int gemCount = User.Instance.GetGemCount(id);
        int requiredGemCount = data.GetLevelupGems(lv);
        // A character is bought with real money only when not yet owned and its cash price is at
        // least 1; otherwise gems are used.
        bool isPayment = (lv == 0 && data.GetCash() >= 1);
        
        // lv
        tk2dTextMesh lvMesh = lvObject.GetComponent<tk2dTextMesh>();
        // Default level text shows current and maximum level, so level 3 with a maximum of 10
        // reads as the localized label followed by "3/10".
        lvMesh.text = string.Format("{0} {1}/{2}",
            Lang.Instance.Get(Lang.LEVEL),
            lv,
            GameConfig.MAX_LEVEL);
        
        // skill
        tk2dTextMesh skillTextMesh = skillTextObject.GetComponent<tk2dTextMesh>();
        skillTextMesh.text = data.GetSkillDetail(lv);

        // cooltime
        tk2dTextMesh cooltimeTextMesh = cooltimeObject.GetComponent<tk2dTextMesh>();
        cooltimeTextMesh.text = string.Format("{0}: {1}",
            Lang.Instance.Get(Lang.COOLTIME),
            data.GetCooltime(lv));

        // lvup
        tk2dTextMesh lvupTextMesh = lvupObject.GetComponent<tk2dTextMesh>();
        tk2dTextMesh lvupDetailTextMesh = lvupDetailObject.GetComponent<tk2dTextMesh>();

        // speed
        tk2dTextMesh speedTextMesh = speedTextObject.GetComponent<tk2dTextMesh>();
        speedTextMesh.text = string.Format("{0}: {1}",
            Lang.Instance.Get(Lang.SPEED),
            PlayerManager.Instance.GetPlayerSpeed(id, lv));

        tk2dTextMesh speedUpTextMesh = speedUpTextObject.GetComponent<tk2dTextMesh>();

        // Level 0 means not owned, so the popup previews the level 1 values and hides every
        // next-level arrow and number.
        if (lv == 0) {
            lvupTextMesh.gameObject.SetActive(false);
            lvMesh.text = string.Format("{0} {1}",
                Lang.Instance.Get(Lang.LEVEL),
                1);
            cooltimeTextMesh.text = string.Format("{0}: {1}",
                Lang.Instance.Get(Lang.COOLTIME), 
                data.GetCooltime(1));
            lvupDetailTextMesh.gameObject.SetActive(false);
            levelArrowObject.SetActive(false);
            cooltimeArrowObject.SetActive(false);
            speedUpTextObject.SetActive(false);
            speedUpArrowObject.SetActive(false);
        }
        else if (lv == GameConfig.MAX_LEVEL) {
            lvupTextMesh.gameObject.SetActive(false);
            lvupDetailTextMesh.gameObject.SetActive(false);
            levelArrowObject.SetActive(false);
            cooltimeArrowObject.SetActive(false);
            speedUpTextObject.SetActive(false);
            speedUpArrowObject.SetActive(false);
        }

        else {
            // Otherwise the next level's number, cooltime and speed are shown beside the current
            // ones, so level 2 previews level 3.
            lvupTextMesh.gameObject.SetActive(true);
            lvupTextMesh.text = string.Format("{0}", lv + 1);
            lvupDetailTextMesh.gameObject.SetActive(true);
            lvupDetailTextMesh.text = string.Format("{0}", data.GetCooltime(lv + 1));
            levelArrowObject.SetActive(true);
            cooltimeArrowObject.SetActive(true);
            speedUpTextMesh.text = string.Format("{0}", PlayerManager.Instance.GetPlayerSpeed(id, lv + 1));
            speedUpTextObject.SetActive(true);
            speedUpArrowObject.SetActive(true);
        }

        // skill icon
        tk2dSprite skillSprite = skillSpriteObject.GetComponent<tk2dSprite>();
        string skillResName = PlayerData.GetSkillSprite(data.GetSkillID());
        // A null sprite name leaves the skill icon as it was for the previously shown character.
        if (skillResName != null) {
            skillSprite.SetSprite(skillResName);
        }

        // buy mesh
        tk2dSprite gemSprite1 = gem1Object.GetComponent<tk2dSprite>();
        tk2dSprite gemSprite2 = gem2Object.GetComponent<tk2dSprite>();
        // Both cost icons use the character's own gem type, so gemId 2 selects "gem_2_00".
        gemSprite1.SetSprite(string.Format("gem_{0}_00", data.gemId));
        gemSprite2.SetSprite(string.Format("gem_{0}_00", data.gemId));

        // buy button
        tk2dTextMesh gem1TextMesh = gem1TextObject.GetComponent<tk2dTextMesh>();
        tk2dTextMesh gem2TextMesh = gem2TextObject.GetComponent<tk2dTextMesh>();
        tk2dSprite buySprite = buyObject.GetComponent<tk2dSprite>();

        gem1TextMesh.text = string.Format("{0}", gemCount);

        if (lv == 0) {
            if (isPayment) {
                gemSprite2.gameObject.SetActive(false);
                // For a cash purchase the gem icon is hidden, and the price text is a localized
                // string keyed by the price, so a price of 1 looks up "cash1".
                gem2TextMesh.text = Lang.Instance.Get(string.Format("cash{0}", data.GetCash()));
            } else {
                gemSprite2.gameObject.SetActive(true);
                gem2TextMesh.text = string.Format("{0}", requiredGemCount);
            }
            buySprite.SetSprite(Lang.Instance.GetResource("popup_buy"));
            gem2TextMesh.gameObject.SetActive(true);
            buySprite.gameObject.SetActive(true);
            newSpriteObject.SetActive(true);
        } else if (lv == GameConfig.MAX_LEVEL) {
            gemSprite2.gameObject.SetActive(false);
            gem2TextMesh.gameObject.SetActive(false);
            buySprite.gameObject.SetActive(false);
            newSpriteObject.SetActive(false);
        } else {
            gem2TextMesh.text = string.Format("{0}", requiredGemCount);
            buySprite.SetSprite(Lang.Instance.GetResource("popup_upgrade"));
            gemSprite2.gameObject.SetActive(true);
            gem2TextMesh.gameObject.SetActive(true);
            buySprite.gameObject.SetActive(true);
            newSpriteObject.SetActive(true);
        }

        // The buy button is greyed out when gems fall short, except for cash purchases, which need
        // no gems.
        if (gemCount < requiredGemCount && !isPayment) {
            buySprite.color = new Color(0.5f, 0.5f, 0.5f, 1f);
        } else {
            buySprite.color = new Color(1f, 1f, 1f, 1f);
        }

        // The arrow steps 1.4 units per ID around ID 7.5, so ID 0 sits at -10.5, ID 7 at -0.7 and
        // ID 15 at 10.5.
        float gap = 1.4f;
        arrowFrame.transform.position = new Vector3(
            gap * (-7.5f + id),
            arrowFrame.transform.position.y,
            arrowFrame.transform.position.z);


        tk2dSpriteAnimator animator = playerObject.GetComponent<tk2dSpriteAnimator>();
        string animationID = string.Format("char{0}Animation", data.animId);
        Debug.Log(animationID);
        // The preview library is loaded from Resources by animId, so animId 4 loads
        // "char4Animation", and then its "stayClip" is played.
        animator.Library = Resources.Load(animationID, typeof(tk2dSpriteAnimation)) as tk2dSpriteAnimation;
        animator.Play("stayClip");

        // Only ID 14 gets the extra ball sprite.
        if (id == 14) {
            ballSpriteObject.SetActive(true);
        } else {
            ballSpriteObject.SetActive(false);
        }

        messageObject.gameObject.SetActive(false);
        // The popup starts at 0.8 scale and tweens to full size in 0.1 seconds, so it pops in.
        this.gameObject.transform.localScale = new Vector3(0.8f, 0.8f, 1.0f);
        gameObject.transform.DOScale(new Vector3(1, 1, 1.0f), 0.1f);
    }

    private void Hide() {
        this.gameObject.SetActive(false);
    }

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void OnBuyClick() {
        int id = data.GetID();
        int lv = User.Instance.GetPlayerLevel(id);
        int requiredGemCount = data.GetLevelupGems(lv);

        // payment
        if (lv == 0 && (data.GetCash() >= 1)) {
            if (AndroidHub.Instance) {
                AndroidHub.Instance.TryBuy(string.Format("item_char_{0}", id));
            }
            return;
        }

        if (requiredGemCount <= User.Instance.GetGemCount(id)) {
            int nextLv = lv + 1;
            // At the maximum level the next level exceeds it, so nothing is spent or changed even
            // with enough gems; the popup is still redrawn.
            if (nextLv <= GameConfig.MAX_LEVEL && nextLv >= 0) {
                // Gems are deducted and the level is set before SaveData, so both are saved
                // together.
                User.Instance.AddGem(id, -requiredGemCount);
                User.Instance.SetPlayerLevel(id, nextLv);
                User.Instance.SaveData();
                if (ServiceAPI.Instance) { ServiceAPI.Instance.UpdateWithLevelup(id, nextLv); }
                PlayerPanel.Instance.UpdatePlayerButtons(false);
                // prevPlayerButton is cleared so that closing the popup falls back to
                // selectedPlayerButton.
                PlayerPanel.Instance.prevPlayerButton = null;
                Util.LogEvent(string.Format("upgrade: id{0} {1}", id, nextLv));
            }
            this.Show(id);
        } else {
            ShowMessage(Lang.Instance.Get(Lang.NOT_ENOUGH_GEM));
        }
    }

    /// <summary>
    /// Redraws the popup after an in-app purchase; it does nothing if Show has never run.
    /// </summary>
    public void UpdateWithIAB() {
        if (data != null) {
            User.Instance.SaveData();
            PlayerPanel.Instance.UpdatePlayerButtons(false);
            PlayerPanel.Instance.prevPlayerButton = null;
            this.Show(data.GetID());
        }
    }

    private void ShowMessage(string message) {
        // While a message is already fading, new messages are dropped rather than replacing it.
        if (messageObject.gameObject.activeSelf) {
            return;
        }
        messageObject.gameObject.SetActive(true);
        StartCoroutine(Fade(message));
    }

    private IEnumerator Fade(string message) {
        float alpha = 1.0f;
        tk2dTextMesh mesh = messageObject.GetComponent<tk2dTextMesh>();
        mesh.text = message;
        // Alpha falls by 0.1 every 0.2 seconds from 1, so the text fades out over about two
        // seconds before the object is hidden.
        while (alpha >= 0) {
            mesh.color = new Color(1f, 1f, 1f, alpha);
            alpha -= 0.1f;
            yield return new WaitForSeconds(0.2f);
        }
        messageObject.gameObject.SetActive(false);
    }

    public void OnCloseClick() {
        this.Hide();
        // Reselects the button stored before the popup opened, or the current selection if none
        // was stored.
        if (PlayerPanel.Instance.prevPlayerButton != null) {
            PlayerPanel.Instance.UpdateSelection(PlayerPanel.Instance.prevPlayerButton.GetID(), false);
        }
        else if (PlayerPanel.Instance.selectedPlayerButton != null) {
            PlayerPanel.Instance.UpdateSelection(PlayerPanel.Instance.selectedPlayerButton.GetID(), false);
        }
    }
}
