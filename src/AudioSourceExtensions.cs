/*
 * Coroutines, started with StartCoroutine, that ramp an AudioSource's volume linearly over a
 * duration.
 */
using System.Collections;
using UnityEngine;

public static class AudioSourceExtensions
{
    public static IEnumerator fadeOut(this AudioSource audioSource, float duration, System.Action onComplete)
    {
		float startingVolume = audioSource.volume;
        
		while(audioSource.volume > 0)
		{
			// A starting volume of 1.0 over 2 s drops by 0.5 per second. onComplete runs once the
			// volume is no longer above 0.
			audioSource.volume -= Time.deltaTime * startingVolume / duration;
            yield return null;
        }

		if(onComplete != null)
		{
			onComplete();
		}
    }

    public static IEnumerator fadeIn(this AudioSource audioSource, float duration)
    {
		// The current volume is the target, so the fade restarts from 0 and climbs back to it.
		float targetVolume = audioSource.volume;
		audioSource.volume = 0;

		while(audioSource.volume < targetVolume)
		{
			audioSource.volume += Time.deltaTime * targetVolume / duration;
            yield return null;
        }
    }
}
