/*
 * The global sound player, So.und. It lives on its own GameObject, kept across scene loads and
 * made on first use. Effects play through the first of its AudioSources that is not playing,
 * adding one when all are busy. Background music has one source of its own, so a new track
 * replaces the one playing.
 */
using System.Collections.Generic;
using UnityEngine;

public class So : MonoBehaviour
{
	private static So _und;
	public static So und
	{
		get
		{
			if (!_und)
			{
				_und = FindObjectOfType(typeof(So)) as So;

				if (!_und)
				{
					GameObject owner = new GameObject("So");
					_und = owner.AddComponent<So>();
					DontDestroyOnLoad(owner);
				}
			}
			return _und;
		}
	}

	private List<Sound> _effects = new List<Sound>();
	private Sound _music;

	public Sound playSound(AudioClip clip)
	{
		return playSound(clip, AudioRolloffMode.Logarithmic, 1f, 1f);
	}

	public Sound playSound(AudioClip clip, AudioRolloffMode rolloffMode, float volume, float pitch)
	{
		Sound sound = null;
		for (int i = 0; i < _effects.Count; i++)
		{
			if (!_effects[i].audioSource.isPlaying)
			{
				sound = _effects[i];
				break;
			}
		}
		if (sound == null)
		{
			sound = new Sound(gameObject.AddComponent<AudioSource>());
			_effects.Add(sound);
		}

		AudioSource source = sound.audioSource;
		source.clip = clip;
		source.rolloffMode = rolloffMode;
		source.volume = volume;
		source.pitch = pitch;
		source.loop = false;
		source.Play();
		return sound;
	}

	public Sound playBGMusic(AudioClip clip, float volume, bool loop)
	{
		if (_music == null)
		{
			_music = new Sound(gameObject.AddComponent<AudioSource>());
		}

		AudioSource source = _music.audioSource;
		source.Stop();
		source.clip = clip;
		source.volume = volume;
		source.pitch = 1f;
		source.loop = loop;
		source.Play();
		return _music;
	}
}
