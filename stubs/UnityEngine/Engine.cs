// Stand-in for the Unity engine's player loop (UnityEngine): the driver that tests and the start use to load scenes
// and step frames in simulated time, sending the MonoBehaviour messages, running coroutines, Invoke and destroys.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static partial class Engine
	{
		internal static readonly List<GameObject> allObjects = new List<GameObject> ();
		static readonly List<Coroutine> coroutines = new List<Coroutine> ();
		static readonly List<Invocation> invocations = new List<Invocation> ();
		static readonly List<Component> tickers = new List<Component> ();
		static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>> ();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action> ();
		static readonly Dictionary<(Type, string, bool), MethodInfo> methods = new Dictionary<(Type, string, bool), MethodInfo> ();
		static List<MonoBehaviour> deferredAwake;

		class Invocation { public MonoBehaviour owner; public string method; public float at; public float repeat; }

		internal static event Action OnReset;

		public static float FrameTime = 1f / 60f;
		public static string LoadedSceneName { get; private set; } = "";
		public static readonly List<Exception> Exceptions = new List<Exception> ();

		internal static IEnumerable<GameObject> SceneObjects { get { return allObjects.Where (go => go.live).ToArray (); } }

		public static GameObject CreatePrefab (string name) { return new GameObject (name, true); }
		public static void RegisterScene (string name, Action build) { scenes[name] = build; }
		public static void RegisterTicker (Component c) { tickers.Add (c); }

		// Builds objects as a scene would: Awake and OnEnable run after the whole composition has its fields set.
		public static void Compose (Action build)
		{
			bool outer = deferredAwake == null;
			if (outer) deferredAwake = new List<MonoBehaviour> ();
			try { build (); }
			finally
			{
				if (outer)
				{
					List<MonoBehaviour> pending = deferredAwake;
					deferredAwake = null;
					foreach (MonoBehaviour mb in pending) if (!mb.destroyed && mb.owner.live && mb.owner.activeFlag) AwakenComponent (mb);
				}
			}
		}

		public static void LoadScene (string name)
		{
			foreach (GameObject go in SceneObjects) if (go.transform.parent == null && !go.keepOnLoad) DestroyNow (go);
			LoadedSceneName = name;
			// A name with no registered scene still destroys the current root objects and then
			// leaves an empty scene. Unity's SceneManager.LoadScene instead logs an error for a
			// scene not in the build and loads nothing.
			Debug.Log ("Loaded scene " + name + (scenes.ContainsKey (name) ? "" : " (no scene registered under that name)"));
			Time.levelLoadTime = Time.time;
			if (scenes.TryGetValue (name, out Action build)) Compose (build);
		}

		public static void Reset ()
		{
			foreach (GameObject go in allObjects.ToArray ()) if (!go.destroyed && go.transform.parent == null) DestroyNow (go);
			allObjects.Clear ();
			coroutines.Clear ();
			invocations.Clear ();
			tickers.Clear ();
			destroyQueue.Clear ();
			scenes.Clear ();
			Exceptions.Clear ();
			LoadedSceneName = "";
			Application.pendingLevel = null;
			Time.time = Time.deltaTime = Time.unscaledDeltaTime = Time.fixedTime = Time.realtimeSinceStartup = Time.levelLoadTime = 0f;
			Time.timeScale = 1f;
			Time.fixedDeltaTime = 0.02f;
			Time.frameCount = 0;
			OnReset?.Invoke ();
		}

		public static void Step (int frames) { for (int i = 0; i < frames; i++) Step (); }
		public static void RunFor (float seconds) { Step (Math.Max (1, (int)Math.Ceiling (seconds / FrameTime - 1e-4))); }

		public static void Step ()
		{
			Time.frameCount++;
			Time.unscaledDeltaTime = FrameTime;
			Time.realtimeSinceStartup += FrameTime;
			float delta = Math.Min (FrameTime * Time.timeScale, Time.maximumDeltaTime);
			Time.time += delta;
			Input.BeginFrame ();

			int fixedSteps = 0;
			while (Time.fixedDeltaTime > 0f && Time.fixedTime + Time.fixedDeltaTime <= Time.time + 1e-5f && fixedSteps++ < 10)
			{
				Time.fixedTime += Time.fixedDeltaTime;
				Time.deltaTime = Time.fixedDeltaTime;
				SendToAll ("FixedUpdate");
				Physics.Simulate ();
				Resume (c => c.wait is WaitForFixedUpdate);
			}
			// At most ten fixed steps run in one frame, and any backlog beyond that is dropped by
			// moving fixedTime up to the current time. Unity has no such step count; it limits
			// catching up only through Time.maximumDeltaTime.
			if (Time.fixedTime < Time.time - Time.fixedDeltaTime * 10) Time.fixedTime = Time.time;
			Time.deltaTime = delta;

			foreach (MonoBehaviour mb in Behaviours ())
			{
				if (!mb.started && Running (mb))
				{
					mb.started = true;
					Call (mb, "Start", null, false);
				}
			}
			SendToAll ("Update");
			RunInvokes ();
			Resume (c => (!(c.wait is YieldInstruction || c.wait is WWW) && c.waitFrame < Time.frameCount) || (c.wait is WaitForSeconds && Time.time >= c.resumeAt) || (c.wait is WWW w && w.isDone) || (c.wait is Coroutine other && other.done));
			foreach (Component c in tickers.ToArray ())
			{
				if (c.destroyed) { tickers.Remove (c); continue; }
				if (c.owner != null && c.owner.live && c.owner.activeFlag) Guard (c.EngineTick);
			}
			SendToAll ("LateUpdate");
			// OnGUI gets each queued input event and then one Repaint, with no Layout event before
			// any of them. Unity sends a Layout event ahead of each of these.
			foreach (Event e in Input.TakeGuiEvents ().Concat (new[] { new Event { type = EventType.Repaint } }))
			{
				Event.current = e;
				SendToAll ("OnGUI");
			}
			Resume (c => c.wait is WaitForEndOfFrame);

			foreach (var pair in destroyQueue.ToArray ())
			{
				if (pair.Value > Time.time + 1e-5f) continue;
				destroyQueue.Remove (pair);
				if (pair.Key) DestroyNow (pair.Key);
			}
			if (Application.pendingLevel != null)
			{
				string level = Application.pendingLevel;
				Application.pendingLevel = null;
				LoadScene (level);
			}
		}

		public static void SendToAll (string message) { SendToAll (message, null); }
		public static void SendToAll (string message, object value)
		{
			foreach (MonoBehaviour mb in Behaviours ()) if (Running (mb) && (mb.started || message != "Update" && message != "LateUpdate" && message != "FixedUpdate" && message != "OnGUI")) Call (mb, message, value, false);
		}

		static MonoBehaviour[] Behaviours ()
		{
			var list = new List<MonoBehaviour> ();
			foreach (GameObject go in allObjects.ToArray ())
				if (go.live) foreach (Component c in go.components) if (c is MonoBehaviour mb) list.Add (mb);
			return list.ToArray ();
		}

		static bool Running (MonoBehaviour mb) { return !mb.destroyed && mb.awoken && mb.enabled && mb.owner.live && mb.owner.activeFlag; }

		static void Guard (Action action)
		{
			try { action (); }
			catch (Exception e) { Report (e); }
		}

		static void Report (Exception e)
		{
			if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
			Exceptions.Add (e);
			Debug.LogError (e.GetType ().Name + ": " + e.Message + "\n" + e.StackTrace);
		}

		internal static MethodInfo FindMethod (Type type, string name, bool withArgument)
		{
			var key = (type, name, withArgument);
			if (methods.TryGetValue (key, out MethodInfo found)) return found;
			for (Type t = type; found == null && t != null && t != typeof (MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != name || m.IsGenericMethod) continue;
					int count = m.GetParameters ().Length;
					if (count == 1 && withArgument) { found = m; break; }
					if (count == 0 && found == null) found = m;
				}
			}
			return methods[key] = found;
		}

		// Calls a message by name; a method returning IEnumerator runs as a coroutine. Returns whether it exists.
		internal static bool Call (MonoBehaviour mb, string name, object value, bool withArgument)
		{
			MethodInfo m = FindMethod (mb.GetType (), name, withArgument || value != null);
			if (m == null) return false;
			try
			{
				object[] args = m.GetParameters ().Length == 1 ? new[] { value } : null;
				object result = m.Invoke (mb, args);
				if (result is IEnumerator routine) StartCoroutine (mb, routine, null);
			}
			catch (Exception e) { Report (e); }
			return true;
		}

		internal static void AwakenComponent (Component c)
		{
			if (!(c is MonoBehaviour mb) || mb.awoken) return;
			if (deferredAwake != null) { deferredAwake.Add (mb); return; }
			mb.awoken = true;
			Call (mb, "Awake", null, false);
			if (mb.enabled && !mb.destroyed && mb.owner.activeFlag) Call (mb, "OnEnable", null, false);
		}

		internal static void Awaken (GameObject root)
		{
			foreach (GameObject go in Tree (root).ToList ()) if (go.activeFlag) foreach (Component c in go.components.ToArray ()) AwakenComponent (c);
		}

		static IEnumerable<GameObject> Tree (GameObject root)
		{
			yield return root;
			foreach (Transform child in root.transform.children.ToArray ()) foreach (GameObject go in Tree (child.gameObject)) yield return go;
		}

		internal static void Activate (GameObject go)
		{
			foreach (Component c in go.components.ToArray ())
			{
				if (!(c is MonoBehaviour mb)) continue;
				if (!mb.awoken) AwakenComponent (mb);
				else if (mb.enabled) Call (mb, "OnEnable", null, false);
			}
		}

		internal static void Deactivate (GameObject go)
		{
			foreach (Component c in go.components.ToArray ())
			{
				if (!(c is MonoBehaviour mb) || !mb.awoken) continue;
				if (mb.enabled) Call (mb, "OnDisable", null, false);
				StopCoroutines (mb, null);
			}
		}

		internal static void QueueDestroy (Object obj, float at) { destroyQueue.Add (new KeyValuePair<Object, float> (obj, at)); }

		internal static void DestroyNow (Object obj)
		{
			if (obj.destroyed) return;
			if (obj is GameObject go)
			{
				foreach (Transform child in go.transform.children.ToArray ()) DestroyNow (child.gameObject);
				foreach (Component c in go.components.ToArray ()) DestroyComponent (c);
				go.destroyed = true;
				go.transform.SetParentLocal (null);
				allObjects.Remove (go);
			}
			else if (obj is Component component)
			{
				// Destroying a Transform here destroys its whole game object. Unity refuses to
				// destroy a Transform component and logs an error.
				if (component is Transform) DestroyNow (component.owner);
				else { DestroyComponent (component); component.owner.components.Remove (component); }
			}
			else obj.destroyed = true;
		}

		static void DestroyComponent (Component c)
		{
			if (c.destroyed) return;
			if (c is MonoBehaviour mb && mb.awoken && c.owner.live)
			{
				if (mb.enabled && c.owner.activeFlag) Call (mb, "OnDisable", null, false);
				Call (mb, "OnDestroy", null, false);
			}
			c.destroyed = true;
			coroutines.RemoveAll (co => co.owner == c);
			invocations.RemoveAll (i => i.owner == c);
		}

		internal static Coroutine StartCoroutine (MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			var co = new Coroutine { owner = owner, methodName = methodName };
			if (routine == null) { co.done = true; return co; }
			if (!owner.owner.live || !owner.owner.activeFlag)
			{
				// This is logged as a warning here, while Unity logs the inactive-object message
				// as an error.
				Debug.LogWarning ("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				co.done = true;
				return co;
			}
			co.stack.Push (routine);
			coroutines.Add (co);
			Advance (co);
			return co;
		}

		static void Advance (Coroutine co)
		{
			while (!co.done)
			{
				IEnumerator top = co.stack.Peek ();
				bool more;
				try { more = top.MoveNext (); }
				catch (Exception e) { Report (e); more = false; co.stack.Clear (); }
				if (!more)
				{
					if (co.stack.Count > 0) co.stack.Pop ();
					if (co.stack.Count == 0) { co.done = true; coroutines.Remove (co); }
					continue;
				}
				object current = top.Current;
				if (current is IEnumerator nested) { co.stack.Push (nested); continue; }
				co.wait = current;
				co.waitFrame = Time.frameCount;
				if (current is WaitForSeconds seconds) co.resumeAt = Time.time + seconds.seconds;
				return;
			}
		}

		static void Resume (Func<Coroutine, bool> ready)
		{
			foreach (Coroutine co in coroutines.ToArray ())
			{
				if (co.done || !coroutines.Contains (co) || !ready (co)) continue;
				if (co.owner.destroyed || !co.owner.owner.activeFlag) continue;
				Advance (co);
			}
		}

		internal static void StopCoroutines (MonoBehaviour owner, string methodName)
		{
			foreach (Coroutine co in coroutines.ToArray ())
			{
				if (co.owner != owner || (methodName != null && co.methodName != methodName)) continue;
				co.done = true;
				coroutines.Remove (co);
			}
		}

		internal static void AddInvoke (MonoBehaviour owner, string method, float time, float repeat)
		{
			invocations.Add (new Invocation { owner = owner, method = method, at = Time.time + time, repeat = repeat });
		}

		internal static void CancelInvoke (MonoBehaviour owner, string method)
		{
			invocations.RemoveAll (i => i.owner == owner && (method == null || i.method == method));
		}

		internal static bool IsInvoking (MonoBehaviour owner, string method)
		{
			return invocations.Any (i => i.owner == owner && (method == null || i.method == method));
		}

		static void RunInvokes ()
		{
			foreach (Invocation i in invocations.ToArray ())
			{
				if (!invocations.Contains (i) || Time.time < i.at - 1e-5f || !i.owner.owner.activeFlag) continue;
				if (i.repeat > 0f) i.at += i.repeat;
				else invocations.Remove (i);
				Call (i.owner, i.method, null, false);
			}
		}
	}
}
