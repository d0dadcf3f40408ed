// Stand-in for Unity's Input: no keyboard, and no touches unless the host gives them with
// Player.SetTouches.
using System;

namespace UnityEngine
{
	public static class Input
	{
		internal static Touch[] touches = new Touch[0];

		public static int touchCount { get { return touches.Length; } }

		public static Touch GetTouch(int index) { return touches[index]; }

		// There is no keyboard.
		public static bool GetKeyDown(KeyCode key) { return false; }
	}

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public enum KeyCode
	{
		Space = 32,
		C = 99,
		D = 100,
		R = 114,
		W = 119,
	}
}
