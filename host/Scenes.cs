// The game's two scenes built in code, as the Unity editor's scenes and inspector had set them.
using System;
using UnityEngine;

/// <summary>
/// Holds only static builders. Register hands Engine.AddScene one builder per scene name, and the
/// helpers at the end wrap object creation so that each builder reads as a list of names, parents,
/// local positions and sprites.
/// </summary>
public static class Scenes
{
	/// <summary>
	/// The names --with accepts. Register checks a name against this list before it looks up a
	/// type, so a type in the game's assembly that is not listed here cannot be added. The list's
	/// order is the order printed in the error message.
	/// </summary>
	static readonly string[] withNames = { "Demo", "Cheat", "HUDFPS", "Button", "MeshTest", "RockTest" };

	// Registers StartScene and PlayScene; each `with` name adds, in PlayScene, an object with
	// MeshFilter, Renderer and that component (one of the debug scripts).
	public static void Register(params string[] with)
	{
		// An explicit null gives no extras. A call with no arguments passes an empty array, which
		// also gives none.
		Type[] extra = new Type[with == null ? 0 : with.Length];
		for (int i = 0; i < extra.Length; i++)
		{
			// The check short-circuits. An unlisted name throws without any lookup, and a listed
			// name with no type of that name in GameController's assembly also throws. A
			// successful lookup is stored in extra[i] by the assignment inside the condition.
			// Program catches this ArgumentException and exits with 2. Because validation runs
			// before AddScene, a bad name leaves neither scene registered.
			if (Array.IndexOf(withNames, with[i]) < 0 || (extra[i] = typeof(GameController).Assembly.GetType(with[i])) == null)
				throw new ArgumentException("--with takes one of: " + string.Join(", ", withNames) + " (not " + with[i] + ")");
		}
		Engine.AddScene("StartScene", BuildStart);
		// The lambda captures extra, so every build of PlayScene adds the same debug objects,
		// fixed when Register ran.
		Engine.AddScene("PlayScene", () => BuildPlay(extra));
	}

	static void BuildStart()
	{
		// Tagged so that Camera.main, which Map and Commands.Hold read, resolves to this camera.
		// Cam puts it at z -10 with y 4.
		Cam("Main Camera", null, 0, 4).tag = "MainCamera";
		Obj("Splash", null, 0, 0, typeof(Splash));
		Obj("TitleController", null, 0, 0, typeof(TitleController));
		GameObject bg = Obj("BGPanel", null, 0, 0);
		bg.tag = "BG";
		// Obj gives a local y of 4, which is then replaced whole. The static background sits at z
		// 12, behind the three layers below at z 10, 9 and 8, from a camera at z -10.
		Obj("staticBG", bg, 0, 4, typeof(MeshFilter), typeof(Renderer), typeof(StaticBG)).transform.localPosition = new Vector3(0, 4, 12);
		// Layer i gets offset 3.2 * i and rates[i]: bg0 is (0, 0.1) at z 10, bg1 is (3.2, 0.25) at
		// z 9, and bg2 is (6.4, 0.5) at z 8. The nearer a layer is to the camera, the larger its
		// speedRate.
		float[] rates = { 0.1f, 0.25f, 0.5f };
		for (int i = 0; i < 3; i++)
		{
			GameObject layer = Obj("bg" + i, bg, 0, 4, typeof(MeshFilter), typeof(Renderer));
			layer.transform.localPosition = new Vector3(0, 4, 10 - i);
			BG b = layer.AddComponent<BG>();
			b.offset = 3.2f * i;
			b.speedRate = rates[i];
			b.order = i;
		}
	}

