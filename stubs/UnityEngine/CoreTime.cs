// Stand-in for the Unity engine's Time, Coroutine and yield instructions (UnityEngine): simulated time driven by the
// frame loop (Engine.Step).
namespace UnityEngine
{
	public static class Time
	{
		internal static float levelLoadTime;
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		public static float fixedTime { get; internal set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float maximumDeltaTime { get; set; } = 0.3333333f;
		public static float realtimeSinceStartup { get; internal set; }
		public static float timeScale { get; set; } = 1f;
		public static float timeSinceLevelLoad { get { return time - levelLoadTime; } }
		/// <summary>
		/// Unity smooths this value over recent frames; this stub returns the current deltaTime
		/// unchanged.
		/// </summary>
		public static float smoothDeltaTime { get { return deltaTime; } }
		public static int frameCount { get; internal set; }
	}

	public class YieldInstruction { }

	public class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds (float seconds) { this.seconds = seconds; }
	}

	public class WaitForEndOfFrame : YieldInstruction { }

	public class WaitForFixedUpdate : YieldInstruction { }

	public class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal string methodName;
		internal readonly System.Collections.Generic.Stack<System.Collections.IEnumerator> stack = new System.Collections.Generic.Stack<System.Collections.IEnumerator> ();
		internal object wait;
		internal float resumeAt;
		internal int waitFrame;
		internal bool done;
	}
}
