// Stand-in for the SPShareUtility sharing plugin: no Facebook or Twitter here, so a share logs the
// message and the size of the picture.
using UnityEngine;

public static class SPShareUtility
{
	public static void FacebookShare(string message, Texture2D picture)
	{
		Debug.Log("FacebookShare " + message + " " + Size(picture));
	}

	public static void TwitterShare(string message, Texture2D picture)
	{
		Debug.Log("TwitterShare " + message + " " + Size(picture));
	}

	static string Size(Texture2D picture)
	{
		return picture ? picture.width + "x" + picture.height : "no picture";
	}
}