	/// <summary>
	/// Most buttons send their message to the GameController object. Popup, share, UI, buy and
	/// character-panel buttons send theirs to their own panel's object instead.
	/// </summary>
	static void BuildPlay(Type[] extra)
	{
		Cam("Main Camera", null, 0, 4).tag = "MainCamera";
		Obj("AndroidHub", null, 0, 0, typeof(AndroidHub));
		// Each clip carries only a name. Commands.Show prints that name for every playing
		// AudioSource, so these names are what "show" reports as sounds.
		AudioManager audio = Obj("AudioManager", null, 0, 0).AddComponent<AudioManager>();
		audio.buttonClick = Clip("buttonClick"); audio.jump = Clip("jump"); audio.die = Clip("die");
		audio.shake = Clip("shake"); audio.crash = Clip("crash"); audio.select = Clip("select");
		audio.get = Clip("get"); audio.skill = Clip("skill"); audio.gift = Clip("gift");
		audio.hammer = Clip("hammer"); audio.missile = Clip("missile"); audio.soccer = Clip("soccer");
		Obj("ServiceAPI", null, 0, 0, typeof(ServiceAPI));
		GoogleAnalyticsV3 analytics = Obj("GAv3", null, 0, 0).AddComponent<GoogleAnalyticsV3>();

		// Prefabs live under an inactive holder, so they never run; their clones do.
		GameObject prefabs = Obj("Prefabs", null, 0, 0);
		// The holder is deactivated before any child is added. Its children are never active in
		// the hierarchy, so Commands.Find and Show skip them even when they are active themselves.
		prefabs.SetActive(false);
		GameObject playerButton = PlayerButtonPrefab(prefabs);
		GameObject skillCool = Sprite("skillCool", prefabs, 0, 0, "ui_skill_cooltime_1").gameObject;
		// The theme skill's background: inactive as a prefab, so its clone waits for the skill.
		GameObject skill0BG = Obj("skill0BG", prefabs, 0, 0, typeof(MeshFilter), typeof(Renderer), typeof(StaticBG));
		AddSprite(skill0BG, "skill0_bg");
		// Set inactive on the object itself as well, so a clone stays off even once it is outside
		// the inactive holder.
		skill0BG.SetActive(false);
		// Registered under this name so that a lookup by the same name returns this prefab.
		Resources.Register("skill0BG", skill0BG);

		GameObject gcObj = Obj("GameController", null, 0, 0);
		GameController gc = gcObj.AddComponent<GameController>();
		gc.googleAnalytics = analytics;
		// The first AudioSource carries the music clip. The second is added with no clip.
		AudioSource music = gcObj.AddComponent<AudioSource>();
		music.clip = Clip("bgm");
		gcObj.AddComponent<AudioSource>();
		GameObject g = gcObj;

		GameObject title = Obj("TITLE", g, 0, 0);
		Sprite("titleLogo", title, 0, 1.5f, "title_00");
		Text("loadingSprite", title, 0, -2, "LOADING...");

		GameObject tutorial = Obj("tutorialPanel", g, 0, 0);
		Sprite("tutorialSprite", tutorial, 0, 0.5f, "tutorial_00");
		// A second "loadingSprite", this time empty. Commands.Find counts same-named active
		// objects in the order Engine.AllObjects yields them, so "click NAME N" can tell such
		// objects apart.
		Text("loadingSprite", tutorial, 0, -3, "");
		gc.tutorialPanel = tutorial;

		BuildResult(g, playerButton);

		GameObject credit = Obj("CREDIT", g, 0, 0);
		Sprite("creditSprite", credit, 0, 1, "credit_00");
		gc.creditBackButtonObject = Button("creditBackButton", credit, 0, -3, g, "OnCreditBackClick", "result_05");
		Button("tapSpaceButton", credit, -3.5f, -1.5f, g, "OnTapSpaceButton", "credit_tapspace");
		Button("templarButton", credit, 0, -1.5f, g, "OnTemplarButton", "credit_templar");
		Button("imgButton", credit, 3.5f, -1.5f, g, "OnImgButton", "credit_img");
		gc.versionObject = Text("versionObject", credit, 5, -3.6f, "").gameObject;

		BuildUI(g, skillCool);

		GameObject dark = Obj("DARK", g, 0, 0);
		Sprite("darkSprite", dark, 0, 0, "dark");
		dark.SetActive(false);

		GameObject option = Obj("OPTION", g, 0, 0);
		Button("soundButton", option, -2, 1.5f, g, "OnSoundClick", "result_sound_on");
		Button("vibrateButton", option, 2, 1.5f, g, "OnVibrationClick", "result_vibe_on");
		gc.langObject = Text("langObject", option, -2, 0, "LANGUAGE").gameObject;
		// A text rather than a sprite. Click still gives it a tk2dUIItem, so "click langButton"
		// finds it.
		GameObject lang = Text("langButton", option, 2, 0, "English").gameObject;
		Click(lang, g, "OnLanguageClick");
		gc.langButtonObject = lang;
		gc.noAdsButtonObject = Button("noAdsButton", option, -2, -1.5f, g, "OnNoAdsClick", "option_noads");
		gc.restoreButtonObject = Button("restoreButton", option, 2, -1.5f, g, "OnRestoreClick", "restore");
		gc.optionBackButtonObject = Button("optionBackButton", option, 0, -3, g, "OnOptionBackClick", "result_05");

		BuildWorld(g, gc, prefabs);

		GameObject popupObj = Obj("POPUP", g, 0, 0);
		Popup popup = popupObj.AddComponent<Popup>();
		Sprite("popupBG", popupObj, 0, 0, "popup_bg");
		popup.messageTextObject = Text("messageTextObject", popupObj, 0, 0.8f, "");
		popup.yesObject = Button("yesButton", popupObj, -1.5f, -1, popupObj, "YesClicked", "ui_yes");
		popup.noObject = Button("noButton", popupObj, 1.5f, -1, popupObj, "NoClicked", "ui_no");
		// Deactivated after its parts are built. Its yes and no buttons target popupObj, so Popup
		// receives YesClicked and NoClicked.
		popupObj.SetActive(false);

		GameObject share = Obj("sharePanel", g, 0, 0);
		SocialShare social = share.AddComponent<SocialShare>();
		social.distanceObj = Text("distanceObj", share, 2.5f, 1.5f, "").gameObject;
		// A plain Unity SpriteRenderer, not a tk2d sprite, so AddSprite is not used.
		social.shotSpriteRenderer = Obj("shotSpriteRenderer", share, -2.5f, 0.5f, typeof(SpriteRenderer));
		social.menuButtonObject = Button("shareMenuButton", share, 2.5f, -2.5f, share, "OnResumeClick", "ui_menu");
		Button("fbButton", share, 1.5f, -0.5f, share, "OnFBClick", "share_fb");
		Button("twitterButton", share, 3.5f, -0.5f, share, "OnTwitterClick", "share_twitter");
		gc.sharePanel = share;

		// Built as a child of GameController and named exactly "UICamera". Commands.Hold looks it
		// up with transform.Find on GameController.Instance to turn object positions into touch
		// points. Unlike the main camera, its local y is 0.
		Cam("UICamera", g, 0, 0);

		foreach (Type t in extra)
		{
			// Each debug object sits at y 4, like the cameras. It gets a 1x1 texture on its
			// material, and RockTest and HUDFPS are given the field values they need.
			GameObject o = Obj(t.Name, null, 0, 4, typeof(MeshFilter), typeof(Renderer), t);
			o.GetComponent<Renderer>().material.mainTexture = new Texture2D(1, 1);
			RockTest rt = o.GetComponent<RockTest>();
			if (rt) { rt.width = 2; rt.height = 1; }
			HUDFPS fps = o.GetComponent<HUDFPS>();
			if (fps) fps.updateInterval = 0.5f;
		}
	}

