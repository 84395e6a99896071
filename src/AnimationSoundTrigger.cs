/*
 * Lets animation events play a clip through SoundEffects, with or without volume and pitch. A clip
 * plays only in play mode and only when it is not null.
 */
using UnityEngine;

public class AnimationSoundTrigger : MonoBehaviour {
	void TriggerSound(AudioClip effect)
	{
		if(Application.isPlaying)
		{
			if(effect != null)
			{
				SoundEffects.Instance.PlayFX(effect);
			}
		}
		else
		{
		}
	}

	void TriggerSoundVolumePitch(AudioClip effect, float vol, float pitch)
	{
		if(Application.isPlaying)
		{
			if(effect != null)
			{
				SoundEffects.Instance.PlayFX(effect, vol, pitch);
			}
		}
		else
		{
		}
	}
}
