// One test a job of shared/jobs.md, each through the scenes the host builds.
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;
using static Play;

/// <summary>
/// Each test opens its own Play in a using block, so Dispose runs even when an assert throws; the
/// static CHEAT_ENABLED flag and the current culture are put back in finally blocks.
/// </summary>
public class JobTests
{
	[Fact]
	public void Job01_Start_TitleBlinksTouchToStartWhileTheCameraDrifts()
	{
		using (Play p = new Play())
		{
			// Half a second in, the text that show returns must already list the title prompt, and
			// the game must still be in the title state.
			Assert.Contains("text \"TOUCH TO START\"", p.Do("wait 0.5", "show"));
			Assert.Equal(GameController.STATE.ST_TITLE, Game.GetState());
			float x = Camera.main.transform.position.x;
			p.Do("wait 1");
			// After one more second the main camera must be about two units further right (1.9 to
			// 2.1 allowed), so its drift is roughly 2 units a second.
			Assert.InRange(Camera.main.transform.position.x - x, 1.9f, 2.1f);
			// At least one active Rock must sit more than 6 units to the right of the camera.
			Assert.Contains(Engine.AllObjects(), o => o.GetComponent<Rock>() && o.activeInHierarchy && o.transform.position.x > Camera.main.transform.position.x + 6);
		}
	}

	[Fact]
	public void Job02_Tutorial_ATapShowsItAndTheNextStartsTheRun()
	{
		using (Play p = new Play())
		{
			// The first tap on the title opens the tutorial panel rather than the run; only the
			// second tap reaches ST_PLAY and hides the panel.
			p.Do("wait 0.5", "tap");
			Assert.Equal(GameController.STATE.ST_TUTORIAL, Game.GetState());
			Assert.True(Game.tutorialPanel.activeSelf);
			p.Do("tap");
			Assert.Equal(GameController.STATE.ST_PLAY, Game.GetState());
			Assert.False(Game.tutorialPanel.activeSelf);
		}
	}

	[Fact]
	public void Job03_Run_TheHeroRunsLivesInTheHoleAndIsCrushedElsewhere()
	{
		using (Play p = new Play())
		{
			p.StartRun();
			// Holding the right button for half a second must carry the hero past x = 2.
			p.Do("touch rightButton 0.5");
			Assert.True(Hero.Instance.transform.position.x > 2);
			string shown = p.Do("show");
			Assert.Contains("rock ceiling x ", shown);
			Assert.Contains("rock floor x ", shown);
			Assert.Equal(Game.GetDistance().ToString(), Text("meterObject").text);
			Assert.True(Play.Hole().effectObject.activeSelf);
			// Two slams are survived inside the hole, and the hole still exists afterwards.
			p.SurviveSlams(2);
			Assert.NotNull(Play.Hole());
			// With no further input the hero must die within 600 frames, and the cap makes a hero
			// who never dies fail the assert instead of looping forever; the count stays at 2, so
			// the killing slam is not counted.
			for (int i = 0; i < 600 && !Hero.Instance.IsDead(); i++)
			{
				Engine.Frame();
			}
			Assert.True(Hero.Instance.IsDead());
			Assert.Equal(2, Game.GetSlamCount());
		}
	}