	/// <summary>
	/// One prefab holding every piece that PlayerButton may show, each placed relative to the
	/// button. Its click goes to the object itself, so PlayerButton gets OnClick.
	/// </summary>
	static GameObject PlayerButtonPrefab(GameObject prefabs)
	{
		GameObject o = Obj("playerButton", prefabs, 0, 0);
		PlayerButton pb = o.AddComponent<PlayerButton>();
		pb.platformPrefab = Sprite("platformPrefab", o, 0, -0.5f, "result_prop_00").gameObject;
		pb.gemPrefab = Anim("gemPrefab", o, -0.3f, 0.9f, "gemAnimation").gameObject;
		pb.gemCountPrefab = Text("gemCountPrefab", o, 0.2f, 0.9f, "").gameObject;
		// No animation library. The sprite is set directly to the standing frame instead.
		tk2dSpriteAnimator player = Anim("playerPrefab", o, 0, 0, null);
		player.GetComponent<tk2dSprite>().SetSprite("actor_00_stay_00");
		pb.playerPrefab = player.gameObject;
		pb.lockedPrefab = Sprite("lockedPrefab", o, 0, 0, "result_char_00_0").gameObject;
		pb.infoPrefab = Sprite("infoPrefab", o, 0, -1, "result_info").gameObject;
		pb.newPrefab = Sprite("newPrefab", o, 0.4f, 0.5f, "result_new").gameObject;
		pb.gemEffectPrefab = Anim("gemEffectPrefab", o, -0.3f, 0.9f, "puffAnimation").gameObject;
		pb.qmarkPrefab = Sprite("qmarkPrefab", o, 0, 0, "result_qmark").gameObject;
		pb.ballPrefab = Sprite("ballPrefab", o, 0.3f, -0.2f, "ball_00").gameObject;
		Click(o, o, "OnClick");
		return o;
	}

