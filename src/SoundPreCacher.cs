/*
 * After one frame, plays every clip in listOfAllSounds in turn at testVolume and pitch 4.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SoundPreCacher : MonoBehaviour
{

    public AudioClip[] listOfAllSounds;
    public AudioClip[] listOfAllMusic;
    public float testVolume;
    
    // Use this for initialization
    void Start()
    {
        // Started by name, so the string must match the coroutine's method name.
        StartCoroutine("LoadSounds");
    }

    IEnumerator LoadSounds()
    {
        yield return null;

        for (int i = 0; i < listOfAllSounds.Length; ++i)
        {
            AudioClip clip = listOfAllSounds[i];
            So.und.playSound(clip, AudioRolloffMode.Linear, testVolume, 4.0f);
            // Waits an eighth of the clip's length, which is 0.25 s for a 2 s clip.
            yield return new WaitForSeconds(clip.length/8);
        }
    }
}
