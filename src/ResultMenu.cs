/*
 * Drives the result screen shown after a run: it fills the distance texts, the character panel and
 * the new-record badge, then picks one promotional link to show. The rotation that picks the link
 * is stored in User (linkIdx, linkGameIdx), so the choice advances from one result screen to the
 * next. The ad and gift links award gems to characters drawn from a weighted basket, which is
 * rebuilt from User's player levels before each pick; the user data is saved after each award.
 */
using UnityEngine;
using System;

using UnityEngine.Advertisements;

public class ResultMenu : MonoBehaviour {
	
	// Game objects
	public	GameObject          playButtonObject;
	public	GameObject          rankingButtonObject;
	public	GameObject          achievementButtonObject;
	public	GameObject          gamecenterButtonObject;
	public  GameObject          gpButton;
	
	public	GameObject          maxDistObject;
	public	GameObject          distObject;
	public	GameObject          newRecordObject;
	public	GameObject          toUpdateObject;
	
	public	GameObject          creditButton;
	public	GameObject          optionButton;
	
	private GameObject          buyPopupPanel;
	private GameObject          charPanel;
	private BuyPopup            buyPopup;
	private PlayerPanel         playerPanel;
	private tk2dTextMesh        resultMeterText;
	private tk2dTextMesh        resultMaxMeterText;
	public static ResultMenu	Instance;
	
	public  AdsButton           adsLinkObject;
	public  GiftBox             giftLinkObject;
	public  tk2dSprite          gameLinkSprite;
	public  GameObject          rateLinkObject;
	private string              linkID;
	
	#region links
	
	private const string            LINK_RATE = "rate";
	private const string            LINK_AD = "ad1";
	private const string            LINK_GAME = "game";
	private const string            LINK_GIFT = "gift";
	private const string            LINK_TAP = "ts";
	private const string            LINK_TEMPLAR = "te";
	
	/// <summary>
	/// Games cycled through when the rotation lands on LINK_GAME; User.linkGameIdx picks which one
	/// comes next.
	/// </summary>
	private string[]                LINK_GAMES = new string[] {
		LINK_TEMPLAR, LINK_TAP
	};
	
	private const int               GEM_RANDOM_SIZE = 150;
	
	/// <summary>
	/// Rotation order used by ShowLink; the null slot means a result screen with no link at all, so
	/// one in five screens reached from play shows nothing.
	/// </summary>
	private string[]                LINK_ARR = new string[] {
		LINK_GIFT, LINK_GAME, LINK_AD, LINK_RATE, null
	};
	
	/// <summary>
	/// Gem weights indexed by character; they sum to 150, the basket's length.
	/// </summary>
	private int[]                   gemDefaultRandom = new int[] {
		5,
		5,
		5,
		5,
		5,
		5,
		5,
		5,
		10,
		15,
		15,
		15,
		15,
		5,
		20,
		15,
	};
	
	private int[]                   gemRandomBasket = new int[GEM_RANDOM_SIZE];
	private int                     gemBasketSize;
	
	#endregion
	
	/// <summary>
	/// Puts gemDefaultRandom[i] copies of each character index i whose level is below maximum into
	/// the basket, skipping maxed characters, and records how many slots were filled. Example: if
	/// only characters 0 and 8 are below max, the basket holds five 0s then ten 8s, gemBasketSize
	/// is 15, and character 8 is drawn with odds 10 in 15.
	/// </summary>
	private void InitGemRandom() {
		int	randomPointer = 0;
		
		for (int i = 0; i < User.MAX_NUM_OF_CHARATERS; ++i) {
			if (User.Instance.playerLevels[i] != User.MAX_PLAYER_LEVEL) {
				for (int j = randomPointer; j < randomPointer + gemDefaultRandom[i]; ++j) {
					gemRandomBasket[j] = i;
				}
				randomPointer += gemDefaultRandom[i];
			}
		}
		
		gemBasketSize = randomPointer;
	}
	
	/// <summary>
	/// Rebuilds the basket first, so a character that reached max level since the last call is no
	/// longer drawn; when every character is maxed the basket is empty and the pick falls back to a
	/// uniform index.
	/// </summary>
	private int PickGem() {
		InitGemRandom();
		if (gemBasketSize > 0) {
			return gemRandomBasket[UnityEngine.Random.Range(0, gemBasketSize)];
		}
		
		return UnityEngine.Random.Range(0, User.MAX_NUM_OF_CHARATERS);
	}
	