	static void BuildResult(GameObject g, GameObject playerButton)
	{
		GameObject result = Obj("RESULT", g, 0, 0);
		ResultMenu rm = result.AddComponent<ResultMenu>();
		rm.distObject = Text("distObject", result, -2.5f, 3.2f, "DISTANCE").gameObject;
		Text("meterText", result, -2.5f, 2.6f, "0");
		rm.maxDistObject = Text("maxDistObject", result, 2.5f, 3.2f, "BEST").gameObject;
		Text("maxMeterText", result, 2.5f, 2.6f, "0");
		rm.newRecordObject = Sprite("newRecordObject", result, 0, 3, "result_04").gameObject;

		rm.playButtonObject = Button("playButton", result, 0, -2.8f, g, "OnPlayClick", "result_00");
		rm.rankingButtonObject = Button("rankingButton", result, -2.4f, -2.8f, g, "OnLeaderboardButton", "result_01");
		rm.achievementButtonObject = Button("achievementButton", result, -4, -2.8f, g, "OnAchievementButton", "result_02");
		// The Game Center sprite and the Google Play button share (-5.6, -2.8). Only gpButton has
		// a tk2dUIItem, so "click gamecenterButton" reports no active button.
		rm.gamecenterButtonObject = Sprite("gamecenterButton", result, -5.6f, -2.8f, "result_gc").gameObject;
		rm.gpButton = Button("gpButton", result, -5.6f, -2.8f, g, "OnGooglePlayButton", "result_gp");
		rm.creditButton = Button("creditButton", result, 4, -2.8f, g, "OnCreditClick", "result_03");
		rm.optionButton = Button("optionButton", result, 5.6f, -2.8f, g, "OnOptionClick", "result_06");

		// giftLink, gameLink, adsLink and rateLink all sit at (5, 2.8) under RESULT. Each one is
		// handed to ResultMenu.
		GameObject gift = Obj("giftLink", result, 5, 2.8f);
		GiftBox box = gift.AddComponent<GiftBox>();
		box.giftSprite = Button("giftSprite", gift, 0, 0, result, "OnGiftClick", "result_gift");
		box.countText = Text("countText", gift, 0.4f, 0, "");
		box.gemAnim = Anim("gemAnim", gift, -0.3f, 0, "gemAnimation");
		box.fxAnim = Anim("fxAnim", gift, 0, 0, "puffAnimation");
		rm.giftLinkObject = box;
		rm.gameLinkSprite = Sprite("gameLink", result, 5, 2.8f, "ad_tapspace");
		Click(rm.gameLinkSprite.gameObject, result, "OnResultGameLink");
		GameObject ads = Obj("adsLink", result, 5, 2.8f);
		AdsButton adsButton = ads.AddComponent<AdsButton>();
		adsButton.adsSprite = Button("adsSprite", ads, 0, 0, result, "OnAdsClick", "result_ads");
		adsButton.gemAnim1 = Anim("gemAnim1", ads, -0.8f, 0, "gemAnimation");
		adsButton.countText1 = Text("countText1", ads, -0.3f, 0, "");
		adsButton.gemAnim2 = Anim("gemAnim2", ads, 0.3f, 0, "gemAnimation");
		adsButton.countText2 = Text("countText2", ads, 0.8f, 0, "");
		rm.adsLinkObject = adsButton;
		rm.rateLinkObject = Button("rateLink", result, 5, 2.8f, result, "OnRateClick", "result_rate");

		GameObject buy = Obj("BUYPOPUP", result, 0, 0);
		BuyPopup bp = buy.AddComponent<BuyPopup>();
		Sprite("buyPopupBG", buy, 0, 0, "popup_bg");
		bp.arrowFrame = Sprite("arrowFrame", buy, 0, 1.9f, "popup_arrow").gameObject;
		bp.playerObject = Anim("playerObject", buy, -3, 0.5f, null).gameObject;
		bp.ballSpriteObject = Sprite("ballSpriteObject", buy, -2.6f, 0.3f, "ball_00").gameObject;
		bp.newSpriteObject = Sprite("newSpriteObject", buy, -3.6f, 1.2f, "result_new").gameObject;
		bp.nameObject = Text("nameObject", buy, 0, 1.3f, "").gameObject;
		bp.lvObject = Text("lvObject", buy, -1, 0.7f, "").gameObject;
		bp.levelArrowObject = Sprite("levelArrowObject", buy, 0.3f, 0.7f, "popup_up_arrow").gameObject;
		bp.lvupObject = Text("lvupObject", buy, 0.8f, 0.7f, "").gameObject;
		bp.skillSpriteObject = Sprite("skillSpriteObject", buy, -1.8f, 0.1f, "ui_skill_00").gameObject;
		bp.skillTextObject = Text("skillTextObject", buy, 0.5f, 0.1f, "").gameObject;
		bp.cooltimeObject = Text("cooltimeObject", buy, -1, -0.5f, "").gameObject;
		bp.cooltimeArrowObject = Sprite("cooltimeArrowObject", buy, 0.3f, -0.5f, "popup_up_arrow").gameObject;
		bp.lvupDetailObject = Text("lvupDetailObject", buy, 0.8f, -0.5f, "").gameObject;
		bp.speedTextObject = Text("speedTextObject", buy, -1, -1.1f, "").gameObject;
		bp.speedUpArrowObject = Sprite("speedUpArrowObject", buy, 0.3f, -1.1f, "popup_up_arrow").gameObject;
		bp.speedUpTextObject = Text("speedUpTextObject", buy, 0.8f, -1.1f, "").gameObject;
		bp.gem1Object = Sprite("gem1Object", buy, 2.4f, 0.7f, "gem_0_00").gameObject;
		bp.gem1TextObject = Text("gem1TextObject", buy, 3, 0.7f, "").gameObject;
		bp.buyObject = Button("buyButton", buy, 2.7f, -0.6f, buy, "OnBuyClick", "popup_buy");
		// The gem icon and price are children of the buy button, so their positions are relative
		// to it: (2.4, -0.6) and (3.0, -0.6) inside the popup.
		bp.gem2Object = Sprite("gem2Object", bp.buyObject, -0.3f, 0, "gem_0_00").gameObject;
		bp.gem2TextObject = Text("gem2TextObject", bp.buyObject, 0.3f, 0, "").gameObject;
		bp.messageObject = Text("messageObject", buy, 0, -1.7f, "").gameObject;
		Button("closeButton", buy, 4, 1.4f, buy, "OnCloseClick", "popup_close");
		// The whole buy popup is deactivated after it is built.
		buy.SetActive(false);

		GameObject chars = Obj("CHAR_PANEL", result, 0, 0);
		PlayerPanel panel = chars.AddComponent<PlayerPanel>();
		panel.playerButtonPrefab = playerButton;
		panel.selectBox = Sprite("selectBox", chars, 0, 1.3f, "result_select").gameObject;
		// Local x 12.8 + 4.2 = 17 under CHAR_PANEL, yet the object is stored on ResultMenu, not
		// PlayerPanel.
		rm.toUpdateObject = Text("toUpdateObject", chars, 12.8f + 4.2f, 1, "TO BE UPDATED").gameObject;
		// The arrows are children of RESULT rather than CHAR_PANEL, while their clicks go to the
		// PlayerPanel on CHAR_PANEL.
		panel.leftArrow = Button("leftArrow", result, -6, 1, chars, "OnLeftClick", "result_arrow_l");
		panel.leftArrowFx = Sprite("leftArrowFx", result, -6, 1, "result_arrow_l_fx").gameObject;
		panel.rightArrow = Button("rightArrow", result, 6, 1, chars, "OnRightClick", "result_arrow_r");
		panel.rightArrowFx = Sprite("rightArrowFx", result, 6, 1, "result_arrow_r_fx").gameObject;
	}

