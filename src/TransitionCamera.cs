/*
 * Drives the camera through arena intros and outros. On each begin event it enables itself and is
 * parented to the arena's animated bone; on each end event it returns to its original parent and
 * disables itself. Win, death and pause-quit events only record a state. The intro plays the
 * level-start sound only while the state is LevelIntro, which the end of an outro restores.
 */
using UnityEngine;

public class TransitionCamera : MonoBehaviour
{
	private enum CameraState
	{
		Idle,
		LevelIntro,
		PlayerOverwhelmed,
		LevelComplete,
		PauseQuit
	}

	/// <summary>
	/// Starts at LevelIntro so the first intro plays the start sound; the end of the intro sets it
	/// to Idle.
	/// </summary>
	private CameraState state = CameraState.LevelIntro;

	private Transform lookTarget;

	private Transform _originalParent;

	void Awake()
	{
		_originalParent = transform.parent;
		// Disabled between transitions so LateUpdate runs only during an intro or outro.
		enabled = false;
		Messenger<HighLevelEvents>.addListener(HighLevelEvents.OnBeginArenaIntro, OnBeginArenaIntro);
		Messenger<HighLevelEvents>.addListener(HighLevelEvents.OnEndArenaIntro, OnEndArenaIntro);
		Messenger<HighLevelEvents>.addListener(HighLevelEvents.OnBeginArenaOutro, OnBeginArenaOutro);
		Messenger<HighLevelEvents>.addListener(HighLevelEvents.OnEndArenaOutro, OnEndArenaOutro);
		Messenger<HighLevelEvents, BaseUnit>.addListener(HighLevelEvents.OnWinArenaByClearOut, OnWinArenaByClearOut);
		Messenger<HighLevelEvents, BaseUnit>.addListener(HighLevelEvents.OnPlayerDied, OnPlayerDied);
		Messenger<HighLevelEvents>.addListener(HighLevelEvents.OnPauseQuitGame, OnPauseQuitGame);
	}

	private void OnEndArenaIntro()
	{
		state = CameraState.Idle;
		// Unlike the end of an outro, no ResetToParent here, so the camera keeps its world pose
		// from the end of the animation.
		transform.parent = _originalParent;
		enabled = false;
	}

	void LateUpdate()
	{
		if(lookTarget != null)
		{
			// Turns the camera toward lookTarget each frame through iTween at speed 5.
			iTween.LookUpdate(gameObject, lookTarget.position, 5.0f);
		}
	}

	void OnBeginArenaIntro()
	{
		enabled = true;
		// Once parented to the animated bone, the camera is moved by that bone's animation.
		transform.parent = ArenaController.Instance.GetAnimatedBone();
		transform.ResetToParent();
		lookTarget = null;
		switch(state)
		{
		case CameraState.LevelIntro:
			
			
			lookTarget = null;	
			SoundEffects.Instance.PlayFX(SoundEffects.Instance.levelStart);
			break;
			
		}
	}

	
	void OnBeginArenaOutro()
	{
		enabled = true;
		transform.parent = ArenaController.Instance.GetAnimatedBone();
		transform.ResetToParent();
	}

	void OnEndArenaOutro()
	{
		// Going back to LevelIntro makes the next intro play the start sound again.
		state = CameraState.LevelIntro;
		transform.parent = _originalParent;
		transform.ResetToParent();
		enabled = false;
		lookTarget = null;
		// Switches on the renderer of each SkyBox under the camera when the outro ends.
		for (int i = 0; i < GetComponentsInChildren<SkyBox>().Length; i++)
		{
			SkyBox skyBox = GetComponentsInChildren<SkyBox>()[i];
			skyBox.renderer.enabled = true;
		}
	}
	
	private void OnWinArenaByClearOut(BaseUnit enemy)
	{
		state = CameraState.LevelComplete;
	}



	private void OnPauseQuitGame()
	{
		state = CameraState.PauseQuit;
	}

	private void OnPlayerDied(BaseUnit enemyAttacker)
	{
		state = CameraState.PlayerOverwhelmed;
	}
}
