// Stand-in for the Unity engine's legacy animation (UnityEngine): Animation, AnimationState, AnimationClip, AnimationEvent, WrapMode, PlayMode, TrackedReference. Clips carry only a length and their events; playing advances state time each frame and sends the events passed to the animated object, with their object parameter.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode
	{
		Default = 0,
		Once = 1,
		Clamp = 1,
		Loop = 2,
		PingPong = 4,
		ClampForever = 8
	}

	public enum PlayMode
	{
		StopSameLayer = 0,
		StopAll = 4
	}

	public class TrackedReference
	{
		internal virtual bool IsDead { get { return false; } }

		static bool IsNull(TrackedReference r)
		{
			return ReferenceEquals(r, null) || r.IsDead;
		}

		public static bool operator ==(TrackedReference x, TrackedReference y)
		{
			bool xn = IsNull(x), yn = IsNull(y);
			if (xn || yn)
				return xn && yn;
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(TrackedReference x, TrackedReference y)
		{
			return !(x == y);
		}

		public static implicit operator bool(TrackedReference r)
		{
			return !IsNull(r);
		}

		public override bool Equals(object o)
		{
			return ReferenceEquals(this, o);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}

	public class AnimationEvent
	{
		public float time;
		public string functionName;
		public Object objectReferenceParameter;
	}

	public class AnimationClip : Object
	{
		internal readonly List<AnimationEvent> events = new List<AnimationEvent>();
		public float length { get; set; }
		public WrapMode wrapMode { get; set; }

		public void AddEvent(AnimationEvent evt)
		{
			events.Add(evt);
		}

		public static AnimationClip Create(string name, float length)
		{
			return new AnimationClip { name = name, length = length };
		}
	}

	public class AnimationState : TrackedReference
	{
		internal Animation owner;
		public string name { get; internal set; }
		public AnimationClip clip { get; internal set; }
		public float time { get; set; }
		public float speed { get; set; } = 1f;
		public float weight { get; set; }
		public bool enabled { get; set; }
		public int layer { get; set; }
		public WrapMode wrapMode { get; set; }

		public float length
		{
			get { return clip != null ? clip.length : 0f; }
		}

		public float normalizedTime
		{
			get { return length > 0f ? time / length : 0f; }
			set { time = value * length; }
		}

		internal override bool IsDead
		{
			get { return owner == null || owner.destroyed; }
		}
	}

	public class Animation : Behaviour, IEnumerable
	{
		List<AnimationState> states = new List<AnimationState>();
		AnimationClip defaultClip;
		WrapMode mode;

		public Animation()
		{
			Engine.RegisterTicker(this);
		}

		public AnimationClip clip
		{
			get { return defaultClip; }
			set
			{
				defaultClip = value;
				if (value != null && DefaultState() == null)
					AddClip(value, value.name);
			}
		}

		public AnimationState this[string name]
		{
			get { return states.Find(s => s.name == name); }
		}

		public bool isPlaying
		{
			get { return states.Exists(s => s.enabled); }
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			states.RemoveAll(s => s.name == newName);
			states.Add(new AnimationState { owner = this, name = newName, clip = clip, wrapMode = clip.wrapMode != WrapMode.Default ? clip.wrapMode : mode });
		}

		public bool Play()
		{
			return Play(PlayMode.StopSameLayer);
		}

		public bool Play(PlayMode playMode)
		{
			AnimationState state = DefaultState();
			return state != null && Play(state.name, playMode);
		}

		AnimationState DefaultState()
		{
			if (defaultClip == null)
				return null;
			return this[defaultClip.name] ?? states.Find(s => s.clip == defaultClip);
		}

		public bool Play(string animation)
		{
			return Play(animation, PlayMode.StopSameLayer);
		}

		public bool Play(string animation, PlayMode playMode)
		{
			AnimationState state = this[animation];
			if (state == null)
			{
				Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
				return false;
			}
			foreach (AnimationState s in states)
				if (s != state && (playMode == PlayMode.StopAll || s.layer == state.layer))
					StopState(s);
			state.enabled = true;
			state.weight = 1f;
			return true;
		}

		public void Stop()
		{
			foreach (AnimationState s in states)
				StopState(s);
		}

		public void Stop(string name)
		{
			AnimationState s = this[name];
			if (s != null)
				StopState(s);
		}

		static void StopState(AnimationState s)
		{
			s.enabled = false;
			s.weight = 0f;
			s.time = 0f;
		}

		public void Rewind()
		{
			foreach (AnimationState s in states)
				s.time = 0f;
		}

		public void Rewind(string name)
		{
			AnimationState s = this[name];
			if (s != null)
				s.time = 0f;
		}

		/// <summary>
		/// Does nothing here; Unity's Sample evaluates the enabled states at their current times
		/// and applies the result to the object.
		/// </summary>
		public void Sample()
		{
		}

		public IEnumerator GetEnumerator()
		{
			return states.ToArray().GetEnumerator();
		}

		internal override void EngineTick()
		{
			if (!enabled)
				return;
			List<AnimationEvent> passed = new List<AnimationEvent>();
			foreach (AnimationState s in states)
			{
				if (!s.enabled)
					continue;
				// Event times are compared with a state time that is never wrapped, so a looping
				// clip fires each event only on its first pass here, while Unity fires it on every
				// loop.
				float from = s.time;
				s.time += Time.deltaTime * s.speed;
				if (s.clip != null)
					foreach (AnimationEvent e in s.clip.events)
						if (e.time > from && e.time <= s.time)
							passed.Add(e);
				bool once = s.wrapMode == WrapMode.Once || s.wrapMode == WrapMode.Default;
				if (once && (s.speed < 0f ? s.time <= 0f : s.time >= s.length))
					StopState(s);
			}
			// This stub always passes objectReferenceParameter and stays silent when no receiver
			// exists. Unity passes whichever parameter, or the AnimationEvent itself, the
			// receiving method's signature asks for, and logs an error when no method takes it.
			foreach (AnimationEvent e in passed)
				gameObject.SendMessage(e.functionName, e.objectReferenceParameter, SendMessageOptions.DontRequireReceiver);
		}

		internal override void OnEngineCloned(Component source, Func<Object, Object> remap)
		{
			List<AnimationState> copies = new List<AnimationState>();
			foreach (AnimationState s in ((Animation)source).states)
				copies.Add(new AnimationState { owner = this, name = s.name, clip = s.clip, speed = s.speed, layer = s.layer, wrapMode = s.wrapMode });
			states = copies;
		}
	}
}
