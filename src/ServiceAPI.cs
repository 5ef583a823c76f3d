using UnityEngine;
using System;
using GooglePlayGames;

/// <summary>
/// Google Play Games: sign-in, the leaderboards and the achievements whose ids GameConfig holds.
/// Nothing is reported while the player is signed out.
/// </summary>
public class ServiceAPI : MonoBehaviour
{
	public static ServiceAPI Instance;

	// The distance achievements, in step with their thresholds in metres.
	private static int[] distanceSteps = new int[] { 100, 200, 300, 400, 500, 600, 700, 1000 };
	private static string[] distanceAchievements = new string[] {
		GameConfig.achievement100m, GameConfig.achievement200m, GameConfig.achievement300m,
		GameConfig.achievement400m, GameConfig.achievement500m, GameConfig.achievement600m,
		GameConfig.achievement700m, GameConfig.achievement1000m
	};

	void Awake()
	{
		Instance = this;
	}

	public void Init(Action success, Action fail)
	{
		PlayGamesPlatform.Activate();
		SignIn(success, fail);
	}

	void SignIn(Action success, Action fail)
	{
		Social.localUser.Authenticate((bool signedIn) => {
			Util.d("ServiceAPI sign-in " + signedIn);
			// The sign-in button shows only while signed out.
			if (ResultMenu.Instance)
			{
				ResultMenu.Instance.UpdateGooglePlayButton(!signedIn);
			}
			if (signedIn)
			{
				success();
			}
			else
			{
				fail();
			}
		});
	}

	bool IsSignedIn()
	{
		return Social.localUser.authenticated;
	}

	void ReportScore(int score, string board)
	{
		Social.ReportScore(score, board, (bool done) => {});
	}

	void Unlock(string achievement)
	{
		Social.ReportProgress(achievement, 100.0, (bool done) => {});
	}

	public void UpdateWithDistance(int player, int distance)
	{
		if (!IsSignedIn())
		{
			return;
		}
		ReportScore(distance, GameConfig.leaderboardMaxHeros[player]);
		ReportDistance(distance);
	}

	void ReportDistance(int distance)
	{
		ReportScore(distance, GameConfig.leaderboardMaxDistance);
		for (int i = 0; i < distanceSteps.Length; i++)
		{
			if (distance >= distanceSteps[i])
			{
				Unlock(distanceAchievements[i]);
			}
		}
	}

	/// <summary>
	/// Level 1 unlocks the character (character 0 has no unlock achievement), the top level
	/// counts for the max level one, and all sixteen unlocked for the last.
	/// </summary>
	public void UpdateWithLevelup(int id, int level)
	{
		if (!IsSignedIn())
		{
			return;
		}
		if (level >= 1 && GameConfig.achievementUnlocks[id] != null)
		{
			Unlock(GameConfig.achievementUnlocks[id]);
		}
		if (level == GameConfig.MAX_LEVEL)
		{
			Unlock(GameConfig.achievementMaxLevel);
		}
		for (int i = 0; i < GameConfig.CHAR_COUNT; i++)
		{
			if (User.Instance.GetPlayerLevel(i) < 1)
			{
				return;
			}
		}
		Unlock(GameConfig.achievementUnlockAll);
	}

	/// <summary>
	/// Reports what the saved data already holds, so progress made while signed out catches up.
	/// </summary>
	public void UpdateWithCurrent()
	{
		if (!IsSignedIn())
		{
			return;
		}
		ReportDistance(User.Instance.GetMaxDistance());
		for (int i = 0; i < GameConfig.CHAR_COUNT; i++)
		{
			UpdateWithLevelup(i, User.Instance.GetPlayerLevel(i));
		}
	}

	public void OnGooglePlayButton()
	{
		if (IsSignedIn())
		{
			return;
		}
		SignIn(() => {
			User.Instance.gpsLoginState = 1;
			UpdateWithCurrent();
		}, () => {
			User.Instance.gpsLoginState = 2;
		});
	}

	public void OnLeaderboardButton()
	{
		if (IsSignedIn())
		{
			Social.ShowLeaderboardUI();
		}
		else
		{
			OnGooglePlayButton();
		}
	}

	public void OnAchievementButton()
	{
		if (IsSignedIn())
		{
			Social.ShowAchievementsUI();
		}
		else
		{
			OnGooglePlayButton();
		}
	}
}
