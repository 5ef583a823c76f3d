// Stand-in for 2D Toolkit (tk2d): sprite animation libraries and clips. The art is not here, so
// Placeholder builds blank libraries that list the clips the game plays by name, with their real
// frame counts, rates, wrap modes and event frames.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Placeholder turns a library name into a clip list. Loop adds four-frame looping clips at 8 fps,
/// and Once adds a one-shot clip of the given length. char0 to char15 share one character set, and
/// any other unknown name gives null.
/// </summary>
public class tk2dSpriteAnimationClip
{
	/// <summary>
	/// This stub has only Loop and Once, unlike tk2d, which also has ping-pong and random modes.
	/// </summary>
	public enum WrapMode { Loop, Once }

	public string name;
	public int frameCount;
	public float fps;
	public WrapMode wrapMode;
	public int[] eventFrames = new int[0];

	public bool IsEventFrame(int frame)
	{
		return System.Array.IndexOf(eventFrames, frame) >= 0;
	}
}

public class tk2dSpriteAnimation : Object
{
	public tk2dSpriteAnimationClip[] clips = new tk2dSpriteAnimationClip[0];

	public tk2dSpriteAnimationClip GetClipByName(string name)
	{
		foreach (tk2dSpriteAnimationClip c in clips)
			if (c.name == name)
				return c;
		return null;
	}

	// A new blank library of that name, or null for a name the game never loads.
	public static tk2dSpriteAnimation Placeholder(string name)
	{
		List<tk2dSpriteAnimationClip> list = new List<tk2dSpriteAnimationClip>();
		switch (name)
		{
		case "gemAnimation":
			for (int i = 0; i <= 8; i++)
				Loop(list, "gem" + i + "Clip");
			break;
		case "gemboxAnimation":
			Loop(list, "gemboxClip");
			Once(list, "gemboxBurstClip", 6, 15);
			break;
		case "birdAnimation": Loop(list, "moveClip", "stopClip"); break;
		case "particleAnimation":
			list.Add(Clip("smokeClip", 6, 8, tk2dSpriteAnimationClip.WrapMode.Loop));
			list.Add(Clip("leafClip", 6, 8, tk2dSpriteAnimationClip.WrapMode.Loop));
			break;
		case "skillBackAnimation": Loop(list, "skillActiveClip", "skillInactiveClip"); break;
		case "ballAnimation": Loop(list, "ballClip", "ballskillClip"); break;
		case "missileAnimation": Loop(list, "missileClip"); break;
		case "fxAnimation": Once(list, "skillStartClip", 6, 15); break;
		case "puffAnimation": Once(list, "puffClip", 6, 15); break;
		default:
			bool isChar = false;
			for (int i = 0; i < 16; i++)
				isChar |= name == "char" + i + "Animation";
			if (!isChar)
				return null;
			Loop(list, "stayClip", "moveClip", "jumpClip", "sitClip", "skillJumpClip",
				"skillStayClip", "skillMoveClip", "skillSitClip", "skillFxClip");
			Once(list, "skillClip", 8, 12).eventFrames = new int[] { 4 };
			Once(list, "skill1Clip", 6, 15);
			Once(list, "skill2Clip", 6, 15);
			break;
		}
		tk2dSpriteAnimation lib = new tk2dSpriteAnimation();
		lib.name = name;
		lib.clips = list.ToArray();
		return lib;
	}

	static tk2dSpriteAnimationClip Clip(string name, int frames, float fps, tk2dSpriteAnimationClip.WrapMode mode)
	{
		return new tk2dSpriteAnimationClip { name = name, frameCount = frames, fps = fps, wrapMode = mode };
	}

	static void Loop(List<tk2dSpriteAnimationClip> list, params string[] names)
	{
		foreach (string n in names)
			list.Add(Clip(n, 4, 8, tk2dSpriteAnimationClip.WrapMode.Loop));
	}

	static tk2dSpriteAnimationClip Once(List<tk2dSpriteAnimationClip> list, string name, int frames, float fps)
	{
		tk2dSpriteAnimationClip c = Clip(name, frames, fps, tk2dSpriteAnimationClip.WrapMode.Once);
		list.Add(c);
		return c;
	}
}
