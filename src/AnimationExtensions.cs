/*
 * Coroutine that plays a named clip on an Animation and then calls an optional callback. With
 * useTimeScale false it drives the clip itself from real elapsed time each frame and samples it,
 * so it keeps moving while Time.timeScale is zero. Otherwise it waits the clip's duration in
 * scaled time. The caller must run it, e.g. via StartCoroutine.
 */
#define DEBUG_LEVEL_LOG

using UnityEngine;
using System.Collections;

public static class AnimationExtensions {

	public static IEnumerator Play( this Animation animation, string clipName, bool useTimeScale, System.Action onComplete ) {
		if( !useTimeScale ) {
			AnimationState _currState = animation [clipName];
			bool isPlaying = true;
			float _progressTime = 0.0f;
			float _timeAtLastFrame = 0.0f;
			float _timeAtCurrentFrame = 0.0f;
			float deltaTime = 0.0f;

			animation.Play (clipName);

			_timeAtLastFrame = Time.realtimeSinceStartup;
			while( isPlaying ) {
				_timeAtCurrentFrame = Time.realtimeSinceStartup;
				deltaTime = _timeAtCurrentFrame - _timeAtLastFrame;
				_timeAtLastFrame = _timeAtCurrentFrame;

				_progressTime += deltaTime;
				// Duration is length / speed; length 2 at speed 2 gives 1 second, so 0.5 real
				// seconds in sets normalizedTime to 0.5.
				_currState.normalizedTime = _progressTime / (_currState.length / _currState.speed);
				animation.Sample ();


				if( _progressTime >= (_currState.length / _currState.speed) ) {
					// A looping clip restarts instead, so this loop never ends and onComplete
					// never runs for it.
					if( _currState.wrapMode != WrapMode.Loop ) {
						isPlaying = false;
					}
					else {
						_progressTime = 0.0f;
					}
				}

				yield return new WaitForEndOfFrame ();
			} // while(isplaying)

			yield return null;
			if( onComplete != null ) {
				onComplete.Invoke ();
			}

		}
		else {
			animation.Play (clipName);

			yield return new WaitForSeconds (animation [clipName].length / animation [clipName].speed);
			if( onComplete != null ) {
				onComplete.Invoke ();
			}
		}
	}
}
