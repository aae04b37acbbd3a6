// Stand-in for UnityEngine.Input: the touch, mouse, buttons and keys that the host gives the player loop for one frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase
	{
		Began = 0,
		Moved = 1,
		Stationary = 2,
		Ended = 3,
		Canceled = 4
	}

	public enum KeyCode
	{
		None = 0,
		Escape = 27
	}

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		/// <summary>The mouse (and the first touch) in screen pixels.</summary>
		public static Vector3 mousePosition => CoreInput.MousePosition;

		public static int touchCount => CoreInput.Touches.Count;

		public static Touch GetTouch(int index) => CoreInput.Touches[index];

		public static bool GetMouseButton(int button) => button == 0 && CoreInput.MouseHeld;
		public static bool GetMouseButtonDown(int button) => button == 0 && CoreInput.MouseDown;
		public static bool GetMouseButtonUp(int button) => button == 0 && CoreInput.MouseUp;

		/// <summary>True in the frame that the host pressed the virtual button (PlayerLoop.PressButton).</summary>
		public static bool GetButtonDown(string buttonName) => CoreInput.Buttons.Contains(buttonName);

		public static bool GetKeyDown(KeyCode key) => CoreInput.Keys.Contains(key);
	}

	internal static class CoreInput
	{
		internal static Vector3 MousePosition;
		internal static bool MouseHeld, MouseDown, MouseUp;
		internal static readonly List<Touch> Touches = new List<Touch>();
		internal static readonly HashSet<string> Buttons = new HashSet<string>();
		internal static readonly HashSet<KeyCode> Keys = new HashSet<KeyCode>();

		// What the host set for the coming frame.
		private static readonly HashSet<string> s_NextButtons = new HashSet<string>();
		private static readonly HashSet<KeyCode> s_NextKeys = new HashSet<KeyCode>();
		private static bool s_HasNextTouch;
		private static Vector2 s_NextTouchPosition;
		private static TouchPhase s_NextTouchPhase;
		private static Vector2 s_LastTouchPosition;

		internal static void PressButton(string name) => s_NextButtons.Add(name);
		internal static void PressKey(KeyCode key) => s_NextKeys.Add(key);

		internal static void SetTouch(Vector2 position, TouchPhase phase)
		{
			s_HasNextTouch = true;
			s_NextTouchPosition = position;
			s_NextTouchPhase = phase;
		}

		/// <summary>The input step of a frame: what the host set becomes this frame's input.</summary>
		internal static void BeginFrame()
		{
			Buttons.Clear();
			Buttons.UnionWith(s_NextButtons);
			s_NextButtons.Clear();
			Keys.Clear();
			Keys.UnionWith(s_NextKeys);
			s_NextKeys.Clear();
			Touches.Clear();
			MouseDown = MouseUp = false;
			if (s_HasNextTouch)
			{
				s_HasNextTouch = false;
				TouchPhase phase = s_NextTouchPhase;
				Vector2 delta = phase == TouchPhase.Began ? Vector2.zero : s_NextTouchPosition - s_LastTouchPosition;
				Touches.Add(new Touch { fingerId = 0, position = s_NextTouchPosition, deltaPosition = delta, phase = phase });
				s_LastTouchPosition = s_NextTouchPosition;
				MousePosition = new Vector3(s_NextTouchPosition.x, s_NextTouchPosition.y, 0f);
				MouseDown = phase == TouchPhase.Began;
				MouseUp = phase == TouchPhase.Ended || phase == TouchPhase.Canceled;
				MouseHeld = !MouseUp;
			}
			else
			{
				MouseHeld = false;
			}
		}
	}
}
