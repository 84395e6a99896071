// Stand-in for the player's input devices and screen (UnityEngine): the driver calls that feed keys, mouse, touches and
// the screen size to Input and Screen; what is fed takes effect at the start of the next Engine.Step().
// Screen positions are Unity's: origin at the bottom left.
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public static partial class Engine
	{
#pragma warning disable CA2255
		[ModuleInitializer]
		internal static void HookResets()
		{
			OnReset += Input.Reset;
			OnReset += Screen.Reset;
			OnReset += Physics.Reset;
		}
#pragma warning restore CA2255

		public static void KeyDown(KeyCode key) { Input.Feed(() => Input.SetKey(key, true)); }
		public static void KeyUp(KeyCode key) { Input.Feed(() => Input.SetKey(key, false)); }
		public static void PressKey(KeyCode key) { Input.Feed(() => Input.SetKey(key, true), () => Input.SetKey(key, false)); }

		// Each character: its key (if it has one) down, a KeyDown event with the character, and the key's KeyUp event;
		// the keys read as held by GetKey until the next frame.
		public static void Type(string text)
		{
			List<KeyCode> keys = text.Select(Input.KeyOf).Where(k => k != KeyCode.None).ToList();
			Input.Feed(() => { foreach (char c in text) Input.TypeChar(c); }, () => { foreach (KeyCode k in keys) Input.SetKey(k, false, false); });
		}

		public static void MouseMove(Vector2 screenPos) { Input.Feed(() => Input.MoveMouse(screenPos)); }
		public static void MouseDown(int button, Vector2 screenPos) { Input.Feed(() => Input.SetMouse(button, screenPos, true)); }
		public static void MouseUp(int button, Vector2 screenPos) { Input.Feed(() => Input.SetMouse(button, screenPos, false)); }
		public static void Click(Vector2 screenPos, int button = 0) { Input.Feed(() => Input.SetMouse(button, screenPos, true), () => Input.SetMouse(button, screenPos, false)); }

		public static void TouchBegin(int fingerId, Vector2 pos) { Input.Feed(() => Input.SetTouch(fingerId, pos, TouchPhase.Began)); }
		public static void TouchMove(int fingerId, Vector2 pos) { Input.Feed(() => Input.SetTouch(fingerId, pos, TouchPhase.Moved)); }
		public static void TouchEnd(int fingerId, Vector2 pos) { Input.Feed(() => Input.SetTouch(fingerId, pos, TouchPhase.Ended)); }

		public static void SetScreenSize(int w, int h)
		{
			Screen.width = w;
			Screen.height = h;
		}
	}
}
