// Stand-in for UnityEngine.Input: mouse, keys and typed text as the host sets them through StandIn (no touch screen); Down/Up are true only in the frame of the change.
using System;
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

	public partial struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
	}

	public partial class Input
	{
		static Vector3 s_MousePosition;
		static readonly bool[] s_Mouse = new bool[3];
		static readonly bool[] s_MousePrev = new bool[3];
		static readonly bool[] s_MousePending = new bool[3];
		static readonly HashSet<KeyCode> s_Keys = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_KeysPrev = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_KeysPending = new HashSet<KeyCode>();
		static string s_InputString = "";
		static string s_PendingInputString = "";

		public static bool touchSupported { get { return false; } }
		public static Vector3 acceleration { get { return Vector3.zero; } }

		public static Vector3 mousePosition
		{
			get { return s_MousePosition; }
		}

		public static string inputString
		{
			get { return s_InputString; }
		}

		// A desktop player without a touch screen: there are no touches.
		public static int touchCount
		{
			get { return 0; }
		}

		public static Touch GetTouch(int index)
		{
			throw new IndexOutOfRangeException("Index out of bounds.");
		}

		public static bool GetMouseButton(int button)
		{
			return button >= 0 && button < 3 && s_Mouse[button];
		}

		public static bool GetMouseButtonDown(int button)
		{
			return button >= 0 && button < 3 && s_Mouse[button] && !s_MousePrev[button];
		}

		public static bool GetMouseButtonUp(int button)
		{
			return button >= 0 && button < 3 && !s_Mouse[button] && s_MousePrev[button];
		}

		public static bool GetKey(KeyCode key)
		{
			if (key >= KeyCode.Mouse0 && key <= KeyCode.Mouse2)
				return GetMouseButton(key - KeyCode.Mouse0);
			return s_Keys.Contains(key);
		}

		public static bool GetKeyDown(KeyCode key)
		{
			if (key >= KeyCode.Mouse0 && key <= KeyCode.Mouse2)
				return GetMouseButtonDown(key - KeyCode.Mouse0);
			return s_Keys.Contains(key) && !s_KeysPrev.Contains(key);
		}

		public static bool GetKeyUp(KeyCode key)
		{
			if (key >= KeyCode.Mouse0 && key <= KeyCode.Mouse2)
				return GetMouseButtonUp(key - KeyCode.Mouse0);
			return !s_Keys.Contains(key) && s_KeysPrev.Contains(key);
		}

		// The virtual buttons of Unity's default input settings.
		static KeyCode[] ButtonKeys(string buttonName)
		{
			switch (buttonName)
			{
				case "Fire1": return new KeyCode[] { KeyCode.LeftControl, KeyCode.Mouse0 };
				case "Fire2": return new KeyCode[] { KeyCode.LeftAlt, KeyCode.Mouse1 };
				case "Fire3": return new KeyCode[] { KeyCode.LeftShift, KeyCode.Mouse2 };
				case "Jump": return new KeyCode[] { KeyCode.Space };
				case "Submit": return new KeyCode[] { KeyCode.Return, KeyCode.KeypadEnter, KeyCode.Space };
				case "Cancel": return new KeyCode[] { KeyCode.Escape };
				default: return new KeyCode[0];
			}
		}

		public static bool GetButton(string buttonName)
		{
			foreach (KeyCode k in ButtonKeys(buttonName))
				if (GetKey(k))
					return true;
			return false;
		}

		public static bool GetButtonDown(string buttonName)
		{
			foreach (KeyCode k in ButtonKeys(buttonName))
				if (GetKeyDown(k))
					return true;
			return false;
		}

		public static bool GetButtonUp(string buttonName)
		{
			foreach (KeyCode k in ButtonKeys(buttonName))
				if (GetKeyUp(k))
					return true;
			return false;
		}

		public static float GetAxis(string axisName)
		{
			switch (axisName)
			{
				case "Horizontal":
					return (GetKey(KeyCode.RightArrow) || GetKey(KeyCode.D) ? 1f : 0f) - (GetKey(KeyCode.LeftArrow) || GetKey(KeyCode.A) ? 1f : 0f);
				case "Vertical":
					return (GetKey(KeyCode.UpArrow) || GetKey(KeyCode.W) ? 1f : 0f) - (GetKey(KeyCode.DownArrow) || GetKey(KeyCode.S) ? 1f : 0f);
			}
			return 0f;
		}

		// ---- state set by StandIn ----

		internal static void SetMouse(Vector3 position, bool buttonDown)
		{
			s_MousePosition = position;
			s_MousePending[0] = buttonDown;
		}

		// The pointer of a click sent by StandIn.Click stays where the click was, as a real mouse would.
		internal static void MoveMouse(Vector2 position)
		{
			s_MousePosition = new Vector3(position.x, position.y, 0f);
		}

		// The button of a press sent by StandIn.Press: held from the events on (as for a click, its down went with them) until StandIn.Release.
		internal static void HoldMouse()
		{
			s_Mouse[0] = true;
			s_MousePending[0] = true;
		}

		// The button of a click sent by StandIn.Click: held while its events went out, up in the next frame (GetButtonUp), whose end takes the pointer off the element.
		internal static void ReleaseMouseNextFrame()
		{
			s_Mouse[0] = true;
			s_MousePending[0] = false;
		}

		internal static void SetKey(KeyCode key, bool down)
		{
			if (key >= KeyCode.Mouse0 && key <= KeyCode.Mouse2)
			{
				s_MousePending[key - KeyCode.Mouse0] = down;
				return;
			}
			if (down)
				s_KeysPending.Add(key);
			else
				s_KeysPending.Remove(key);
		}

		// Typed characters reach Input.inputString in the next frame, for that frame only.
		internal static void QueueInputString(string text)
		{
			s_PendingInputString += text ?? "";
		}

		internal static void BeginFrame()
		{
			for (int i = 0; i < 3; i++)
			{
				s_MousePrev[i] = s_Mouse[i];
				s_Mouse[i] = s_MousePending[i];
			}
			s_KeysPrev.Clear();
			s_KeysPrev.UnionWith(s_Keys);
			s_Keys.Clear();
			s_Keys.UnionWith(s_KeysPending);
			s_InputString = s_PendingInputString;
			s_PendingInputString = "";
		}

		internal static void EndFrame()
		{
			s_InputString = "";
			StandIn.s_PointerOver = StandIn.s_Pressed;
		}

		internal static void Reset()
		{
			s_MousePosition = Vector3.zero;
			for (int i = 0; i < 3; i++)
				s_Mouse[i] = s_MousePrev[i] = s_MousePending[i] = false;
			s_Keys.Clear();
			s_KeysPrev.Clear();
			s_KeysPending.Clear();
			s_InputString = "";
			s_PendingInputString = "";
			StandIn.s_Pressed = null;
		}
	}
}
