// Stand-in for Unity's UnityEngine: immediate-mode GUI (Label, Button, Box); drawn texts are recorded for the host, buttons are clicked by the host.
using System.Collections.Generic;

namespace UnityEngine
{
	public class GUIStyleState
	{
		public Texture2D background;
	}

	public class GUIStyle
	{
		public GUIStyleState normal = new GUIStyleState();
		public int fontSize;
	}

	public sealed class GUISkin
	{
		public GUIStyle label = new GUIStyle();
	}

	public class GUIContent
	{
		public string text = "";
		public static GUIContent none => new GUIContent();
	}

	public static class GUI
	{
		static List<string> drawing = new List<string>();
		static readonly List<string> clicks = new List<string>();
		public static List<string> Labels { get; private set; } = new List<string>();
		public static GUISkin skin { get; private set; } = new GUISkin();

		public static void Click(string label) => clicks.Add(label);
		public static void Label(Rect position, string text) => drawing.Add(text);
		/// <summary>
		/// Unity returns true when the mouse is released inside position; this stub ignores the
		/// rect and returns true once per Click queued with this text.
		/// </summary>
		public static bool Button(Rect position, string text)
		{
			drawing.Add(text);
			return clicks.Remove(text);
		}
		public static void Box(Rect position, GUIContent content, GUIStyle style)
		{
			if (!string.IsNullOrEmpty(content.text)) drawing.Add(content.text);
		}

		internal static void BeginFrame() => drawing = new List<string>();
		internal static void EndFrame() => Labels = drawing;
		internal static void Clear()
		{
			drawing = new List<string>(); Labels = new List<string>(); clicks.Clear(); skin = new GUISkin();
		}
	}
}