	void Awake() {
		Instance = this;
		
		Init ();
	}
	
	void Init() {
		
		resultMeterText = transform.Find("meterText").gameObject.GetComponent<tk2dTextMesh>();
		resultMaxMeterText = transform.Find("maxMeterText").gameObject.GetComponent<tk2dTextMesh>();
		
		buyPopupPanel = transform.Find ("BUYPOPUP").gameObject;
		
		charPanel = transform.Find ("CHAR_PANEL").gameObject;
		playerPanel = charPanel.GetComponent<PlayerPanel>();
		
		buyPopup = buyPopupPanel.GetComponent <BuyPopup> ();
		
		gamecenterButtonObject.SetActive (false);
		
		InitGemRandom();
		
	}
	
	public void ShowResult(bool fromPlay) {
		
		playerPanel.CreatePlayerPanel ();
		
		buyPopupPanel.SetActive(false);
		
		resultMeterText.text = string.Format("{0}", GameController.Instance.GetDistance());
		resultMaxMeterText.text = string.Format("{0}", User.Instance.GetMaxDistance());
		
		playerPanel.UpdatePlayerButtons(fromPlay);
		
		// The badge appears only when the run's distance equals the stored maximum, which also
		// holds when the run merely ties the record.
		if (fromPlay && GameController.Instance.GetDistance() == User.Instance.GetMaxDistance()) {
			newRecordObject.SetActive(true);
			newRecordObject.GetComponent<tk2dSprite>().SetSprite(Lang.Instance.GetResource("result_04"));
		} else {
			newRecordObject.SetActive(false);
		}
		
		ShowLink(fromPlay);
	}
	
	public void ShowBuyPopup(int id) {
		buyPopup.Show (id);
	}
	
	public bool IsBuyPopupOpen() {
		return buyPopup.gameObject.activeSelf;
	}
	
	public void CloseBuyPopup() {
		buyPopup.OnCloseClick();
	}
	
	public void UpdateLang() {
		maxDistObject.GetComponent<tk2dTextMesh>().text = Lang.Instance.Get(Lang.MAX_DISTANCE);
		distObject.GetComponent<tk2dTextMesh>().text = Lang.Instance.Get(Lang.DISTANCE);
		toUpdateObject.GetComponent<tk2dTextMesh>().text = Lang.Instance.Get(Lang.TO_BE_UPDATED);
		
		playButtonObject.GetComponent<tk2dSprite>().SetSprite(Lang.Instance.GetResource("result_00"));
	}
	
	public void UpdateWithIAB() {
		buyPopup.UpdateWithIAB();
	}
	
	public void UpdateGooglePlayButton(bool show) {
		if (gpButton != null) {
			gpButton.SetActive (show);
		}
	}
	
	public void OnAdsClick() {
		GameController.Instance.PlaySound(AudioManager.Instance.select, 1f);
		
		// Nothing happens while the zone has no ad ready, and the reward is granted only from the
		// callback.
		if (Advertisement.IsReady(GameConfig.UNITY_ADS_ZONE)) {
			Advertisement.Show(GameConfig.UNITY_ADS_ZONE, new ShowOptions {
				resultCallback = result => {
					// Only a video watched to the end is rewarded.
					if (result != UnityEngine.Advertisements.ShowResult.Finished) {
						return;
					}
					GameController.Instance.PlaySound(AudioManager.Instance.gift, 1f);
					
					int gem1 = PickGem();
					int gem2 = PickGem();
					// If both picks are the same, the second moves to the next character index,
					// wrapping at MAX_NUM_OF_CHARATERS, e.g. picks 3 and 3 become 3 and 4.
					if (gem2 == gem1) {
						gem2 = (gem2 + 1) % User.MAX_NUM_OF_CHARATERS;
					}
					
					User.Instance.AddGem(gem1, GameConfig.ADS_GEM_COUNT);
					User.Instance.AddGem(gem2, GameConfig.ADS_GEM_COUNT);
					
					playerPanel.UpdatePlayerButton(gem1, GameConfig.ADS_GEM_COUNT);
					playerPanel.UpdatePlayerButton(gem2, GameConfig.ADS_GEM_COUNT);
					
					User.Instance.SaveData ();
					
					adsLinkObject.OnAdsEnd(gem1, GameConfig.ADS_GEM_COUNT, gem2, GameConfig.ADS_GEM_COUNT);
					
					GameController.Instance.isJustAdsWatch = true;
          
          Util.LogEvent("adslink");
				}
			});
		}
	}
	