	[Fact]
	public void Job04_Gems_PickedUpGemsAreAddedToTheirCharacterAtTheEnd()
	{
		using (Play p = new Play())
		{
			p.StartRun();
			p.Do("wait 1");
			// The gem's id is used below as the character whose gem count changes.
			Gem gem = Engine.AllObjects().Select(o => o.GetComponent<Gem>()).First(g => g && g.IsActive());
			int id = gem.GetID();
			int before = User.Instance.GetGemCount(id);
			Assert.Contains("anim gem" + PlayerManager.Instance.GetDataByID(id).gemId + "Clip at ", p.Do("show"));
			// Putting the gem 0.4 above the hero makes the hero touch it: within 0.1 s the run
			// counts 1 for that id, and half a second later the gem is inactive.
			gem.transform.position = Hero.Instance.transform.position + new Vector3(0, 0.4f, 0);
			p.Do("wait 0.1");
			Assert.Equal(1, Game.GetGemCount(id));
			p.Do("wait 0.5");
			Assert.False(gem.IsActive());
			// The user's stored count rises by one only once the run has ended, and the share menu
			// then shows a +1 label.
			p.DieInRun();
			Assert.Equal(before + 1, User.Instance.GetGemCount(id));
			p.Do("click shareMenuButton", "wait 1");
			Assert.Contains(Engine.AllObjects(), o => o.name == "gemCountPrefab" && o.activeInHierarchy && o.GetComponent<tk2dTextMesh>().text == "+1");
		}
	}

	/// <summary>
	/// Runs once for each character id from 0 to 15; skill ids are one above character ids, so id 0
	/// expects skill 1.
	/// </summary>
	[Theory]
	[InlineData(0)] [InlineData(1)] [InlineData(2)] [InlineData(3)] [InlineData(4)] [InlineData(5)] [InlineData(6)] [InlineData(7)]
	[InlineData(8)] [InlineData(9)] [InlineData(10)] [InlineData(11)] [InlineData(12)] [InlineData(13)] [InlineData(14)] [InlineData(15)]
	public void Job05_Skills_EachCharactersSkillFiresAfterItsCooltime(int id)
	{
		using (Play p = new Play())
		{
			User.Instance.SetPlayerLevel(id, 1);
			Game.SetPlayerID(id);
			p.StartRun();
			int cooltime = PlayerManager.Instance.GetDataByID(id).GetCooltime(1);
			// One slam short of the cooltime no skill is active (-1), and one ui_skill_cooltime_0
			// sprite shows per slam survived: a cooltime of 3 gives two such sprites after two
			// slams.
			p.SurviveSlams(cooltime - 1);
			Assert.Equal(-1, Hero.Instance.GetActiveSkill());
			Assert.Equal(cooltime - 1, Engine.AllObjects().Count(o => o.activeInHierarchy && o.GetComponent<tk2dSprite>()
				&& o.GetComponent<tk2dSprite>().CurrentSprite.name == "ui_skill_cooltime_0"));
			// The next slam fires the skill and resets the cool count to 0; only characters 11, 14
			// and 15 get the skill button, and skills 5, 6 and 7 (characters 4 to 6) show no
			// remaining-time text.
			p.SurviveSlams(1);
			Assert.Equal(id + 1, Hero.Instance.GetActiveSkill());
			Assert.Equal(0, Game.GetCoolCount());
			Assert.Equal(id == 11 || id == 14 || id == 15, IngameUI.Instance.skillButton.activeSelf);
			p.Do("wait 0.1");
			Assert.Equal(id + 1 != 5 && id + 1 != 6 && id + 1 != 7, Hero.Instance.skillRemainText.gameObject.activeSelf);
		}
	}

	[Fact]
	public void Job06_Pause_StopsTimeAndTheMenuQuitsToTheResult()
	{
		using (Play p = new Play())
		{
			p.StartRun();
			AudioSource music = Game.gameObject.GetComponents<AudioSource>()[0];
			p.Do("click pauseButton");
			Assert.Equal(0, Time.timeScale);
			Assert.False(music.isPlaying);
			float x = Hero.Instance.transform.position.x, at = music.time;
			// With time stopped, holding right for half a second must leave the hero where it was.
			p.Do("touch rightButton 0.5");
			Assert.Equal(x, Hero.Instance.transform.position.x);
			p.Do("click resumeButton");
			Assert.Equal(1, Time.timeScale);
			Assert.True(music.isPlaying);
			// After resume the music must continue from its paused time, within 0.05 s, rather
			// than start over.
			Assert.InRange(music.time, at, at + 0.05f);
			Assert.Contains("sound bgm", p.Do("show"));
			// Going to the background also pauses, and escape resumes; a second escape pauses
			// again, and its menu button asks the quit_play question.
			p.Do("background");
			Assert.Equal(0, Time.timeScale);
			p.Do("key escape");
			Assert.Equal(1, Time.timeScale);
			p.Do("key escape", "click menuButton");
			Assert.Equal(Lang.Instance.Get("quit_play"), Text("messageTextObject").text);
			p.Do("click yesButton");
			Assert.Equal(GameController.STATE.ST_RESULT, Game.GetState());
			Assert.Equal(1, Time.timeScale);
		}
	}