	static void BuildUI(GameObject g, GameObject skillCool)
	{
		GameObject uiObj = Obj("UI", g, 0, 0);
		IngameUI ui = uiObj.AddComponent<IngameUI>();
		ui.skillBackObject = Anim("skillBackObject", uiObj, -5.4f, 3.3f, "skillBackAnimation").gameObject;
		ui.skillObject = Sprite("skillObject", uiObj, -5.4f, 3.3f, "ui_skill_00").gameObject;
		ui.skillCoolPrefabObject = skillCool;
		ui.meterObject = Text("meterObject", uiObj, 0, 3.4f, "0").gameObject;
		ui.mObject = Text("mObject", uiObj, 0.8f, 3.4f, "m").gameObject;
		// Sends to the UI object, so IngameUI gets OnPauseClick. The menu and resume buttons below
		// do the same.
		ui.pauseButtonObject = Button("pauseButton", uiObj, 5.8f, 3.4f, uiObj, "OnPauseClick", "ui_pause");
		ui.rightArrow = Sprite("rightArrow", uiObj, 5.6f, 0, "ui_arrow").gameObject;
		ui.rightArrow.AddComponent<Animation>();
		// The left, right, jump and skill controls are bare sprites with no tk2dUIItem. "click"
		// cannot reach them; "touch NAME S" presses them through their screen point instead.
		ui.leftButton = Sprite("leftButton", uiObj, -5.4f, -3, "ui_left").gameObject;
		ui.rightButton = Sprite("rightButton", uiObj, -3.4f, -3, "ui_right").gameObject;
		ui.jumpButton = Sprite("jumpButton", uiObj, 5.4f, -3, "ui_jump").gameObject;
		ui.skillButton = Sprite("skillButton", uiObj, 3.6f, -3, "ui_skill").gameObject;
		GameObject pause = Obj("pausePanel", uiObj, 0, 0);
		Obj("pauseBG", pause, 0, 0, typeof(MeshFilter), typeof(Renderer));
		ui.menuButtonObject = Button("menuButton", pause, -1.5f, -1, uiObj, "OnMenuClick", "ui_menu");
		ui.resumeButtonObject = Button("resumeButton", pause, 1.5f, -1, uiObj, "OnResumeClick", "ui_resume");
		ui.pausePanel = pause;
	}

