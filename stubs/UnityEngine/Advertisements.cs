// Stand-in for Unity Ads (UnityEngine.Advertisements): a rewarded video is always ready; showing it
// logs and reports it as watched to the end, or as ResultForTests when a test sets that.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement
	{
		public static ShowResult ResultForTests = ShowResult.Finished;

		public static bool isSupported { get { return true; } }

		public static void Initialize(string appId, bool testMode)
		{
			Debug.Log("Advertisement.Initialize " + appId);
		}

		public static bool IsReady(string zoneId) { return true; }

		public static void Show(string zoneId, ShowOptions options)
		{
			Debug.Log("Advertisement.Show " + zoneId);
			if (options != null && options.resultCallback != null)
				options.resultCallback(ResultForTests);
		}
	}
}
