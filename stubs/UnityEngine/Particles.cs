// Stand-in for the Unity engine's particles (UnityEngine): ParticleSystem (Shuriken) and the legacy ParticleEmitter. Particles are only counted, each living startLifetime seconds.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class ParticleEmitter : Component
	{
		public bool emit = true;
	}

	public class ParticleSystem : Component
	{
		public float duration = 5f;
		public bool loop = true;
		public bool playOnAwake = true;
		public bool enableEmission = true;
		public float emissionRate = 10f;
		public float startLifetime = 5f;
		public float time;
		bool playing;
		float pendingEmission;
		/// <summary>
		/// Each entry is only a particle's remaining lifetime in seconds; unlike Unity, these
		/// particles have no position, velocity, size or color.
		/// </summary>
		List<float> particles = new List<float>();

		public ParticleSystem()
		{
			Engine.RegisterTicker(this);
		}

		public void Play()
		{
			Play(true);
		}

		public void Play(bool withChildren)
		{
			ForEach(withChildren, p =>
			{
				if (!p.playing)
				{
					p.playing = true;
					p.time = 0f;
				}
			});
		}

		public void Stop()
		{
			Stop(true);
		}

		public void Stop(bool withChildren)
		{
			ForEach(withChildren, p => p.playing = false);
		}

		public void Clear(bool withChildren)
		{
			ForEach(withChildren, p => p.particles.Clear());
		}

		public void Emit(int count)
		{
			for (int i = 0; i < count; i++)
				particles.Add(startLifetime);
		}

		void ForEach(bool withChildren, Action<ParticleSystem> action)
		{
			if (!withChildren)
				action(this);
			else
				foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true))
					action(p);
		}

		internal override void EngineTick()
		{
			float dt = Time.deltaTime;
			for (int i = particles.Count - 1; i >= 0; i--)
				if ((particles[i] -= dt) <= 0f)
					particles.RemoveAt(i);
			if (!playing)
				return;
			time += dt;
			if (enableEmission && (loop || time <= duration))
			{
				pendingEmission += emissionRate * dt;
				int count = (int)pendingEmission;
				pendingEmission -= count;
				Emit(count);
			}
			if (loop && duration > 0f)
				time %= duration;
			else if (!loop && time >= duration)
			{
				time = duration;
				if (particles.Count == 0)
					playing = false;
			}
		}

		internal override void OnEngineCloned(Component source, Func<Object, Object> remap)
		{
			particles = new List<float>();
			playing = false;
			pendingEmission = 0f;
		}
	}
}
