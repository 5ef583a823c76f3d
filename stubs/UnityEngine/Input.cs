// Stand-in for Unity's UnityEngine: input (touches, mouse button, keys), fed by the host.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode { None = 0, Escape = 27 }
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public Touch(int fingerId, Vector2 position, TouchPhase phase) { this.fingerId = fingerId; this.position = position; this.phase = phase; }
		public int fingerId { get; }
		public Vector2 position { get; }
		public TouchPhase phase { get; }
	}

	public static class Input
	{
		static bool mousePending, mouseDown;
		static HashSet<KeyCode> keysPending = new HashSet<KeyCode>(), keysDown = new HashSet<KeyCode>();
		static Touch[] touches = new Touch[0];

		public static void PressMouse() => mousePending = true;
		public static void PressKey(KeyCode key) => keysPending.Add(key);
		public static void SetTouches(params Touch[] touches) => Input.touches = (Touch[])touches.Clone();

		/// <summary>
		/// Only button 0 can be down, and touches set with SetTouches never press it, unlike Unity,
		/// which by default simulates the left button from touches.
		/// </summary>
		public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown;
		public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
		public static int touchCount => touches.Length;
		public static Touch GetTouch(int index) => touches[index];

		internal static void BeginFrame()
		{
			mouseDown = mousePending; mousePending = false;
			keysDown = keysPending; keysPending = new HashSet<KeyCode>();
		}

		internal static void Clear()
		{
			mousePending = mouseDown = false;
			keysPending.Clear(); keysDown.Clear();
			touches = new Touch[0];
		}
	}
}
