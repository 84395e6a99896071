/*
 * Runs a four-stage on-screen tutorial (move, dash, attack, chain) in a panel that slides up into
 * view. ShowTutorial resets the state and slides the panel in. When the slide ends, StartTutorial
 * subscribes to movement, wave and combo messages and types in the first stage's copy. Each
 * handler adds a tick only while its own stage is current. Three ticks call AdvanceTutorial, which
 * moves to the next stage and renders it a second later, or completes the tutorial after the chain
 * stage.
 */
using UnityEngine;
using System.Collections.Generic;

public class TutorialBox : MonoBehaviour {
	/// <summary>
	/// Values are also the indexes of the tutorial copy and advance through _state++, so their
	/// order sets the stage order.
	/// </summary>
	private enum TutorialState {
			  Move = 0
			  , Dash = 1
			  , Attack = 2
			  , Chain = 3
	}

	public tk2dTextMesh text;
	public tk2dSprite[] ticks;
	public Transform character;
	internal bool tutorialComplete;
	
	private Vector3 showPosition;
	private Vector3 hidePosition;
	/// <summary>
	/// Successful actions in the current stage; reaching three advances the tutorial.
	/// </summary>
	private int tickCounter;
	/// <summary>
	/// True from AdvanceTutorial until the next stage renders, and for good after completion; move
	/// handlers and AdvanceTutorial ignore input while it is set.
	/// </summary>
	private bool waiting;
	private int typeInCursorPos;
	private string currentText;
	private TutorialCopyVO currentVO;
	private Quaternion characterRotation;
	/// <summary>
	/// While true, OnComboDropped does nothing; set by an enemy wipe-out or completion and cleared
	/// on each render.
	/// </summary>
	private bool waveComplete;
	private TutorialState _state;

	/*=======================
	 *		MAIN BODY
	=======================*/
	void Awake()
	{
		characterRotation = character.rotation;
		showPosition = transform.localPosition;
		// The hidden spot is five local units below the panel's scene position, so showing it
		// slides it up by 5.
		hidePosition = transform.localPosition + (Vector3.down * 5f);
	}
	
	public void ShowTutorial()
	{
		// Snaps to the hidden spot first so the slide always starts from below.
		HideTutorial(false);
		
		_state = TutorialState.Move;
		
		waveComplete = false;
		
		tutorialComplete = false;
		
		tickCounter = 0;
		
		UpdateTicks(0);
		
		waiting = false;
		text.text = string.Empty;
		text.Commit();
		
		// iTween calls StartTutorial by name once the 0.75 s slide ends, so listeners are hooked
		// only after the panel is in place.
		iTween.MoveTo(gameObject,iTween.Hash("time", 0.75f, "isLocal", true, "position", showPosition, "oncomplete", "StartTutorial", "easeType", iTween.EaseType.easeOutQuad));
	}
	
	public void HideTutorial(bool animate)
	{
		if(animate)
		{
			iTween.MoveTo(gameObject, iTween.Hash("time", 0.5f, "isLocal", true, "position", hidePosition, "easeType", iTween.EaseType.easeInQuad));
		}
		else
		{
			transform.localPosition = hidePosition;
		}
	}

	/*=======================
	 *		LOGIC
	=======================*/
	private void StartTutorial()
	{
		waveComplete = false;
		tickCounter = 0;
		
		// Removing before adding stops a repeat ShowTutorial from registering each handler twice,
		// which would count two ticks per event.
		Messenger<EnemyEvents>.removeListener(EnemyEvents.OnEnemyWipeOut, OnWaveComplete);
		Messenger<ScoreEvents, int, float>.removeListener(ScoreEvents.OnComboUp, OnComboUp);
		Messenger<ScoreEvents>.removeListener(ScoreEvents.OnComboDropped, OnComboDropped);
		Messenger<CombatEvents, BaseMove>.removeListener(CombatEvents.OnVerbStarted, OnMoveComplete);
		
		Messenger<EnemyEvents>.addListener(EnemyEvents.OnEnemyWipeOut, OnWaveComplete);
		Messenger<ScoreEvents, int, float>.addListener(ScoreEvents.OnComboUp, OnComboUp);
		Messenger<ScoreEvents>.addListener(ScoreEvents.OnComboDropped, OnComboDropped);

		Messenger<CombatEvents, BaseMove>.addListener(CombatEvents.OnVerbStarted, OnMoveComplete);

		Messenger<HighLevelEvents>.addListener(HighLevelEvents.OnBeginArenaOutro, OnBeginArenaOutro);
		
		RenderTutorial();		
	}
	
	private void OnBeginArenaOutro()
	{
		Messenger<HighLevelEvents>.removeListener(HighLevelEvents.OnBeginArenaOutro, OnBeginArenaOutro);
		
		Messenger<EnemyEvents>.removeListener(EnemyEvents.OnEnemyWipeOut, OnWaveComplete);
		Messenger<ScoreEvents, int, float>.removeListener(ScoreEvents.OnComboUp, OnComboUp);
		Messenger<ScoreEvents>.removeListener(ScoreEvents.OnComboDropped, OnComboDropped);
		Messenger<CombatEvents, BaseMove>.removeListener(CombatEvents.OnVerbStarted, OnMoveComplete);
	}
	
