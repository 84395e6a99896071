// Stand-in for the Unity engine's Input (UnityEngine): keys, mouse and touches fed by the driver (EngineInput.cs)
// and applied at the start of each frame, plus the GUI events built from them for OnGUI.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32, Exclaim = 33,
		DoubleQuote = 34, Hash = 35, Dollar = 36, Ampersand = 38, Quote = 39, LeftParen = 40, RightParen = 41, Asterisk = 42,
		Plus = 43, Comma = 44, Minus = 45, Period = 46, Slash = 47,
		Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
		Colon = 58, Semicolon = 59, Less = 60, Equals = 61, Greater = 62, Question = 63, At = 64,
		LeftBracket = 91, Backslash = 92, RightBracket = 93, Caret = 94, Underscore = 95, BackQuote = 96,
		A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
		N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
		Delete = 127,
		Keypad0 = 256, Keypad1 = 257, Keypad2 = 258, Keypad3 = 259, Keypad4 = 260, Keypad5 = 261, Keypad6 = 262, Keypad7 = 263,
		Keypad8 = 264, Keypad9 = 265, KeypadPeriod = 266, KeypadDivide = 267, KeypadMultiply = 268, KeypadMinus = 269,
		KeypadPlus = 270, KeypadEnter = 271, KeypadEquals = 272,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281,
		F1 = 282, F2 = 283, F3 = 284, F4 = 285, F5 = 286, F6 = 287, F7 = 288, F8 = 289, F9 = 290, F10 = 291, F11 = 292, F12 = 293,
		Numlock = 300, CapsLock = 301, ScrollLock = 302, RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306,
		RightAlt = 307, LeftAlt = 308, RightApple = 309, LeftApple = 310, LeftWindows = 311, RightWindows = 312,
		Mouse0 = 323, Mouse1 = 324, Mouse2 = 325, Mouse3 = 326, Mouse4 = 327, Mouse5 = 328, Mouse6 = 329,
	}

	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
		static readonly List<Touch> touchList = new List<Touch>();
		static List<Action> pending = new List<Action>(), nextFrame = new List<Action>();
		static List<Event> guiEvents = new List<Event>();
		static Vector2 mouse;
		static int primaryFinger = -1;

		public static bool GetKey(KeyCode key) { return held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
		public static bool GetMouseButton(int button) { return held.Contains(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonDown(int button) { return down.Contains(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonUp(int button) { return up.Contains(KeyCode.Mouse0 + button); }
		public static Vector3 mousePosition { get { return new Vector3(mouse.x, mouse.y, 0f); } }
		public static int touchCount { get { return touchList.Count; } }
		public static Touch[] touches { get { return touchList.ToArray(); } }
		public static Touch GetTouch(int index) { return touchList[index]; }

		internal static Vector2 GuiMousePosition { get { return new Vector2(mouse.x, Screen.height - mouse.y); } }

		// Engine hooks.
		internal static void BeginFrame()
		{
			down.Clear();
			up.Clear();
			touchList.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
			for (int i = 0; i < touchList.Count; i++)
			{
				Touch t = touchList[i];
				t.phase = TouchPhase.Stationary;
				t.deltaPosition = Vector2.zero;
				touchList[i] = t;
			}
			List<Action> run = pending;
			pending = nextFrame;
			nextFrame = new List<Action>();
			foreach (Action a in run) a();
		}

		internal static List<Event> TakeGuiEvents()
		{
			List<Event> events = guiEvents;
			guiEvents = new List<Event>();
			return events;
		}

		internal static void Reset()
		{
			held.Clear();
			down.Clear();
			up.Clear();
			touchList.Clear();
			pending.Clear();
			nextFrame.Clear();
			guiEvents.Clear();
			mouse = Vector2.zero;
			primaryFinger = -1;
			Event.current = null;
		}

		// Feeding: now = applied at the next frame's start, later = at the start of the frame after.
		internal static void Feed(Action now, Action later = null)
		{
			if (now != null) pending.Add(now);
			if (later != null) nextFrame.Add(later);
		}

		static void Gui(EventType type, KeyCode key = KeyCode.None, char character = '\0', int button = 0, Vector2 delta = default(Vector2))
		{
			// clickCount is 1 on every MouseDown, even for quick repeated clicks. Unity counts
			// double clicks as 2.
			guiEvents.Add(new Event { type = type, keyCode = key, character = character, button = button, delta = delta, clickCount = type == EventType.MouseDown ? 1 : 0 });
		}

		internal static void SetKey(KeyCode key, bool isDown, bool gui = true)
		{
			if (isDown)
			{
				if (held.Add(key)) down.Add(key);
				if (gui) Gui(EventType.KeyDown, key);
			}
			else
			{
				if (held.Remove(key)) up.Add(key);
				if (gui) Gui(EventType.KeyUp, key);
			}
		}

		internal static KeyCode KeyOf(char c)
		{
			if (c == '\n' || c == '\r') return KeyCode.Return;
			int code = char.ToLowerInvariant(c);
			return code < 128 && Enum.IsDefined(typeof(KeyCode), code) ? (KeyCode)code : KeyCode.None;
		}

		// A typed character: the key's KeyDown, the character's KeyDown (keyCode None), then the key's KeyUp.
		internal static void TypeChar(char c)
		{
			KeyCode key = KeyOf(c);
			if (key != KeyCode.None) SetKey(key, true);
			Gui(EventType.KeyDown, KeyCode.None, c);
			Gui(EventType.KeyUp, key);
		}

		internal static void MoveMouse(Vector2 pos)
		{
			Vector2 delta = pos - mouse;
			mouse = pos;
			if (delta.sqrMagnitude == 0f) return;
			for (int b = 0; b < 7; b++)
			{
				if (!held.Contains(KeyCode.Mouse0 + b)) continue;
				Gui(EventType.MouseDrag, KeyCode.None, '\0', b, new Vector2(delta.x, -delta.y));
				return;
			}
		}

		internal static void SetMouse(int button, Vector2 pos, bool isDown)
		{
			MoveMouse(pos);
			KeyCode key = KeyCode.Mouse0 + button;
			if (isDown)
			{
				if (held.Add(key)) down.Add(key);
			}
			else if (held.Remove(key)) up.Add(key);
			Gui(isDown ? EventType.MouseDown : EventType.MouseUp, KeyCode.None, '\0', button);
		}

		// Touches; the first finger down also drives mouse button 0, as on the devices.
		internal static void SetTouch(int fingerId, Vector2 pos, TouchPhase phase)
		{
			int i = touchList.FindIndex(t => t.fingerId == fingerId);
			if (phase == TouchPhase.Began)
			{
				if (i >= 0) touchList.RemoveAt(i);
				// tapCount is always 1 here, while Unity counts quick repeated taps.
				touchList.Add(new Touch { fingerId = fingerId, position = pos, phase = TouchPhase.Began, tapCount = 1, deltaTime = Time.unscaledDeltaTime });
				if (primaryFinger < 0)
				{
					primaryFinger = fingerId;
					SetMouse(0, pos, true);
				}
				return;
			}
			if (i < 0) return;
			Touch touch = touchList[i];
			touch.deltaPosition += pos - touch.position;
			touch.position = pos;
			touch.deltaTime = Time.unscaledDeltaTime;
			if (phase == TouchPhase.Ended || touch.phase != TouchPhase.Began) touch.phase = phase;
			touchList[i] = touch;
			if (fingerId != primaryFinger) return;
			if (phase == TouchPhase.Ended)
			{
				primaryFinger = -1;
				SetMouse(0, pos, false);
			}
			else MoveMouse(pos);
		}
	}
}
