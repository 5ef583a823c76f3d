// Stand-in for Unity's Social API as Google Play Games backs it: a local player who signs in at
// once, and leaderboard scores and achievement progress kept (best per id) and logged.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		bool authenticated { get; }
		void Authenticate(Action<bool> callback);
	}
}

namespace UnityEngine
{
	public static class Social
	{
		class LocalUser : ILocalUser
		{
			public bool authenticated { get; set; }

			/// <summary>
			/// Sign-in always succeeds at once and the callback always gets true, whereas a real
			/// Social backend can fail or wait on the player.
			/// </summary>
			public void Authenticate(Action<bool> callback)
			{
				authenticated = true;
				Debug.Log("Social.localUser signed in");
				if (callback != null)
					callback(true);
			}
		}

		static LocalUser user = new LocalUser();
		static readonly Dictionary<string, long> scores = new Dictionary<string, long>();
		static readonly Dictionary<string, double> progress = new Dictionary<string, double>();

		static Social()
		{
			Engine.OnReset += () => { user = new LocalUser(); scores.Clear(); progress.Clear(); };
		}

		public static ILocalUser localUser { get { return user; } }

		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			long best;
			if (!scores.TryGetValue(board, out best) || score > best)
				scores[board] = score;
			Debug.Log("ReportScore " + score + " " + board);
			if (callback != null)
				callback(true);
		}

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			double best;
			if (!Social.progress.TryGetValue(achievementID, out best) || progress > best)
				Social.progress[achievementID] = progress;
			Debug.Log("ReportProgress " + achievementID + " " + progress);
			if (callback != null)
				callback(true);
		}

		public static void ShowLeaderboardUI()
		{
			Debug.Log("Leaderboards: " + string.Join(", ", scores.Select(p => p.Key + " " + p.Value)));
		}

		public static void ShowAchievementsUI()
		{
			Debug.Log("Achievements: " + string.Join(", ", progress.Select(p => p.Key + " " + p.Value)));
		}
	}
}
