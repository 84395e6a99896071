/*
 * Pooled one-shot effects: PlayAndRemovePooledEffect restarts the effect with emission on (a
 * retired effect had it switched off) and hands its game object back to ObjectPoolManager once
 * the longest of the played systems' durations has passed; withChildren (false when left out)
 * also plays the child systems. RemovePooledEffectImmediately stops it, clears its particles and
 * hands it back at once.
 */
using UnityEngine;

public static class ParticleSystemPoolExtensions
{
	public static void PlayAndRemovePooledEffect(this ParticleSystem emitter)
	{
		PlayAndRemovePooledEffect(emitter, false);
	}

	public static void PlayAndRemovePooledEffect(this ParticleSystem emitter, bool withChildren)
	{
		float duration = emitter.duration;
		if (withChildren)
		{
			ParticleSystem[] systems = emitter.GetComponentsInChildren<ParticleSystem>();
			for (int i = 0; i < systems.Length; i++)
			{
				duration = Mathf.Max(duration, systems[i].duration);
			}
		}

		emitter.Stop(withChildren);
		emitter.Clear(withChildren);
		emitter.SetEmission(true, withChildren);
		emitter.Play(withChildren);
		ObjectPoolManager.destroyPooled(emitter.gameObject, duration);
	}

	public static void RemovePooledEffectImmediately(this ParticleSystem emitter)
	{
		emitter.Stop(true);
		emitter.Clear(true);
		emitter.SetEmission(false, true);
		ObjectPoolManager.destroyPooled(emitter.gameObject);
	}
}
