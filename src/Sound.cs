// One playing sound: the AudioSource that plays it, and a fade-in of that source to its current volume.
using System.Collections;
using UnityEngine;

public class Sound
{
	public AudioSource audioSource;

	public Sound(AudioSource audioSource)
	{
		this.audioSource = audioSource;
	}

	public IEnumerator fadeIn(float duration)
	{
		return audioSource.fadeIn(duration);
	}
}
