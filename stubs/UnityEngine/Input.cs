// Stand-in for the Unity engine (UnityEngine): Input, fed by the Host (the start program or a
// test). A press or release fed between two frames is seen as Down/Up during the next frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Delete = 127, KeypadEnter = 271
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public TouchPhase phase;
	}

	public static class Input
	{
		internal static Vector3 s_MousePosition;
		internal static readonly bool[] s_Buttons = new bool[3];
		internal static readonly int[] s_ButtonDown = new int[3], s_ButtonUp = new int[3];
		internal static readonly Dictionary<KeyCode, int> s_KeyUp = new Dictionary<KeyCode, int>();
		internal static readonly HashSet<KeyCode> s_Keys = new HashSet<KeyCode>();
		internal static string s_Typed = "";
		internal static int s_TypedFrame = -1;

		public static Vector3 mousePosition { get { return s_MousePosition; } }
		public static bool GetMouseButton(int button) { return s_Buttons[button]; }
		public static bool GetMouseButtonDown(int button) { return s_ButtonDown[button] == Time.frameCount; }
		public static bool GetMouseButtonUp(int button) { return s_ButtonUp[button] == Time.frameCount; }

		public static bool GetKeyUp(KeyCode key) { int f; return s_KeyUp.TryGetValue(key, out f) && f == Time.frameCount; }

		// Characters typed this frame: '\b' for backspace, '\n' or '\r' for enter.
		public static string inputString { get { return s_TypedFrame == Time.frameCount ? s_Typed : ""; } }

		public static int touchCount { get { return 0; } }
		public static Touch GetTouch(int index) { throw new ArgumentException("Index out of bounds."); }

		internal static void Reset()
		{
			s_MousePosition = Vector3.zero;
			for (int i = 0; i < 3; i++)
			{
				s_Buttons[i] = false;
				s_ButtonDown[i] = s_ButtonUp[i] = 0;
			}
			s_KeyUp.Clear();
			s_Keys.Clear();
			s_Typed = "";
			s_TypedFrame = -1;
		}
	}
}
