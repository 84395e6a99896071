/*
 * Ties the gameplay screen's show and hide to the arena intro and outro. Showing posts
 * OnBeginArenaIntro, and the show completes when OnEndArenaIntro arrives. An animated hide waits
 * 0.75 s, clears gameplay elements and posts OnBeginArenaOutro, then completes on OnEndArenaOutro.
 * Clear-out wins save story progress and request a cut scene; deaths open the endless score or the
 * LostLevel cut scene.
 */
using UnityEngine;

public class GamePlayScreen : AbstractScreen
{
	public override void Awake()
	{
		Messenger<HighLevelEvents>.addListener( HighLevelEvents.OnEndArenaIntro, OnEndArenaIntro);
		Messenger<HighLevelEvents>.addListener( HighLevelEvents.OnEndArenaOutro, OnOutroComplete);
		
		Messenger<HighLevelEvents, BaseUnit>.addListener( HighLevelEvents.OnWinArenaByClearOut, OnWinArenaByClearOut);
		Messenger<HighLevelEvents, BaseUnit>.addListener( HighLevelEvents.OnPlayerDied, OnPlayerDied);
		
		base.Awake();
	}

	protected override void OnShowStart(bool animate)
	{
		// Cancels a clear-out still pending from an earlier animated hide, so it cannot fire
		// during this new showing.
		InvokeManager.Remove(DelayedClearOut);
		SetCamerasEnabled(true);
		Messenger<HighLevelEvents>.postMessage(HighLevelEvents.OnBeginArenaIntro);
		base.OnShowStart(animate);
	}

	void OnEndArenaIntro()
	{
		OnShowComplete();
	}
	
	protected override void OnHideStart(bool animate)
	{
		SlowMo.StopSlow();
		
		if( animate )
		{
			InvokeManager.Add(DelayedClearOut, 0.75f);
		}
		else
		{
			OnOutroComplete();
		}
	}
	
	void DelayedClearOut()
	{
		Messenger<HighLevelEvents>.postMessage(HighLevelEvents.OnClearGameplayElements);
		Messenger<HighLevelEvents>.postMessage(HighLevelEvents.OnBeginArenaOutro);
	}
	
	void OnOutroComplete()
	{
		OnHideComplete();
	}
	
	void OnWinArenaByClearOut(BaseUnit unit)
	{
		// Story progress is saved as the current level plus one before the 0.75 s delay.
		ProgressModel.Instance.SetStoryLevel((ArenaController.ArenaNumber)((int) ArenaController.Instance.CurrentLevel + 1));
		InvokeManager.Add(DelayedWin, 0.75f);
	}
	
	void DelayedWin()
	{
		Debug.Log("POST: Won By Clear Out");
		Debug.Log ("Current level is:" + ArenaController.Instance.CurrentLevel);
		// Winning Arena5 ends the story; any other level uses the WonLastLevel cut scene.
		if(ArenaController.Instance.CurrentLevel == ArenaController.ArenaNumber.Arena5)
		{
			Messenger<HighLevelEvents, CutSceneStyles>.postMessage(HighLevelEvents.OnBeginCutScene, CutSceneStyles.CompletedStory);
		}
		else
		{
			Messenger<HighLevelEvents, CutSceneStyles>.postMessage(HighLevelEvents.OnBeginCutScene, CutSceneStyles.WonLastLevel);
		}
	}
	
	void OnPlayerDied(BaseUnit enemyAttacker)
	{
		Debug.Log("POST: Lost Because Hurt?");
		
		// Dying in endless mode skips the cut scene and shows the score world with its overlay.
		if(ArenaController.Instance.CurrentLevel == ArenaController.ArenaNumber.EndlessModeLevel)
		{
			Messenger<ScreenMessage, ScreenName>.postMessage(ScreenMessage.Request, ScreenName.ScoreWorld);
			Messenger<OverlayMessage, OverlayName>.postMessage(OverlayMessage.RequestOpen, OverlayName.EndlessModeScore);
		}
		else
		{
			Messenger<HighLevelEvents, CutSceneStyles>.postMessage(HighLevelEvents.OnBeginCutScene, CutSceneStyles.LostLevel);
		}
	}
}
