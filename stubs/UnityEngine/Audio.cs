// Stand-in for the Unity engine's audio (UnityEngine): AudioClip, AudioSource, AudioListener, AudioRolloffMode. No sound is made; sources only keep time.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum AudioRolloffMode
	{
		Logarithmic,
		Linear,
		Custom
	}

	public class AudioClip : Object
	{
		public float length { get; set; }

		public static AudioClip Create(string name, float length)
		{
			return new AudioClip { name = name, length = length };
		}
	}

	public class AudioListener : Behaviour
	{
		public static bool pause;
		public static float volume = 1f;

		static AudioListener()
		{
			Engine.OnReset += () => { pause = false; volume = 1f; };
		}
	}

	public class AudioSource : Behaviour
	{
		public static readonly List<AudioClip> played = new List<AudioClip>();

		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public AudioRolloffMode rolloffMode = AudioRolloffMode.Logarithmic;
		public float time;
		bool playing, paused;

		static AudioSource()
		{
			Engine.OnReset += () => played.Clear();
		}

		public AudioSource()
		{
			Engine.RegisterTicker(this);
		}

		public bool isPlaying
		{
			get { return playing && !paused; }
		}

		public void Play()
		{
			// Returns silently for a disabled source; Unity logs a warning when a disabled
			// AudioSource is asked to play.
			if (!enabled || clip == null)
				return;
			if (!paused)
				time = 0f;
			paused = false;
			playing = true;
			played.Add(clip);
		}

		public void Stop()
		{
			playing = paused = false;
			time = 0f;
		}

		internal override void EngineTick()
		{
			if (!playing || paused || AudioListener.pause)
				return;
			time += Time.unscaledDeltaTime * Mathf.Abs(pitch);
			if (clip != null && time < clip.length)
				return;
			if (loop && clip != null && clip.length > 0f)
				time %= clip.length;
			else
				Stop();
		}
	}
}
