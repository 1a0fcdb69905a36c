// Stand-in for the engine's input and screen: UnityEngine.Input, Touch, TouchPhase, KeyCode and Screen. Nothing is
// read from a device: the values are plain statics that a host sets before stepping a frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase
	{
		Began,
		Moved,
		Stationary,
		Ended,
		Canceled
	}

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public enum KeyCode
	{
		Escape = 27,
		K = 107,
		X = 120,
		Menu = 319
	}

	public static class Input
	{
		static Touch[] m_Touches = new Touch[0];

		// The touches of this frame (the host sets them).
		public static Touch[] touches
		{
			get { return (Touch[])m_Touches.Clone(); }
			set { m_Touches = value ?? new Touch[0]; }
		}

		public static int touchCount { get { return m_Touches.Length; } }

		public static Touch GetTouch(int index) { return m_Touches[index]; }

		public static Vector3 acceleration { get; set; }

		// Keys pressed down in this frame (the host adds and clears them).
		public static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
	}

	public static class Screen
	{
		public static int width { get; set; } = 960;
		public static int height { get; set; } = 640;

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
		}
	}
}