	public void OnRateClick() {
        GameController.Instance.PlaySound(AudioManager.Instance.select, 1f);

		Application.OpenURL(GameConfig.MARKET_URL);
		
		// Once rated, ShowLink swaps the rate slot for the gift link.
		User.Instance.SetRated(true);
      
        Util.LogEvent(LINK_RATE);
	}
	
	public void OnGiftClick() {
		GameController.Instance.PlaySound(AudioManager.Instance.gift, 1f);
		
		int gem1 = PickGem();
		
        User.Instance.AddGem(gem1, GameConfig.GIFT_GEM_COUNT);
		
		playerPanel.UpdatePlayerButton(gem1, GameConfig.GIFT_GEM_COUNT);
	
		User.Instance.SaveData ();
		
		giftLinkObject.OnClick(gem1, GameConfig.GIFT_GEM_COUNT);
      
      Util.LogEvent("giftlink");
	}
	
	/// <summary>
	/// Depends on linkID set by the last ShowLink; any value other than the two game IDs only plays
	/// the sound.
	/// </summary>
	public void OnResultGameLink() {
		GameController.Instance.PlaySound(AudioManager.Instance.select, 1f);
		
		if (linkID == LINK_TAP) {
			Application.OpenURL(GameConfig.TAPSPACE);
          	
            Util.LogEvent("gamelink_tapspace");
		} else if (linkID == LINK_TEMPLAR) {
			Application.OpenURL(GameConfig.TEMPLAR);
			
            Util.LogEvent("gamelink_templar");
		}
	}
	
	/// <summary>
	/// Hides every link widget, then, for a result reached from play, advances the stored rotation
	/// by one slot and shows the matching widget.
	/// </summary>
	private void ShowLink(bool isShow) {
		Util.d("ShowLink " + isShow);
		
		adsLinkObject.gameObject.SetActive(false);
		gameLinkSprite.gameObject.SetActive(false);
		rateLinkObject.SetActive(false);
		giftLinkObject.gameObject.SetActive(false);
		
		if (!isShow) {
			return;
		}
		
		// Each entry of LINK_ARR matches a branch that breaks, so the loop ends on its first pass.
		// Example: linkIdx 3 selects rate and stores 4; the next screen hits null and shows
		// nothing, then the index wraps to gift.
		while (true) {
			linkID = LINK_ARR[User.Instance.linkIdx % LINK_ARR.Length];
			User.Instance.linkIdx = (User.Instance.linkIdx + 1) % LINK_ARR.Length;
			
			if (linkID == LINK_AD) {
				adsLinkObject.gameObject.SetActive(true);
				adsLinkObject.Show();
              
                Util.LogEvent("adslink_0");
				break;
			} else if (linkID == LINK_GIFT) {
				giftLinkObject.gameObject.SetActive(true);
				giftLinkObject.Show();
              	
                Util.LogEvent("giftlink_0");
				break;
			} else if (linkID == LINK_RATE) {
				if (!User.Instance.IsRated()) {
					rateLinkObject.SetActive(true);
                  
                    Util.LogEvent("rate_0");
					break;
				} else {
					// linkID is rewritten to gift so it matches the widget actually shown.
					linkID = LINK_GIFT;
                  
                    Util.LogEvent("giftlink_0");
					giftLinkObject.gameObject.SetActive(true);
					giftLinkObject.Show();
					break;
				}
			} else if (linkID == LINK_GAME) {
				// The game slot alternates between the two games through its own index, separate
				// from linkIdx.
				linkID = LINK_GAMES[User.Instance.linkGameIdx % LINK_GAMES.Length];
				User.Instance.linkGameIdx = (User.Instance.linkGameIdx + 1) % LINK_GAMES.Length;
				
				if (linkID == LINK_TAP) {
					gameLinkSprite.gameObject.SetActive(true);
					gameLinkSprite.SetSprite("ad_tapspace");
                  
                  	Util.LogEvent("gamelink_tapspace_0");
				} else {
					gameLinkSprite.gameObject.SetActive(true);
					gameLinkSprite.SetSprite("ad_templar");
                  	
                    Util.LogEvent("gamelink_templar_0");
				}
				break;
			} else if (linkID == null) {
				break;
			} else {
				continue;
			}
		}
	}
}
