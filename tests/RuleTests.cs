// The rules, branches and error paths the jobs rest on, grouped by part.
using System.Linq;
using UnityEngine;
using Xunit;
using static Play;

/// <summary>
/// Tests the rules of User, Option, Lang, CsvParser, the loaded data, the result and buy menus, the
/// hero's skills and the escape key, each group named by its test prefix. Most tests open a Play,
/// which starts the game on a fresh save folder; the CsvParser test calls the parser directly.
/// Tests of saved values call Engine.Quit and then p.Start to restart the game on the same data.
/// </summary>
public class RuleTests
{
	[Fact]
	public void User_SkusUnlockOnlyValidCharactersAndUpgradesFollowLevelGemsAndCash()
	{
		using (Play p = new Play())
		{
			User user = User.Instance;
			// Neither the malformed SKU nor item_char_16 unlocks any of characters 1 to 15, whose
			// summed levels stay 0, but the test expects ads to be removed afterwards.
			user.UpdateWithSku("item_char_x");
			user.UpdateWithSku("item_char_16");
			Assert.Equal(0, Enumerable.Range(1, 15).Sum(user.GetPlayerLevel));
			Assert.True(user.IsAdsRemoved());
			user.SetPlayerLevel(3, 2);
			// Buying a character that is already at level 2 leaves it at 2.
			user.UpdateWithSku("item_char_3");
			Assert.Equal(2, user.GetPlayerLevel(3));
			// Level 8 is refused and the level stays 2, while level 7, set further down, is
			// accepted.
			user.SetPlayerLevel(3, 8);
			Assert.Equal(2, user.GetPlayerLevel(3));
			// On a fresh save, character 5 can be upgraded and character 4 cannot until it holds
			// the gems its first level-up costs.
			Assert.True(user.IsUpgradable(5));
			Assert.False(user.IsUpgradable(4));
			user.AddGem(4, PlayerManager.Instance.GetDataByID(4).GetLevelupGems(0));
			Assert.True(user.IsUpgradable(4));
			user.SetPlayerLevel(4, 7);
			// At level 7, even 1000 more gems do not make the character upgradable.
			user.AddGem(4, 1000);
			Assert.False(user.IsUpgradable(4));
			// Gem counts stop at 0: 1000 plus the first cost minus 5000 gives 0, not a negative
			// count.
			user.AddGem(4, -5000);
			Assert.Equal(0, user.GetGemCount(4));
		}
	}

	[Fact]
	public void Option_DefaultsUntilSavedAndTheLastHeroOnlyIfUnlocked()
	{
		using (Play p = new Play())
		{
			Assert.Equal(1, Option.Instance.Get(OptionData.SOUND));
			Assert.Equal(0, Option.Instance.Get(OptionData.VIBRATION));
			Assert.Equal((int)Language.US, Option.Instance.Get(OptionData.LANG));
			// Character 9 is locked, so after the restart LAST_PLAYER still reads 9 but the chosen
			// hero falls back to 0.
			Game.SetPlayerID(9);
			Engine.Quit();
			p.Start();
			Assert.Equal(9, Option.Instance.Get(OptionData.LAST_PLAYER));
			Assert.Equal(0, Game.GetPlayerID());
		}
	}

	[Fact]
	public void Lang_SpriteSuffixAndUnknownKeys()
	{
		using (Play p = new Play())
		{
			Assert.Equal("ui_menu", Lang.Instance.GetResource("ui_menu"));
			// An unknown key yields the empty string.
			Assert.Equal("", Lang.Instance.Get("no_such_key"));
			Option.Instance.Set(OptionData.LANG, (int)Language.KO);
			// The new language takes effect only after Load; with KO, sprite names get the _ko
			// suffix.
			Lang.Instance.Load();
			Assert.Equal("ui_menu_ko", Lang.Instance.GetResource("ui_menu"));
			Assert.Equal("레벨", Lang.Instance.Get(Lang.LEVEL));
		}
	}

	[Fact]
	public void CsvParser_QuotedCommasDoubledQuotesAndRaggedRows()
	{
		// The grid is indexed [column, row]; the quoted cells keep their comma and turn doubled
		// quotes into single ones.
		string[,] grid = CsvParser.SplitCsvGrid("a,\"b, c\",\"say \"\"hi\"\"\"\nd\n");
		Assert.Equal("b, c", grid[1, 0]);
		Assert.Equal("say \"hi\"", grid[2, 0]);
		Assert.Equal("d", grid[0, 1]);
		// The row holding only "d" has no second cell, so that slot is null.
		Assert.Null(grid[1, 1]);
		// For this two-line input, the row dimension's upper bound is 3.
		Assert.Equal(3, grid.GetUpperBound(1));
	}