	static void BuildWorld(GameObject g, GameController gc, GameObject prefabs)
	{
		GameObject world = Obj("WORLD", g, 0, 0);
		// The hero starts at local (0.5, 6) under WORLD. The 0.5 matches Map's START_X. It gets a
		// 2D box collider and a Rigidbody2D.
		GameObject p = Obj("player", world, 0.5f, 6, typeof(BoxCollider2D), typeof(Rigidbody2D));
		AddSprite(p, "actor_00_stay_00");
		// The animator is added after AddSprite, so it drives the sprite and Renderer already
		// there. No library is set here.
		p.AddComponent<tk2dSpriteAnimator>();
		// Layer 0 is the value Map.defaultLayer is given below.
		p.layer = 0;
		Hero hero = p.AddComponent<Hero>();
		hero.skillEffectObject = Anim("skillEffectObject", p, 0, 0.5f, "fxAnimation").gameObject;
		hero.dustObject = Anim("dustObject", p, 0, 0, "puffAnimation").gameObject;
		hero.safeObject = Anim("safeObject", p, 0, 1.2f, "puffAnimation").gameObject;
		hero.skillRemainText = Text("skillRemainText", p, 0, 1.2f, "");
		hero.flyTargetObject = Obj("flyTargetObject", p, 0, 0);
		gc.ballAnim = Anim("Ball", world, 0, 0, "ballAnimation");
		gc.missileAnim1 = Anim("Missile1", world, 0, 0, "missileAnimation");
		gc.missileAnim2 = Anim("Missile2", world, 0, 0, "missileAnimation");

		GameObject mapObj = Obj("Map", world, 0, 0);
		Map map = mapObj.AddComponent<Map>();

		// A single rock prefab, which Map pools twice: once for floors and once for ceilings.
		// Commands.Show reads any Rock's MeshFilter bounds, which this MeshFilter supplies.
		GameObject rock = Obj("rock", prefabs, 0, 0, typeof(MeshFilter), typeof(Renderer), typeof(BoxCollider2D));
		Rock r = rock.AddComponent<Rock>();
		r.floorObject = Obj("floorObject", rock, 0, 0, typeof(MeshFilter), typeof(Renderer));
		r.effectObject = Sprite("effectObject", rock, 0, 0, "actor_03_skill_fx_0").gameObject;
		map.rockPrefab = rock;

		GameObject gem = Anim("gem", prefabs, 0, 0, "gemAnimation").gameObject;
		gem.tag = "GEM";
		// Square 2D triggers: 0.4 units for a gem and 0.6 units for a gem box.
		Trigger(gem, 0.4f);
		gem.AddComponent<Gem>().effectObject = Anim("effectObject", gem, 0, 0, "puffAnimation").gameObject;
		map.gemPrefab = gem;

		GameObject gemBox = Anim("gemBox", prefabs, 0, 0, "gemboxAnimation").gameObject;
		gemBox.tag = "GEMBOX";
		Trigger(gemBox, 0.6f);
		gemBox.AddComponent<GemBox>();
		map.gemBoxPrefab = gemBox;

		map.rockFragPrefab = Anim("rockFrag", prefabs, 0, 0, "puffAnimation").gameObject;
		map.rockFragPrefab.AddComponent<RockFrag>();
		map.dustPrefab = Sprite("dust", prefabs, 0, 0, "fx_4_00").gameObject;
		map.dustPrefab.AddComponent<Dust>();
		map.particlePrefab = Anim("particle", prefabs, 0, 0, "particleAnimation").gameObject;
		map.particlePrefab.AddComponent<Particle>();
		map.birdPrefab = Anim("bird", prefabs, 0, 0, "birdAnimation").gameObject;
		map.birdPrefab.AddComponent<Bird>();

		// A child of Map, so it is placed in Map's space. Its text floats 0.4 above it.
		DistanceIndicator di = Sprite("distanceIndicator", mapObj, 0, 0, "ui_best_line").gameObject.AddComponent<DistanceIndicator>();
		di.textObject = Text("textObject", di.gameObject, 0, 0.4f, "").gameObject;
		di.type = 0;
		map.distanceIndicator = di;
		MapEffect effect = Obj("mapEffect", mapObj, 0, 4).AddComponent<MapEffect>();
		effect.objectWidth = 12.8f;
		// Two fog sprites 12.8 apart, equal to objectWidth, so the copies lie edge to edge.
		effect.objects = new GameObject[] {
			Sprite("effect0", effect.gameObject, 0, 0, "fx_fog_0").gameObject,
			Sprite("effect1", effect.gameObject, 12.8f, 0, "fx_fog_0").gameObject,
		};
		map.mapEffect = effect;
		map.fadeObject = Sprite("fadeObject", mapObj, 0, 4, "dark").gameObject;
		// The same values as Map's field defaults, set here explicitly: ceiling rocks on 8, floor
		// rocks on 9.
		map.upRockLayer = 8;
		map.downRockLayer = 9;
		map.defaultLayer = 0;
	}

