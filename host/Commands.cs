// The host's typed commands: each line acts as the player would and runs the game's frames.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

public class Commands
{
	const string Usage = "commands: wait S | tap | touch NAME[+NAME] S | click NAME [N] | key escape | gui LABEL | background | show | quit";
	readonly TextWriter output;

	public Commands(TextWriter output)
	{
		this.output = output;
	}

	// A fresh game: the engine reset, both scenes registered, StartScene loaded (no frame run yet).
	public static void Start(params string[] with)
	{
		Engine.Reset();
		Scenes.Register(with);
		Engine.LoadScene("StartScene");
	}

	// Runs one command line; false once the game has quit or on `quit`.
	public bool Execute(string line)
	{
		if (Engine.QuitRequested) return false;
		string[] w = (line ?? "").Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0) return true;
		float seconds;
		switch (w[0])
		{
		case "quit":
			return false;
		case "wait":
			if (w.Length != 2 || !Number(w[1], out seconds)) break;
			Engine.Run(seconds);
			return !Engine.QuitRequested;
		case "tap":
			Input.PressMouse();
			return Frame();
		case "touch":
			if (w.Length != 3 || !Number(w[2], out seconds)) break;
			return Hold(w[1].Split('+'), seconds);
		case "click":
			int n = 1;
			if (w.Length < 2 || w.Length > 3 || (w.Length == 3 && (!int.TryParse(w[2], out n) || n < 1))) break;
			return Click(w[1], n);
		case "key":
			KeyCode key;
			if (w.Length != 2 || !Enum.TryParse(w[1], true, out key)) break;
			Input.PressKey(key);
			return Frame();
		case "gui":
			if (w.Length < 2) break;
			GUI.Click(line.Trim().Substring(3).Trim());
			return Frame();
		case "background":
			Engine.SendToAll("OnApplicationPause", true);
			if (!Frame()) return false;
			Engine.SendToAll("OnApplicationPause", false);
			return Frame();
		case "show":
			Show();
			return true;
		}
		output.WriteLine(Usage);
		return true;
	}

	static bool Number(string s, out float value)
	{
		return float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out value) && value >= 0;
	}

	static bool Frame()
	{
		Engine.Frame();
		return !Engine.QuitRequested;
	}

	// The n-th active object of that name (a clone counts under its prefab's name).
	static GameObject Find(string name, int n, bool button)
	{
		foreach (GameObject o in Engine.AllObjects())
		{
			if (!o.activeInHierarchy || (o.name != name && o.name != name + "(Clone)")) continue;
			if (button && !o.GetComponent<tk2dUIItem>()) continue;
			if (--n == 0) return o;
		}
		return null;
	}

	bool Click(string name, int n)
	{
		GameObject o = Find(name, n, true);
		if (o == null)
		{
			output.WriteLine("no active button " + name + (n > 1 ? " " + n : ""));
			return true;
		}
		o.GetComponent<tk2dUIItem>().SimulateClick();
		return Frame();
	}

	// Holds one touch on each named object's screen point (as the UI camera sees it) while the
	// frames of that many seconds run: Began on the first frame, Stationary after; then lifts them.
	bool Hold(string[] names, float seconds)
	{
		Camera cam = Camera.main;
		if (GameController.Instance)
		{
			Transform ui = GameController.Instance.transform.Find("UICamera");
			if (ui) cam = ui.GetComponent<Camera>();
		}
		Vector2[] points = new Vector2[names.Length];
		for (int i = 0; i < names.Length; i++)
		{
			GameObject o = Find(names[i], 1, false);
			if (o == null || cam == null)
			{
				output.WriteLine("no active object " + names[i]);
				return true;
			}
			Vector3 p = cam.WorldToScreenPoint(o.transform.position);
			points[i] = new Vector2(p.x, p.y);
		}
		int frames = Mathf.RoundToInt(seconds / 0.02f);
		Touch[] touches = new Touch[names.Length];
		for (int f = 0; f < frames && !Engine.QuitRequested; f++)
		{
			for (int i = 0; i < names.Length; i++)
				touches[i] = new Touch(i, points[i], f == 0 ? TouchPhase.Began : TouchPhase.Stationary);
			Input.SetTouches(touches);
			Engine.Frame();
		}
		Input.SetTouches();
		return !Engine.QuitRequested;
	}

	// What the screen shows and plays: every text, rock (the rectangle of its mesh), animated sprite
	// (by its clip), sprite and playing sound active in the hierarchy, then the GUI labels.
	void Show()
	{
		foreach (GameObject o in Engine.AllObjects())
		{
			if (!o.activeInHierarchy) continue;
			foreach (AudioSource a in o.GetComponents<AudioSource>())
				if (a.isPlaying) output.WriteLine("sound " + a.clip.name);
			Renderer r = o.GetComponent<Renderer>();
			if (r && !r.enabled) continue;
			tk2dTextMesh text = o.GetComponent<tk2dTextMesh>();
			if (text && !string.IsNullOrEmpty(text.text)) output.WriteLine("text \"" + text.text + "\" at " + Pos(o));
			Rock rock = o.GetComponent<Rock>();
			if (rock)
			{
				Bounds b = o.GetComponent<MeshFilter>().sharedMesh.bounds;
				Vector3 lo = o.transform.position + b.center - b.size * 0.5f, hi = lo + b.size;
				output.WriteLine(string.Format(CultureInfo.InvariantCulture, "rock {0} x {1:0.0}..{2:0.0} y {3:0.0}..{4:0.0}",
					rock.IsUp() ? "ceiling" : "floor", lo.x, hi.x, lo.y, hi.y));
			}
			tk2dSpriteAnimator anim = o.GetComponent<tk2dSpriteAnimator>();
			tk2dSprite sprite = o.GetComponent<tk2dSprite>();
			if (anim && anim.CurrentClip != null)
				output.WriteLine("anim " + anim.CurrentClip.name + " at " + Pos(o));
			else if (sprite && sprite.CurrentSprite != null && !string.IsNullOrEmpty(sprite.CurrentSprite.name))
				output.WriteLine("sprite " + sprite.CurrentSprite.name + " at " + Pos(o));
		}
		foreach (string label in new List<string>(GUI.Labels))
			output.WriteLine("gui " + label);
	}

	static string Pos(GameObject o)
	{
		Vector3 p = o.transform.position;
		return string.Format(CultureInfo.InvariantCulture, "({0:0.0}, {1:0.0})", p.x, p.y);
	}
}