	[Fact]
	public void Data_EveryCharacterPhaseGemPatternAndTextLoads()
	{
		using (Play p = new Play())
		{
			// Characters 0 to 15 must each load with their own ID, a gem ID in range and a level-1
			// cooltime of 1 to 10.
			for (int i = 0; i < 16; i++)
			{
				PlayerData data = PlayerManager.Instance.GetDataByID(i);
				Assert.Equal(i, data.GetID());
				Assert.InRange(data.gemId, 0, Gem.MAX_GEM_ID);
				Assert.InRange(data.GetCooltime(1), 1, 10);
			}
			Assert.Equal(0, PlayerManager.Instance.GetDataByID(0).GetCash());
			MapData last = MapManager.Instance.GetData(100);
			// The last phase's downVelY must exceed that of phase 0.
			Assert.True(last.downVelY > MapManager.Instance.GetData(0).downVelY);
			for (int i = 0; i <= last.phase; i++)
			{
				Assert.Equal(i, MapManager.Instance.GetData(i).phase);
				Assert.NotNull(MapManager.Instance.GetData(i).gemData);
			}
			// Besides the fixed keys, the list adds player0–15, skill1–16 and a cash key for each
			// non-zero character price; every one must have non-empty text in both languages.
			string[] keys = new[] { Lang.QUIT_PLAY, Lang.QUIT_GAME, Lang.DISTANCE, Lang.MAX_DISTANCE, Lang.LANGUAGE,
				Lang.LANGUAGE_VAL, Lang.NOT_ENOUGH_GEM, Lang.TO_BE_UPDATED, Lang.LEVEL, Lang.COOLTIME, Lang.SPEED }
				.Concat(Enumerable.Range(0, 16).Select(i => "player" + i))
				.Concat(Enumerable.Range(1, 16).Select(i => "skill" + i))
				.Concat(Enumerable.Range(0, 16).Select(i => PlayerManager.Instance.GetDataByID(i).GetCash())
					.Where(c => c > 0).Select(c => "cash" + c)).ToArray();
			foreach (int lang in new[] { (int)Language.US, (int)Language.KO })
			{
				Option.Instance.Set(OptionData.LANG, lang);
				Lang.Instance.Load();
				Assert.All(keys, k => Assert.NotEqual("", Lang.Instance.Get(k)));
			}
		}
	}

	[Fact]
	public void ResultMenu_TheGiftGoesOnlyToCharactersBelowTheTopLevel()
	{
		using (Play p = new Play())
		{
			for (int i = 0; i < 16; i++)
			{
				// Every character except 8 is at the top level, so character 8 is the only one the
				// gift can go to.
				User.Instance.SetPlayerLevel(i, i == 8 ? 3 : User.MAX_PLAYER_LEVEL);
			}
			Engine.Quit();
			// SaveData after Quit writes the levels just set, so the restart reads them.
			User.Instance.SaveData();
			p.Start();
			p.ToResult();
			int before = User.Instance.GetGemCount(8);
			p.Do("click giftSprite");
			Assert.Equal(before + GameConfig.GIFT_GEM_COUNT, User.Instance.GetGemCount(8));
		}
	}

	[Fact]
	public void ResultMenu_LinksTakeTurnsAndRatedPlayersGetTheGift()
	{
		using (Play p = new Play())
		{
			string[] links = { "giftLink", "gameLink", "adsLink", "rateLink" };
			// Runs 0 to 3 each show one link in turn, run 4 shows none, and run 5, rated with
			// linkIdx 3, shows giftLink where rateLink would be.
			for (int run = 0; run < 6; run++)
			{
				if (run == 5)
				{
					User.Instance.SetRated(true);
					User.Instance.linkIdx = 3;
				}
				p.ToResult();
				string[] shown = links.Where(l => Active(l)).ToArray();
				string expected = run == 4 ? null : run == 5 ? "giftLink" : links[run];
				Assert.Equal(expected == null ? new string[0] : new[] { expected }, shown);
				if (run == 1)
				{
					Assert.Equal("ad_templar", Active("gameLink").GetComponent<tk2dSprite>().CurrentSprite.name);
					Assert.Contains("OpenURL market://", p.Do("click gameLink"));
				}
				// The play button starts the next run, so the following ToResult dies in a new
				// run.
				p.Do("click playButton", "wait 1");
			}
		}
	}