	// Helpers: an object at a local position under a parent, with components; a text; a sprite
	// (with the Renderer a tk2d sprite has); a sprite with an animator and its placeholder library;
	// a button (sprite and tk2dUIItem sending method to target).
	static GameObject Obj(string name, GameObject parent, float x, float y, params Type[] components)
	{
		// The parent is set before localPosition, so (x, y) is relative to the parent and z is 0.
		// Components are added in the order given, so MeshFilter comes before Renderer wherever
		// both are listed.
		GameObject o = new GameObject(name);
		if (parent != null) o.transform.parent = parent.transform;
		o.transform.localPosition = new Vector3(x, y, 0);
		foreach (Type t in components) o.AddComponent(t);
		return o;
	}

	static GameObject Cam(string name, GameObject parent, float x, float y)
	{
		GameObject o = Obj(name, parent, x, y, typeof(Camera));
		// Obj's z of 0 is replaced by -10. The camera keeps the given x and y.
		o.transform.localPosition = new Vector3(x, y, -10);
		return o;
	}

	static AudioClip Clip(string name)
	{
		// Only a name is set. Nothing here gives the clip any samples.
		return new AudioClip { name = name };
	}

	static tk2dTextMesh Text(string name, GameObject parent, float x, float y, string text)
	{
		tk2dTextMesh t = Obj(name, parent, x, y).AddComponent<tk2dTextMesh>();
		t.text = text;
		return t;
	}

