// Stand-in for the Unity engine's Debug (UnityEngine): messages go to standard output and to Debug.lines; drawing and breaks do nothing.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Debug
	{
		public static readonly List<string> lines = new List<string>();

		static Debug()
		{
			Engine.OnReset += () => { lock (lines) lines.Clear(); };
		}

		static void Write(string line)
		{
			System.Console.WriteLine(line);
			lock (lines)
			{
				if (lines.Count >= 10000)
					lines.RemoveRange(0, 1000);
				lines.Add(line);
			}
		}

		static string Text(object message)
		{
			return message != null ? message.ToString() : "Null";
		}

		public static void Log(object message)
		{
			Write(Text(message));
		}

		/// <summary>
		/// Unity marks warnings and errors by log type and leaves the text unchanged, while this
		/// stub puts the type into the text as a prefix.
		/// </summary>
		public static void LogWarning(object message)
		{
			Write("Warning: " + Text(message));
		}

		public static void LogError(object message)
		{
			Write("Error: " + Text(message));
		}

		public static void DrawLine(Vector3 start, Vector3 end, Color color)
		{
		}

		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration)
		{
		}

		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration)
		{
		}

		public static void Break()
		{
		}

		public static void DebugBreak()
		{
		}
	}
}