	[Fact]
	public void BuyPopup_TheCardFollowsTheLevel()
	{
		using (Play p = new Play())
		{
			p.ToResult();
			PlayerData data = PlayerManager.Instance.GetDataByID(2);
			// Button 3 opens the card of character ID 2: at level 1 it shows the first level-up
			// cost, no next level and a buy button dimmed to red 0.5.
			p.Do("click playerButton 3");
			Assert.Equal(data.GetLevelupGems(0).ToString(), Text("gem2TextObject").text);
			Assert.Equal(Lang.Instance.Get("level") + " 1", Text("lvObject").text);
			Assert.Null(Active("lvupObject"));
			Assert.Equal(0.5f, Active("buyButton").GetComponent<tk2dSprite>().color.r);
			User.Instance.SetPlayerLevel(2, 3);
			p.Do("click closeButton", "click playerButton 3", "click playerButton 3");
			// At level 3 the card shows level 4 as next, with its cooltime, and the upgrade sprite
			// on the buy button.
			Assert.Equal("4", Text("lvupObject").text);
			Assert.Equal(data.GetCooltime(4).ToString(), Text("lvupDetailObject").text);
			Assert.Equal("popup_upgrade", Active("buyButton").GetComponent<tk2dSprite>().CurrentSprite.name);
			User.Instance.SetPlayerLevel(2, 7);
			p.Do("click closeButton", "click playerButton 3", "click playerButton 3");
			// At level 7 neither the buy button nor the next level is shown.
			Assert.Null(Active("buyButton"));
			Assert.Null(Active("lvupObject"));
		}
	}

	[Fact]
	public void Hero_FallingOutDiesAndTheShieldBreaksTheCeilingInstead()
	{
		using (Play p = new Play())
		{
			p.StartRun();
			Hero.Instance.SetActiveSkill(PlayerData.SKILL_SHIELD);
			// A skill duration of 100 keeps the shield up through the first slam, so the hero is
			// neither dead nor logged as DEAD.
			Game.skillDuration = 100;
			for (int i = 0; i < 600 && Game.GetSlamCount() < 1; i++)
			{
				Engine.Frame();
			}
			Assert.False(Hero.Instance.IsDead());
			Assert.DoesNotContain("DEAD", p.Log);
			// 4.5 below baseY the hero dies within 0.1 seconds although the shield is active.
			Hero.Instance.transform.position = new Vector3(Hero.Instance.transform.position.x, Map.Instance.baseY - 4.5f, 0);
			p.Do("wait 0.1");
			Assert.True(Hero.Instance.IsDead());
		}
	}

	[Fact]
	public void Hero_TheFlightFliesWhileRightIsHeldAndTheTeleportLeapsAheadAndEnds()
	{
		using (Play p = new Play())
		{
			p.StartRun();
			p.Do("wait 0.5");
			float x = Hero.Instance.transform.position.x;
			Game.StartSkill(PlayerData.SKILL_FLY);
			p.Do("wait 0.5");
			// With flight on and no input, the hero stays at the same x for half a second; only
			// holding rightButton moves it more than 1 unit.
			Assert.Equal(x, Hero.Instance.transform.position.x);
			p.Do("touch rightButton 1");
			Assert.True(Hero.Instance.transform.position.x > x + 1);
			Game.EndSkill(PlayerData.SKILL_FLY);
			p.Do("wait 1");
			x = Hero.Instance.transform.position.x;
			Game.StartSkill(PlayerData.SKILL_3D);
			p.Do("wait 2");
			// The teleport carries the hero more than 2 units within 2 seconds and then clears the
			// active skill to -1.
			Assert.True(Hero.Instance.transform.position.x > x + 2);
			Assert.Equal(-1, Hero.Instance.GetActiveSkill());
		}
	}

	[Fact]
	public void Hero_TheZombieSkillRevivesACrushedHero()
	{
		using (Play p = new Play())
		{
			p.StartRun();
			Hero.Instance.SetActiveSkill(PlayerData.SKILL_REBIRTH);
			for (int i = 0; i < 600 && Game.GetSlamCount() < 1; i++)
			{
				Engine.Frame();
			}
			Assert.False(Hero.Instance.IsDead());
			// Under the rebirth skill, the first slam logs DEAD ZOMBIE but leaves the hero alive;
			// within 3 seconds ZOMBIE REBIRTH is logged and the skill is cleared.
			Assert.Contains("DEAD ZOMBIE", p.Log);
			p.Do("wait 3");
			Assert.Contains("ZOMBIE REBIRTH", p.Log);
			Assert.Equal(-1, Hero.Instance.GetActiveSkill());
		}
	}

	[Fact]
	public void GameController_EscapeClosesThePopupThenResumesThenPauses()
	{
		using (Play p = new Play())
		{
			p.StartRun();
			p.Do("click pauseButton", "click menuButton");
			Assert.True(Game.popup.IsOpen());
			// The first escape closes the popup but keeps the game paused, the second resumes it
			// and the third pauses again.
			p.Do("key escape");
			Assert.False(Game.popup.IsOpen());
			Assert.Equal(0, Time.timeScale);
			p.Do("key escape");
			Assert.Equal(1, Time.timeScale);
			p.Do("key escape");
			Assert.Equal(0, Time.timeScale);
			// Going to the background while paused keeps the time scale at 0 and the play state
			// unchanged.
			p.Do("background");
			Assert.Equal(0, Time.timeScale);
			Assert.Equal(GameController.STATE.ST_PLAY, Game.GetState());
		}
	}
}