	[Fact]
	public void Job07_EndOfRun_TheShareScreenShowsTheDistanceAndPictureAndShares()
	{
		using (Play p = new Play())
		{
			p.DieInRun();
			Assert.Equal(GameController.STATE.ST_SHARE, Game.GetState());
			int distance = Game.GetDistance();
			Assert.Equal(distance + "m", Text("distanceObj").text);
			Assert.Contains("TakeScreenShot", p.Log);
			Assert.NotNull(Active("shotSpriteRenderer").GetComponent<SpriteRenderer>().sprite);
			string shared = p.Do("click fbButton", "click twitterButton");
			// Each of the two share buttons writes one line carrying the distance text and
			// 533x533, so exactly two such lines are expected.
			Assert.Equal(2, shared.Split('\n').Count(l => l.Contains("run " + distance + "m!") && l.Contains("533x533")));
			p.Do("click shareMenuButton", "wait 1");
			Assert.Equal(GameController.STATE.ST_RESULT, Game.GetState());
		}
	}

	[Fact]
	public void Job08_Result_ShowsDistancesRecordCharactersAndOneLinkARun()
	{
		using (Play p = new Play())
		{
			p.ToResult();
			int distance = Game.GetDistance();
			Assert.Equal(distance.ToString(), Text("meterText").text);
			Assert.Equal(User.Instance.GetMaxDistance().ToString(), Text("maxMeterText").text);
			Assert.NotNull(Active("newRecordObject"));
			Assert.Equal(16, Engine.AllObjects().Count(o => o.GetComponent<PlayerButton>() && o.GetComponent<PlayerButton>().GetID() >= 0));
			Assert.NotNull(Active("giftLink"));
			p.Do("click rightArrow", "wait 1");
			// One right arrow must move the character panel to x = -12.8, checked to 3 decimal
			// places.
			Assert.Equal(-12.8f, PlayerPanel.Instance.transform.position.x, 3);
			p.Do("click playButton", "wait 1");
			// A second run shows the game link in place of the gift link, so the offered link
			// changes from run to run.
			p.ToResult();
			Assert.NotNull(Active("gameLink"));
			Assert.Null(Active("giftLink"));
		}
	}

	[Fact]
	public void Job09_Characters_SelectOpenTheCardUpgradeAndUnpaidPurchase()
	{
		using (Play p = new Play())
		{
			p.ToResult();
			User.Instance.SetPlayerLevel(3, 1);
			// Button numbers are one above character ids, so playerButton 4 is character 3; the
			// first click selects it without the buy popup, and a second click opens its card.
			p.Do("click playerButton 4");
			Assert.Equal(3, Game.GetPlayerID());
			Assert.Null(Active("BUYPOPUP"));
			p.Do("click playerButton 4");
			Assert.Equal(Lang.Instance.Get("player3"), Text("nameObject").text);
			p.Do("click buyButton");
			Assert.Equal(Lang.Instance.Get("not_enough_gem"), Text("messageObject").text);
			User.Instance.AddGem(3, 100);
			// Upgrading from level 1 costs the level-1 price, so 100 gems leave 100 - price.
			int price = PlayerManager.Instance.GetDataByID(3).GetLevelupGems(1);
			p.Do("click buyButton");
			Assert.Equal(2, User.Instance.GetPlayerLevel(3));
			Assert.Equal(100 - price, User.Instance.GetGemCount(3));
			// Character 5 is still locked and sells for $0.99; this test never sets PaysForTests,
			// and the purchase must log BillUtilPurchaseError, keep level 0 and leave character 3
			// chosen.
			p.Do("click closeButton", "click playerButton 6");
			Assert.Equal("$0.99", Text("gem2TextObject").text);
			Assert.Contains("BillUtilPurchaseError", p.Do("click buyButton"));
			Assert.Equal(0, User.Instance.GetPlayerLevel(5));
			Assert.Equal(3, Game.GetPlayerID());
		}
	}

