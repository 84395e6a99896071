// Stand-in for the Unity engine's TouchScreenKeyboard (UnityEngine): Open records the keyboard in TouchScreenKeyboard.opened; it stays active until the code or a test changes it.
using System.Collections.Generic;

namespace UnityEngine
{
	public class TouchScreenKeyboard
	{
		public static readonly List<TouchScreenKeyboard> opened = new List<TouchScreenKeyboard>();

		public string text;
		public bool active = true;
		public bool done;

		static TouchScreenKeyboard()
		{
			Engine.OnReset += () => opened.Clear();
		}

		TouchScreenKeyboard(string text)
		{
			this.text = text;
		}

		public static TouchScreenKeyboard Open(string text)
		{
			var keyboard = new TouchScreenKeyboard(text);
			opened.Add(keyboard);
			Debug.Log("TouchScreenKeyboard.Open: " + text);
			return keyboard;
		}
	}
}
