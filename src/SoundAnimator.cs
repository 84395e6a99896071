using UnityEngine;

public class SoundAnimator : MonoBehaviour
{
	void PlaySound ( AudioClip clip )
	{
		// global instance for sounds
		So.und.playSound( clip );
	}
}