	[Fact]
	public void Job10_LinkRewards_GiftVideoRateAndGameLinks()
	{
		using (Play p = new Play())
		{
			// Sums the gem counts of all 16 characters, so a reward is checked whichever
			// characters receive it.
			int Total() => Enumerable.Range(0, 16).Sum(User.Instance.GetGemCount);
			p.ToResult();
			int before = Total();
			p.Do("click giftSprite");
			Assert.Equal(before + 5, Total());
			// The gift pays 5 gems once, and a second click finds no active gift button and pays
			// nothing.
			Assert.Contains("no active button giftSprite", p.Do("click giftSprite"));
			Assert.Equal(before + 5, Total());
			User.Instance.linkIdx = 2;
			p.Do("click playButton", "wait 1");
			p.ToResult();
			int[] gems = Enumerable.Range(0, 16).Select(User.Instance.GetGemCount).ToArray();
			// A skipped video pays nothing, and a finished one gives 20 gems to exactly two
			// characters (40 in all) and then removes the button.
			Advertisement.ResultForTests = ShowResult.Skipped;
			p.Do("click adsSprite");
			Assert.Equal(gems.Sum(), Total());
			Advertisement.ResultForTests = ShowResult.Finished;
			p.Do("click adsSprite");
			Assert.Equal(2, Enumerable.Range(0, 16).Count(i => User.Instance.GetGemCount(i) == gems[i] + 20));
			Assert.Contains("no active button adsSprite", p.Do("click adsSprite"));
			Assert.Equal(gems.Sum() + 40, Total());
			User.Instance.linkIdx = 0;
			p.Do("click playButton", "wait 1");
			p.ToResult();
			before = Total();
			p.Do("click giftSprite");
			Assert.Equal(before + 5, Total());
			User.Instance.linkIdx = 3;
			p.Do("click playButton", "wait 1");
			p.ToResult();
			Assert.Contains("OpenURL market://", p.Do("click rateLink"));
			Assert.True(User.Instance.IsRated());
		}
	}

	[Fact]
	public void Job11_Ads_AnInterstitialBeforeARunOnceThePlayCountAllowsUnlessRemoved()
	{
		using (Play p = new Play())
		{
			p.ToResult();
			Assert.DoesNotContain("ShowAds", p.Do("click playButton", "wait 1"));
			// Setting the play count to GameConfig.MIN_PLAY_COUNT_FOR_ADS makes the next start
			// show an ad, and the run begins once it closes.
			User.Instance.UpdatePlayData(GameConfig.MIN_PLAY_COUNT_FOR_ADS);
			p.ToResult();
			string shown = p.Do("click playButton", "wait 1");
			Assert.Contains("ShowAds", shown);
			Assert.Contains("OnAdsClosed", shown);
			Assert.Equal(GameController.STATE.ST_PLAY, Game.GetState());
			p.DieInRun();
			p.Do("click shareMenuButton", "wait 1", "click optionButton", "wait 1");
			// With billing set to pay, buying no-ads hides its button, and no later run shows an
			// ad.
			AndroidJavaObject.PaysForTests = true;
			p.Do("click noAdsButton");
			Assert.True(User.Instance.IsAdsRemoved());
			Assert.Null(Active("noAdsButton"));
			Assert.DoesNotContain("ShowAds", p.Do("click optionBackButton", "wait 1", "click playButton", "wait 1"));
		}
	}