	private void CompleteTutorial()
	{
		tutorialComplete = true;
		waveComplete = true;
		
		Messenger<EnemyEvents>.removeListener(EnemyEvents.OnEnemyWipeOut, OnWaveComplete);
		Messenger<ScoreEvents, int, float>.removeListener(ScoreEvents.OnComboUp, OnComboUp);
		Messenger<ScoreEvents>.removeListener(ScoreEvents.OnComboDropped, OnComboDropped);
		Messenger<CombatEvents, BaseMove>.removeListener(CombatEvents.OnVerbStarted, OnMoveComplete);
	}
	
	/**
	 * EVENT HANDLING
	 */ 
	private void OnComboUp(int counter, float timeout)
	{
		if(_state == TutorialState.Chain)
		{
			UpdateTicks(1);
			
			if(tickCounter >= 3)
			{
				AdvanceTutorial();
			}
		}
	}
	
	private void OnComboDropped()
	{
		// Resets only if the chain had started and no wave was just cleared, then types the
		// stage's fail copy.
		if(_state == TutorialState.Chain && !waveComplete && tickCounter > 0)
		{
			tickCounter = 0;
			UpdateTicks(0);
			TypeInText(currentVO.fail);
		}
	}
	
	private void OnWaveComplete()
	{
		waveComplete = true;
		
		if(_state == TutorialState.Attack)
		{
			UpdateTicks(1);
			
			if(tickCounter >= 3)
			{
				AdvanceTutorial();
			}
		}
	}
	
	private void OnMoveComplete(BaseMove move)
	{
		// Moves in the one-second gap after a stage ends do not count toward the next stage.
		if(waiting)
		{
			return;
		}

		if(move is MovementTarget && _state == TutorialState.Move)
		{
			UpdateTicks(1);
			
			if(tickCounter >= 3)
			{
				AdvanceTutorial();
			}
		}
		
		if(move is DashTarget && _state == TutorialState.Dash)
		{			
			UpdateTicks(1);
			
			if(tickCounter >= 3)
			{
				// Starts the enemy wave for the current level as the dash stage ends, so the
				// attack stage has enemies to clear.
				Messenger<EnemyEvents, int>.postMessage(EnemyEvents.SignalStartWave, (int)ArenaController.Instance.CurrentLevel);

				AdvanceTutorial();
			}
		}
	}
	
	private void AdvanceTutorial()
	{
		if(waiting)
		{
			return;
		}
		
		// Stays true after the chain stage, because no render is scheduled to clear it.
		waiting = true;
		
		if(_state == TutorialState.Chain)
		{
			CompleteTutorial();
		}
		else
		{
			_state++;
			InvokeManager.Add(RenderTutorial, 1f);
		}
	}

	/**
	 * RENDERING
	 */
	private void RenderTutorial()
	{
		waiting = false;
		waveComplete = false;
		tickCounter = 0;
		UpdateTicks(0);

		currentVO = TextModel.Instance.GetTutorialCopyForIndex((int)_state);

		if(Config.IsMobile())
		{
			TypeInText(currentVO.mobileCopy);
		}
		else
		{
			TypeInText(currentVO.copy);
		}
	}

	private void UpdateTicks(int amount)
	{
		tickCounter += amount;
		int lastTickThatWasPunched = -1;
		
		for(int i = 0; i < ticks.Length; i ++)
		{
			// With three ticks and tickCounter 2, ticks 0 and 1 get sprite 36, tick 2 gets 37, and
			// tick 1 is punched.
			ticks[i].spriteId = i < tickCounter ? 36 : 37;
			lastTickThatWasPunched = i < tickCounter ? i : lastTickThatWasPunched;
		}
		
		if(lastTickThatWasPunched >= 0)
		{
			ticks[lastTickThatWasPunched].gameObject.PunchScale(Vector3.one * 0.25f, 0.25f, 0);
		}
	}
	
	/**
	 * TEXT SCROLL IN
	 */
	private void TypeInText(string message)
	{
		currentText = message;
		typeInCursorPos = 0;
		InvokeManager.Add(PlayTypeWriterSound, 0.1f, -1);
		TypeInTextNextCharacter();
		// Wobbles the character 10 degrees on z in a ping-pong loop while typing; the rotation
		// saved in Awake is restored at the end.
		iTween.RotateTo(character.gameObject, iTween.Hash("time", 0.1f, "z", 10, "looptype", iTween.LoopType.pingPong, "easetype", iTween.EaseType.easeInOutCubic));
	}
	
	private void TypeInTextNextCharacter()
	{
		// Each call reveals one more character and reschedules itself 0.01 s later. For "Hi" it
		// shows "H", then "Hi", and the next call stops the sound and the wobble. An empty message
		// stops them at once.
		if(typeInCursorPos < currentText.Length)
		{
			typeInCursorPos ++;	
			text.text = currentText.Substring(0, typeInCursorPos);
			text.Commit();
			Invoke("TypeInTextNextCharacter", 0.01f);
		}
		else
		{
			InvokeManager.Remove(PlayTypeWriterSound);
			iTween.Stop(character.gameObject);
			character.rotation = characterRotation;
		}
	}
	
	private void PlayTypeWriterSound()
	{
		SoundEffects.Instance.PlayFX(SoundEffects.Instance.typeWriter, 0.7f, Random.Range(0.8f, 1.2f));
	}
}