	static tk2dSprite AddSprite(GameObject o, string sprite)
	{
		tk2dSprite s = o.AddComponent<tk2dSprite>();
		// A null sprite name leaves the sprite unset, which Anim relies on. A Renderer is added
		// only if the object lacks one, so objects built with typeof(Renderer) keep a single one.
		if (sprite != null) s.SetSprite(sprite);
		if (!o.GetComponent<Renderer>()) o.AddComponent<Renderer>();
		return s;
	}

	static tk2dSprite Sprite(string name, GameObject parent, float x, float y, string sprite)
	{
		return AddSprite(Obj(name, parent, x, y), sprite);
	}

	static tk2dSpriteAnimator Anim(string name, GameObject parent, float x, float y, string library)
	{
		GameObject o = Sprite(name, parent, x, y, null).gameObject;
		tk2dSpriteAnimator a = o.AddComponent<tk2dSpriteAnimator>();
		// With a null library the animator stays empty, as for playerPrefab and playerObject.
		// Otherwise it gets the placeholder library named here.
		if (library != null) a.Library = tk2dSpriteAnimation.Placeholder(library);
		return a;
	}

	static void Trigger(GameObject o, float size)
	{
		BoxCollider2D box = o.AddComponent<BoxCollider2D>();
		box.isTrigger = true;
		box.size = new Vector2(size, size);
	}

	static void Click(GameObject o, GameObject target, string method)
	{
		// Each click sends the named method to target, which may be the item itself, its panel, or
		// GameController's object.
		tk2dUIItem item = o.AddComponent<tk2dUIItem>();
		item.sendMessageTarget = target;
		item.SendMessageOnClickMethodName = method;
	}

	static GameObject Button(string name, GameObject parent, float x, float y, GameObject target, string method, string sprite)
	{
		// A button is a sprite plus Click, so it shows its sprite, and Commands.Find's button
		// filter, which needs a tk2dUIItem, accepts it.
		GameObject o = Sprite(name, parent, x, y, sprite).gameObject;
		Click(o, target, method);
		return o;
	}
}