	[Fact]
	public void Job12_Options_SoundVibrationAndLanguageToggleAndAreKept()
	{
		using (Play p = new Play())
		{
			p.ToResult();
			p.Do("click optionButton", "wait 1", "click soundButton", "click vibrateButton", "click langButton");
			Assert.Equal(0, AudioListener.volume);
			Assert.Equal("result_sound_off", Active("soundButton").GetComponent<tk2dSprite>().CurrentSprite.name);
			Assert.Equal("result_vibe_on", Active("vibrateButton").GetComponent<tk2dSprite>().CurrentSprite.name);
			Assert.Equal("한국어", Text("langButton").text);
			Assert.Equal("result_05_ko", Active("optionBackButton").GetComponent<tk2dSprite>().CurrentSprite.name);
			// Quitting and starting again must bring back all three options from storage, along
			// with zero volume and the Korean result labels.
			Engine.Quit();
			p.Start();
			Assert.Equal(0, Option.Instance.Get(OptionData.SOUND));
			Assert.Equal(1, Option.Instance.Get(OptionData.VIBRATION));
			Assert.Equal((int)Language.KO, Option.Instance.Get(OptionData.LANG));
			Assert.Equal(0, AudioListener.volume);
			Assert.Equal("거리", Game.transform.Find("RESULT").Find("distObject").GetComponent<tk2dTextMesh>().text);
		}
	}

	[Fact]
	public void Job13_Credit_ItsLinksAndBack()
	{
		using (Play p = new Play())
		{
			p.ToResult();
			p.Do("click creditButton", "wait 1");
			Assert.Equal(GameController.STATE.ST_CREDIT, Game.GetState());
			string opened = p.Do("click tapSpaceButton", "click templarButton", "click imgButton");
			Assert.Equal(3, opened.Split('\n').Count(l => l.StartsWith("OpenURL ")));
			p.Do("click creditBackButton", "wait 1");
			Assert.Equal(GameController.STATE.ST_RESULT, Game.GetState());
			Assert.Null(Active("CREDIT"));
		}
	}

	[Fact]
	public void Job14_GooglePlay_SignInLeaderboardsAndAchievements()
	{
		using (Play p = new Play())
		{
			Assert.Contains("ServiceAPI sign-in True", p.Log);
			Assert.Equal(1, User.Instance.gpsLoginState);
			Assert.Null(Active("gpButton"));
			p.ToResult();
			int distance = Game.GetDistance();
			// The distance must be reported to the max-distance board and to the board at index 0
			// of leaderboardMaxHeros.
			Assert.Contains("ReportScore " + distance + " " + GameConfig.leaderboardMaxDistance, p.Log);
			Assert.Contains("ReportScore " + distance + " " + GameConfig.leaderboardMaxHeros[0], p.Log);
			User.Instance.AddGem(2, 100);
			// Buying character 2 reports its unlock achievement, and the Social stub then lists
			// the best score and 100 for that achievement.
			string reported = p.Do("click playerButton 3", "click buyButton");
			Assert.Contains("ReportProgress " + GameConfig.achievementUnlocks[2], reported);
			p.Do("click closeButton");
			Assert.Contains("Leaderboards: " + GameConfig.leaderboardMaxDistance + " " + distance, p.Do("click rankingButton"));
			Assert.Contains("Achievements: " + GameConfig.achievementUnlocks[2] + " 100", p.Do("click achievementButton"));
		}
	}

