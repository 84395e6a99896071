// Stand-in for the iTween tween library: Hashtable-driven move/rotate/scale/punch/shake/fade/value tweens, one component per tween ticking in Update, and the per-frame *Update helpers.
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	// Order matters for Ease(): seven families of In/Out/InOut, linear, spring, three more families, punch.
	public enum EaseType
	{
		easeInQuad, easeOutQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic,
		easeInQuart, easeOutQuart, easeInOutQuart, easeInQuint, easeOutQuint, easeInOutQuint,
		easeInSine, easeOutSine, easeInOutSine, easeInExpo, easeOutExpo, easeInOutExpo,
		easeInCirc, easeOutCirc, easeInOutCirc, linear, spring,
		easeInBounce, easeOutBounce, easeInOutBounce, easeInBack, easeOutBack, easeInOutBack,
		easeInElastic, easeOutElastic, easeInOutElastic, punch
	}

	public enum LoopType { none, loop, pingPong }

	enum Kind { Move, Rotate, Scale, MoveBy, RotateBy, PunchScale, PunchRotation, ShakePosition, ShakeRotation, Fade, Value }

	Kind kind;
	Hashtable args;
	EaseType ease = EaseType.easeOutExpo;
	LoopType loop;
	float time = 1f, delayLeft, elapsed;
	bool isLocal, ignoreTimeScale, running, reverse, stopped, hasTo;
	Vector3 from, to, applied;
	Vector3[] points;
	Renderer[] renderers;
	float[] startAlphas;
	float alpha;
	object value;

	public static Hashtable Hash(params object[] args)
	{
		Hashtable h = new Hashtable();
		// An odd trailing argument is dropped without notice here, while iTween's Hash logs an
		// error and returns null when the argument count is odd.
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			h[args[i]] = args[i + 1];
		}
		return h;
	}

	/// <summary>
	/// Does nothing in this stub, while iTween's Init adds a tween component to the object up front
	/// so that a first real tween starts without a hitch.
	/// </summary>
	public static void Init(GameObject target)
	{
	}

	public static void Stop(GameObject target)
	{
		foreach (iTween t in target.GetComponents<iTween>())
		{
			t.Kill();
		}
	}

	public static void Stop(GameObject target, bool includechildren)
	{
		Stop(target);
		if (includechildren)
		{
			foreach (Transform child in target.transform)
			{
				Stop(child.gameObject, true);
			}
		}
	}

	public static void MoveTo(GameObject target, Hashtable args)
	{
		iTween t = Launch(target, args, Kind.Move);
		// Only a Vector3[] path is used here, while iTween also takes a Transform[] path; such a
		// path is ignored, so the move goes to the position argument instead.
		if (t.args["path"] is Vector3[])
		{
			t.points = (Vector3[])t.args["path"];
		}
	}

	public static void MoveFrom(GameObject target, Hashtable args)
	{
		iTween t = Launch(target, args, Kind.Move);
		t.to = t.GetPos();
		t.hasTo = true;
		t.SetPos(Target(t.args, t.to, "position"));
	}

	public static void MoveBy(GameObject target, Hashtable args)
	{
		Launch(target, args, Kind.MoveBy);
	}

	public static void RotateTo(GameObject target, Hashtable args)
	{
		Launch(target, args, Kind.Rotate);
	}

	public static void RotateFrom(GameObject target, Hashtable args)
	{
		iTween t = Launch(target, args, Kind.Rotate);
		t.to = t.GetEuler();
		t.hasTo = true;
		t.SetEuler(Target(t.args, t.to, "rotation"));
	}

	public static void RotateBy(GameObject target, Hashtable args)
	{
		Launch(target, args, Kind.RotateBy);
	}

	public static void ScaleTo(GameObject target, Hashtable args)
	{
		Launch(target, args, Kind.Scale);
	}

	public static void ScaleFrom(GameObject target, Hashtable args)
	{
		iTween t = Launch(target, args, Kind.Scale);
		t.to = target.transform.localScale;
		t.hasTo = true;
		target.transform.localScale = Target(t.args, t.to, "scale");
	}

	public static void PunchScale(GameObject target, Hashtable args)
	{
		Launch(target, args, Kind.PunchScale);
	}

	public static void PunchRotation(GameObject target, Hashtable args)
	{
		Launch(target, args, Kind.PunchRotation);
	}

	public static void ShakePosition(GameObject target, Hashtable args)
	{
		Launch(target, args, Kind.ShakePosition);
	}

	public static void ShakeRotation(GameObject target, Hashtable args)
	{
		Launch(target, args, Kind.ShakeRotation);
	}

	public static void FadeTo(GameObject target, Hashtable args)
	{
		Launch(target, args, Kind.Fade);
	}

	public static void ValueTo(GameObject target, Hashtable args)
	{
		Launch(target, args, Kind.Value);
	}

	public static void MoveUpdate(GameObject target, Vector3 position, float time)
	{
		MoveUpdate(target, Hash("position", position, "time", time));
	}

	public static void MoveUpdate(GameObject target, Hashtable args)
	{
		Hashtable a = Lower(args);
		Transform tr = target.transform;
		bool local = Bool(a, "islocal");
		Vector3 now = local ? tr.localPosition : tr.position;
		Vector3 v = now + (Target(a, now, "position") - now) * UpdateFraction(a);
		if (local)
		{
			tr.localPosition = v;
		}
		else
		{
			tr.position = v;
		}
	}

	public static void RotateUpdate(GameObject target, Vector3 rotation, float time)
	{
		RotateUpdate(target, Hash("rotation", rotation, "time", time));
	}

	public static void RotateUpdate(GameObject target, Hashtable args)
	{
		Hashtable a = Lower(args);
		Transform tr = target.transform;
		bool local = Bool(a, "islocal");
		Vector3 now = local ? tr.localEulerAngles : tr.eulerAngles;
		Vector3 v = now + (Shortest(now, Target(a, now, "rotation")) - now) * UpdateFraction(a);
		if (local)
		{
			tr.localEulerAngles = v;
		}
		else
		{
			tr.eulerAngles = v;
		}
	}

	public static void LookUpdate(GameObject target, Vector3 looktarget, float time)
	{
		Vector3 dir = looktarget - target.transform.position;
		if (dir.sqrMagnitude > 0f)
		{
			RotateUpdate(target, Hash("rotation", Quaternion.LookRotation(dir, Vector3.up).eulerAngles, "time", time));
		}
	}

	/// <summary>
	/// Each call covers deltaTime/time of the remaining gap, with time 1 when absent, while
	/// iTween's update helpers damp with Mathf.SmoothDamp, scale time by 0.05 and use 0.05 when
	/// time is absent.
	/// </summary>
	static float UpdateFraction(Hashtable a)
	{
		float t = a.Contains("time") ? Float(a["time"]) : 1f;
		return t > 0f ? Mathf.Clamp01(Time.deltaTime / t) : 1f;
	}

	static Hashtable Lower(Hashtable h)
	{
		Hashtable a = new Hashtable();
		foreach (DictionaryEntry e in h)
		{
			a[e.Key.ToString().ToLowerInvariant()] = e.Value;
		}
		return a;
	}

	static float Float(object o)
	{
		return System.Convert.ToSingle(o);
	}

	static bool Bool(Hashtable a, string key)
	{
		return a.Contains(key) && System.Convert.ToBoolean(a[key]);
	}

	static T Parse<T>(object o)
	{
		return o is string ? (T)System.Enum.Parse(typeof(T), (string)o, true) : (T)o;
	}

	// The vector under key (or current), with any "x"/"y"/"z" entries overriding single components.
	static Vector3 Target(Hashtable a, Vector3 current, string key)
	{
		Vector3 v = a[key] is Vector3 ? (Vector3)a[key] : current;
		if (a.Contains("x"))
		{
			v.x = Float(a["x"]);
		}
		if (a.Contains("y"))
		{
			v.y = Float(a["y"]);
		}
		if (a.Contains("z"))
		{
			v.z = Float(a["z"]);
		}
		return v;
	}

	static float Angle(float a, float b)
	{
		float d = (b - a) % 360f;
		if (d > 180f)
		{
			d -= 360f;
		}
		else if (d < -180f)
		{
			d += 360f;
		}
		return a + d;
	}

	static Vector3 Shortest(Vector3 a, Vector3 b)
	{
		return new Vector3(Angle(a.x, b.x), Angle(a.y, b.y), Angle(a.z, b.z));
	}

	static iTween Launch(GameObject target, Hashtable hash, Kind kind)
	{
		Hashtable a = Lower(hash);
		iTween t = target.AddComponent<iTween>();
		t.kind = kind;
		t.args = a;
		// Only time sets the duration here, while iTween's speed argument, which derives the time
		// from the distance, is ignored.
		if (a.Contains("time"))
		{
			t.time = Float(a["time"]);
		}
		if (a.Contains("delay"))
		{
			t.delayLeft = Float(a["delay"]);
		}
		if (a.Contains("easetype"))
		{
			t.ease = Parse<EaseType>(a["easetype"]);
		}
		if (a.Contains("looptype"))
		{
			t.loop = Parse<LoopType>(a["looptype"]);
		}
		t.isLocal = Bool(a, "islocal");
		t.ignoreTimeScale = Bool(a, "ignoretimescale");
		return t;
	}

	Vector3 GetPos()
	{
		return isLocal ? transform.localPosition : transform.position;
	}

	void SetPos(Vector3 v)
	{
		if (isLocal)
		{
			transform.localPosition = v;
		}
		else
		{
			transform.position = v;
		}
	}

	Vector3 GetEuler()
	{
		return isLocal ? transform.localEulerAngles : transform.eulerAngles;
	}

	void SetEuler(Vector3 v)
	{
		if (isLocal)
		{
			transform.localEulerAngles = v;
		}
		else
		{
			transform.eulerAngles = v;
		}
	}

	void Kill()
	{
		if (!stopped)
		{
			stopped = true;
			Destroy(this);
		}
	}

	static int Family(Kind k)
	{
		return k == Kind.MoveBy ? (int)Kind.Move : k == Kind.RotateBy ? (int)Kind.Rotate : (int)k;
	}

	void Update()
	{
		if (stopped)
		{
			return;
		}
		float dt = ignoreTimeScale ? Engine.FrameTime : Time.deltaTime;
		if (!running)
		{
			delayLeft -= dt;
			if (delayLeft > 0f)
			{
				return;
			}
			dt = -delayLeft;
			Begin();
			if (stopped)
			{
				return;
			}
		}
		elapsed += dt;
		bool done = false;
		if (elapsed >= time)
		{
			if (loop == LoopType.none)
			{
				done = true;
				elapsed = time;
			}
			else
			{
				// A looping tween never sends oncomplete here, while iTween sends it at the end of
				// each cycle.
				elapsed = time > 0f ? elapsed % time : 0f;
				if (loop == LoopType.pingPong)
				{
					reverse = !reverse;
				}
			}
		}
		float p = time > 0f ? elapsed / time : 1f;
		Apply(reverse ? 1f - p : p);
		Callback("onupdate", value);
		if (done && !stopped)
		{
			stopped = true;
			Callback("oncomplete", null);
			Destroy(this);
		}
	}

	// Runs when the delay is over: a newer move/rotate/scale/... tween takes over from a running one of its kind.
	void Begin()
	{
		running = true;
		if (kind != Kind.Value)
		{
			foreach (iTween other in gameObject.GetComponents<iTween>())
			{
				// A running tween of the same family is always killed here, while iTween disposes
				// the new tween instead when its arguments match the running one exactly.
				if (other != this && other.running && Family(other.kind) == Family(kind))
				{
					other.Kill();
				}
			}
		}
		switch (kind)
		{
			case Kind.Move:
				from = GetPos();
				if (!hasTo)
				{
					to = Target(args, from, "position");
				}
				if (points != null)
				{
					Vector3[] p = points;
					bool atStart = p.Length > 0 && (p[0] - from).sqrMagnitude < 1e-6f;
					points = new Vector3[p.Length + (atStart ? 0 : 1)];
					points[0] = from;
					System.Array.Copy(p, 0, points, atStart ? 0 : 1, p.Length);
				}
				break;
			case Kind.Rotate:
				from = GetEuler();
				to = Shortest(from, hasTo ? to : Target(args, from, "rotation"));
				break;
			case Kind.Scale:
				from = transform.localScale;
				if (!hasTo)
				{
					to = Target(args, from, "scale");
				}
				break;
			case Kind.MoveBy:
				// Moves along the object's own axes only, while iTween's space argument, which can
				// choose world axes, is ignored.
				to = transform.rotation * Target(args, Vector3.zero, "amount");
				break;
			case Kind.RotateBy:
				to = Target(args, Vector3.zero, "amount") * 360f;
				break;
			case Kind.Fade:
				alpha = Float(args.Contains("alpha") ? args["alpha"] : args["amount"]);
				renderers = !args.Contains("includechildren") || Bool(args, "includechildren") ? GetComponentsInChildren<Renderer>() : GetComponents<Renderer>();
				startAlphas = new float[renderers.Length];
				for (int i = 0; i < renderers.Length; i++)
				{
					startAlphas[i] = renderers[i].material.color.a;
				}
				break;
			case Kind.Value:
				break;
			default:
				to = Target(args, Vector3.zero, "amount");
				break;
		}
		Callback("onstart", null);
	}

	void Apply(float p)
	{
		float e = Ease(ease, p);
		switch (kind)
		{
			case Kind.Move:
				SetPos(points != null ? PathPoint(points, Mathf.Clamp01(e)) : from + (to - from) * e);
				break;
			case Kind.Rotate:
				SetEuler(from + (to - from) * e);
				break;
			case Kind.Scale:
				transform.localScale = from + (to - from) * e;
				break;
			case Kind.MoveBy:
				transform.position += to * e - applied;
				applied = to * e;
				break;
			case Kind.RotateBy:
				Turn(to * e);
				break;
			case Kind.PunchScale:
				transform.localScale += to * Punch(p) - applied;
				applied = to * Punch(p);
				break;
			case Kind.PunchRotation:
				Turn(to * Punch(p));
				break;
			case Kind.ShakePosition:
				Vector3 o = Shake(p);
				transform.position += o - applied;
				applied = o;
				break;
			case Kind.ShakeRotation:
				Turn(Shake(p));
				break;
			case Kind.Fade:
				for (int i = 0; i < renderers.Length; i++)
				{
					if (renderers[i] != null)
					{
						Color c = renderers[i].material.color;
						c.a = startAlphas[i] + (alpha - startAlphas[i]) * e;
						renderers[i].material.color = c;
					}
				}
				break;
			case Kind.Value:
				value = Lerp(args["from"], args["to"], e);
				break;
		}
	}

	// Offset-style tweens (by/punch/shake) rotate by the change of their offset, so other rotation changes survive.
	void Turn(Vector3 offset)
	{
		transform.localRotation = transform.localRotation * Quaternion.Inverse(Quaternion.Euler(applied)) * Quaternion.Euler(offset);
		applied = offset;
	}

	Vector3 Shake(float p)
	{
		if (p >= 1f)
		{
			return Vector3.zero;
		}
		float k = 1f - p;
		return new Vector3(to.x * Random.Range(-1f, 1f) * k, to.y * Random.Range(-1f, 1f) * k, to.z * Random.Range(-1f, 1f) * k);
	}

	void Callback(string key, object arg)
	{
		string method = args[key] as string;
		if (method == null)
		{
			return;
		}
		GameObject target = args[key + "target"] as GameObject;
		if ((object)target == null)
		{
			target = gameObject;
		}
		if (arg == null)
		{
			arg = args[key + "params"];
		}
		if (target != null)
		{
			target.SendMessage(method, arg, SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>
	/// Only Vector3, Color and numbers are handled here, while iTween's ValueTo also tweens Vector2
	/// and Rect; those values reach Float and fail to convert.
	/// </summary>
	static object Lerp(object a, object b, float e)
	{
		if (a is Vector3)
		{
			return (Vector3)a + ((Vector3)b - (Vector3)a) * e;
		}
		if (a is Color)
		{
			Color x = (Color)a;
			Color y = (Color)b;
			return new Color(x.r + (y.r - x.r) * e, x.g + (y.g - x.g) * e, x.b + (y.b - x.b) * e, x.a + (y.a - x.a) * e);
		}
		float f = Float(a);
		return f + (Float(b) - f) * e;
	}

	// Catmull-Rom curve through all points, the parameter spread evenly over the segments.
	static Vector3 PathPoint(Vector3[] pts, float t)
	{
		int n = pts.Length - 1;
		if (n < 1)
		{
			return pts[0];
		}
		float s = t * n;
		int i = System.Math.Min((int)s, n - 1);
		float u = s - i;
		Vector3 p1 = pts[i];
		Vector3 p2 = pts[i + 1];
		Vector3 p0 = i > 0 ? pts[i - 1] : p1 * 2f - p2;
		Vector3 p3 = i + 2 <= n ? pts[i + 2] : p2 * 2f - p1;
		return 0.5f * (p1 * 2f + (p2 - p0) * u + (p0 * 2f - p1 * 5f + p2 * 4f - p3) * (u * u) + (p1 * 3f - p0 - p2 * 3f + p3) * (u * u * u));
	}

	// Decaying wobble that starts towards +1 and ends at 0.
	static float Punch(float p)
	{
		return p <= 0f || p >= 1f ? 0f : (float)(System.Math.Exp(-4.0 * p) * System.Math.Sin(6.0 * System.Math.PI * p));
	}

	static float Ease(EaseType type, float t)
	{
		int i = (int)type;
		if (type == EaseType.linear)
		{
			return t;
		}
		if (type == EaseType.spring)
		{
			return (float)(1.0 - System.Math.Cos(4.5 * System.Math.PI * t) * System.Math.Exp(-6.0 * t));
		}
		if (type == EaseType.punch)
		{
			return Punch(t);
		}
		int family = i < 21 ? i / 3 : 7 + (i - 23) / 3;
		int mode = i < 21 ? i % 3 : (i - 23) % 3;
		if (mode == 0)
		{
			return In(family, t);
		}
		if (mode == 1)
		{
			return 1f - In(family, 1f - t);
		}
		return t < 0.5f ? In(family, t * 2f) * 0.5f : 1f - In(family, 2f - t * 2f) * 0.5f;
	}

	// The ease-in curve of each family: 0 quad, 1 cubic, 2 quart, 3 quint, 4 sine, 5 expo, 6 circ, 7 bounce, 8 back, 9 elastic.
	static float In(int family, float t)
	{
		double x = t;
		switch (family)
		{
			case 4:
				return (float)(1.0 - System.Math.Cos(x * System.Math.PI / 2.0));
			case 5:
				return x <= 0.0 ? 0f : (float)System.Math.Pow(2.0, 10.0 * (x - 1.0));
			case 6:
				return (float)(1.0 - System.Math.Sqrt(System.Math.Max(0.0, 1.0 - x * x)));
			case 7:
				return 1f - BounceOut(1f - t);
			case 8:
				return (float)(x * x * (2.70158 * x - 1.70158));
			case 9:
				return x <= 0.0 ? 0f : x >= 1.0 ? 1f : (float)(-System.Math.Pow(2.0, 10.0 * x - 10.0) * System.Math.Sin((10.0 * x - 10.75) * 2.0 * System.Math.PI / 3.0));
			default:
				return (float)System.Math.Pow(x, family + 2);
		}
	}

	static float BounceOut(float t)
	{
		if (t < 1f / 2.75f)
		{
			return 7.5625f * t * t;
		}
		if (t < 2f / 2.75f)
		{
			t -= 1.5f / 2.75f;
			return 7.5625f * t * t + 0.75f;
		}
		if (t < 2.5f / 2.75f)
		{
			t -= 2.25f / 2.75f;
			return 7.5625f * t * t + 0.9375f;
		}
		t -= 2.625f / 2.75f;
		return 7.5625f * t * t + 0.984375f;
	}
}
