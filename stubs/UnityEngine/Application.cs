// Stand-in for Unity's UnityEngine: Application, Debug and Handheld (an Android phone with English as its language).
using System;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform { Android = 11 }
	public enum SystemLanguage { English = 10, Korean = 23 }

	public static class Application
	{
		/// <summary>
		/// Unity reports the real editor state, platform and device language; this stub always
		/// answers false, Android and English.
		/// </summary>
		public static bool isEditor => false;
		public static RuntimePlatform platform => RuntimePlatform.Android;
		public static SystemLanguage systemLanguage => SystemLanguage.English;
		public static string persistentDataPath =>
			Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH") is string p && p != ""
				? p
				: Path.Combine(Environment.GetEnvironmentVariable("HOME") ?? Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "cave-runner");
		public static void OpenURL(string url) => Debug.Log("OpenURL " + url);
		public static void Quit()
		{
			Debug.Log("Application.Quit");
			Engine.quitPending = true;
		}
		public static void LoadLevel(string name) => Engine.pendingLevel = name;
	}

	public static class Debug
	{
		public static void Log(object message) => Console.Out.WriteLine(message);
	}

	public static class Handheld
	{
		public static void Vibrate() => Debug.Log("Vibrate");
	}
}