	[Fact]
	public void Job15_Saving_DataAndOptionsComeBackAndPurchasesThroughBilling()
	{
		using (Play p = new Play())
		{
			p.ToResult();
			int distance = Game.GetDistance();
			AndroidJavaObject.PaysForTests = true;
			p.Do("click playerButton 6", "click buyButton");
			Assert.Equal(1, User.Instance.GetPlayerLevel(5));
			Engine.Quit();
			p.Start();
			Assert.Equal(distance, User.Instance.GetMaxDistance());
			Assert.Equal(1, User.Instance.GetTotalPlayCount());
			// With the prefs file deleted the record is gone, but character 5 and ad removal must
			// still come back, so they cannot depend on that file alone.
			File.Delete(Path.Combine(p.Folder, "PlayerPrefs.json"));
			p.Start();
			Assert.Equal(0, User.Instance.GetMaxDistance());
			Assert.Equal(1, User.Instance.GetPlayerLevel(5));
			Assert.True(User.Instance.IsAdsRemoved());
		}
	}

	[Fact]
	public void Job16_BackKey_QuitPromptPopupAndCardCloseAndBackFromScreens()
	{
		using (Play p = new Play())
		{
			p.DieInRun();
			p.Do("key escape", "wait 1");
			Assert.Equal(GameController.STATE.ST_RESULT, Game.GetState());
			p.Do("click playerButton 2");
			Assert.NotNull(Active("BUYPOPUP"));
			// Back closes the card popup first; the next back opens the quit_game prompt, and a
			// third closes it.
			p.Do("key escape");
			Assert.Null(Active("BUYPOPUP"));
			p.Do("key escape");
			Assert.Equal(Lang.Instance.Get("quit_game"), Text("messageTextObject").text);
			p.Do("key escape");
			Assert.Null(Active("POPUP"));
			// Back also returns to the result from the credit and option screens, and back
			// followed by yes finally asks the engine to quit.
			p.Do("click creditButton", "wait 1", "key escape", "wait 1");
			Assert.Equal(GameController.STATE.ST_RESULT, Game.GetState());
			p.Do("click optionButton", "wait 1", "key escape", "wait 1");
			Assert.Equal(GameController.STATE.ST_RESULT, Game.GetState());
			p.Do("key escape", "click yesButton");
			Assert.True(Engine.QuitRequested);
		}
	}

	[Fact]
	public void Job17_Analytics_EventsGoThroughTheAndroidHub()
	{
		using (Play p = new Play())
		{
			p.DieInRun();
			Assert.Contains("Android LogEvent_CH " + Game.GetDistance() + " 0 0", p.Log);
			p.Do("click fbButton", "click shareMenuButton", "wait 1", "click giftSprite");
			User.Instance.AddGem(1, 100);
			p.Do("click playerButton 2", "click buyButton");
			foreach (string e in new[] { "share_fb", "giftlink_0", "giftlink", "upgrade: id1 1" })
			{
				// The trailing newline makes each match end exactly, so "giftlink" cannot be
				// satisfied by the giftlink_0 line.
				Assert.Contains("Android LogEvent " + e + "\n", p.Log);
			}
		}
	}

	[Fact]
	public void Job18_Data_LoadsFromResourcesAndADamagedFileEndsTheGame()
	{
		using (Play p = new Play())
		{
			Assert.Equal(16, Enumerable.Range(0, 16).Count(i => PlayerManager.Instance.GetDataByID(i).GetSkillID() == i + 1));
			Assert.NotNull(MapManager.Instance.GetData(0).gemData);
			Assert.False(Engine.QuitRequested);
			// Collects four timing values from each of the first 40 map entries, 160 in all.
			float[] Phases() => Enumerable.Range(0, 40).Select(MapManager.Instance.GetData).SelectMany(d => new[] { d.downVelY, d.upStopDuration, d.upShakeDuration, d.downStopDuration }).ToArray();
			float[] phases = Phases();
			CultureInfo culture = CultureInfo.CurrentCulture;
			// German culture writes decimals with a comma, so reading the same 160 values again
			// after a restart under it requires the data to be parsed without the current culture.
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			try
			{
				p.Start();
				Assert.Equal(phases, Phases());
			}
			finally
			{
				CultureInfo.CurrentCulture = culture;
			}
			Commands.Start();
			// The Resources stub returns a registered asset ahead of any file, so this bad text
			// takes the place of the map; two frames later the load must have failed and the
			// engine asked to quit.
			Resources.Register("map", new TextAsset("not the map"));
			Engine.Frame();
			Engine.Frame();
			Assert.Contains("ExitOnError: MapData.Load", p.Log);
			Assert.True(Engine.QuitRequested);
		}
	}

