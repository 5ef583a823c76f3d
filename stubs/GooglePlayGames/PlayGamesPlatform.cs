// Stand-in for Google Play Games: activating the platform only logs; UnityEngine.Social
// (stubs/UnityEngine/Social.cs) plays the signed-in service.
using UnityEngine;

namespace GooglePlayGames
{
	public class PlayGamesPlatform
	{
		public static void Activate()
		{
			Debug.Log("PlayGamesPlatform.Activate");
		}
	}
}