	[Fact]
	public void Job19_Demo_ExpiredShowsDemoExpiredAndQuitsAfterTenSeconds()
	{
		using (Play p = new Play("Demo"))
		{
			Assert.Contains("gui DEMO EXPIRED: Quit....", p.Do("show"));
			// The demo must quit after about ten seconds: not by 9.8 s, but by 10.2 s.
			p.Do("wait 9.8");
			Assert.False(Engine.QuitRequested);
			p.Do("wait 0.4");
			Assert.True(Engine.QuitRequested);
		}
	}

	[Fact]
	public void Job20_DebugOverlays_CheatButtonsOnlyWhenEnabledAndTheOthersRun()
	{
		using (Play p = new Play("Cheat", "HUDFPS", "Button", "MeshTest", "RockTest"))
		{
			string shown = p.Do("wait 1", "show");
			// The cheat buttons stay hidden while CHEAT_ENABLED is false, while the frame-rate
			// overlay shows 50.00 FPS.
			Assert.DoesNotContain("gui GEM + 100", shown);
			Assert.Contains("gui 50.00 FPS", shown);
			GameConfig.CHEAT_ENABLED = true;
			try
			{
				// GEM + 100 gives character 4 a hundred gems and Unlock Players sets it to level
				// 1, and CLEAR DATA puts both back to 0.
				p.Do("gui GEM + 100", "gui Unlock Players");
				Assert.Equal(100, User.Instance.GetGemCount(4));
				Assert.Equal(1, User.Instance.GetPlayerLevel(4));
				p.Do("gui CLEAR DATA");
				Assert.Equal(0, User.Instance.GetGemCount(4));
				Assert.Equal(0, User.Instance.GetPlayerLevel(4));
			}
			finally
			{
				GameConfig.CHEAT_ENABLED = false;
			}
		}
	}

	[Fact]
	public void Job21_Util_HashCheckedIntXsAndDc()
	{
		using (Play p = new Play())
		{
			Assert.Equal("d41d8cd98f00b204e9800998ecf8427e", Util.Md5Sum(""));
			Directory.CreateDirectory(p.Folder);
			// The file pairs best with the hash of its own value, and forged with the hash of 101
			// beside a value of 100; it is written before Engine.Reset, which the test relies on
			// to read the prefs from it.
			File.WriteAllText(Path.Combine(p.Folder, "PlayerPrefs.json"), "{\"best\":100,\"bestHash\":\"" + Util.GetIntHash(100)
				+ "\",\"forged\":100,\"forgedHash\":\"" + Util.GetIntHash(101) + "\"}");
			Engine.Reset();
			Assert.Equal(100, Util.GetIntValue("best", "bestHash", 7));
			// A hash that does not match, or a missing key, gives back the default 7.
			Assert.Equal(7, Util.GetIntValue("forged", "forgedHash", 7));
			Assert.Equal(7, Util.GetIntValue("missing", "missingHash", 7));
			// xs applied twice must give the input back, while applying it once must change it.
			Assert.Equal("{\"a\":1}", Util.xs(Util.xs("{\"a\":1}")));
			Assert.NotEqual("{\"a\":1}", Util.xs("{\"a\":1}"));
			Assert.Equal("hi", Util.dc("aGk="));
		}
	}
}
