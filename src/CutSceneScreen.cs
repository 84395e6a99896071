/*
 * Runs the story cut scene between levels. An OnBeginCutScene message picks one of four styles,
 * which sets the text pages, the camera and character clip names, the world state and a single
 * OnEndCutScene handler, then requests this screen. Showing it turns on the light or dark world
 * and plays the camera clip on layer 0 and the optional character clip on layer 1. Each page is
 * typed in one character at a time. Next and text buttons finish the typing, change page and move
 * the clips to the next hold-up point, while prev steps back. Skip, or pressing next on the last
 * page, posts OnEndCutScene, and the chosen handler requests the following screen.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CutSceneScreen : AbstractScreen
{
	private const int PAGE_LENGTH = 4;
	private const int LINE_LENGTH = 50;
	
	public Button skipButton;
	public Button nextButton;
	public Button prevButton;
	public Button textButton;
	
	public tk2dTextMesh textBox;
	public Animation CutSceneAnimation;
	public AnimationEventsData HoldUpData;
	
	public Renderer PlayerCutSceneModel;
	public Renderer WiseGuyCutSceneModel;
	
	public ParticleSystem	SmokePuff;

	public Camera cutsceneCamera;
	public SkyBoxCutscenes skybox;
	
	public GameObject lightWorld;
	public GameObject darkWorld;
	
	/// <summary>
	/// Index into currLevelTextPages for the page being shown; OnShowStart resets it to 0 and the
	/// next and prev buttons move it by one.
	/// </summary>
	internal int currTextPage;
	/// <summary>
	/// Count of characters of the current page already shown; typing is finished once it equals the
	/// page length, and ClearText and TypeInTextForCurrPageAndLevel reset it to 0.
	/// </summary>
	int typeInCursorPos;
	string[] currLevelTextPages;
	
	GameObject PlayerShadow;
	GameObject WiseGuyShadow;
	
	/// <summary>
	/// Incremented on each LostLevel cut scene and passed by ref to the text model first; while it
	/// is 0, the level-complete copy is asked for with its first argument true.
	/// </summary>
	int retryCount;
	public State state { get; private set; }
	/// <summary>
	/// Set per style and read once in OnShowStart, which clears it, so the award overlay is
	/// requested at most once per OnBeginCutScene.
	/// </summary>
	private bool showAwards = false;

	private string cameraAnimToUse;
	/// <summary>
	/// An empty character clip name means no character clip; every use of it checks for
	/// string.Empty first.
	/// </summary>
	private string characterAnimToUse;
	
	public AudioClip SmokePuffSound;
	
	public enum State
	{
		LightWorldIntro,
		LightWorld,
		DarkWorld,
	}
	
	public override void Awake()
	{
		// Each model must have a DropShadowSolid in its children, or this lookup throws a
		// NullReferenceException during Awake.
		PlayerShadow = PlayerCutSceneModel.gameObject.GetComponentInChildren<DropShadowSolid>().gameObject;
		WiseGuyShadow = WiseGuyCutSceneModel.gameObject.GetComponentInChildren<DropShadowSolid>().gameObject;
		
		ClearText();
		
		Messenger<HighLevelEvents, CutSceneStyles>.addListener(HighLevelEvents.OnBeginCutScene, OnBeginCutScene);
		
		// The skybox stays off until the screen is shown, and CutSceneComplete turns it off again.
		skybox.enabled = false;
		
		base.Awake();
	}
	
	/// <summary>
	/// Each style registers exactly one OnEndCutScene handler, and that handler removes itself when
	/// it runs, so the next cut scene starts without it.
	/// </summary>
	void OnBeginCutScene(CutSceneStyles style)
	{
		ClearText();
		
		switch(style)
		{
		case CutSceneStyles.IntroFromMenu:
			showAwards = false;
			state = State.LightWorldIntro;
			cameraAnimToUse = "CutSceneCameraTutorialIntro";
			characterAnimToUse = "CutSceneCharactersLoop";
			
			if(ArenaController.Instance.CurrentLevel == ArenaController.ArenaNumber.TutorialLevel)
			{
				currLevelTextPages = TextModel.Instance.GetIntroCopy();
			}
			else
			{
				// An intro shown for a non-tutorial level uses the previous level's complete copy:
				// with CurrentLevel at 3, it asks for the copy of 2.
				currLevelTextPages = TextModel.Instance.GetLevelCompleteCopy(retryCount == 0, (int)ArenaController.Instance.CurrentLevel-1);
			}
			
			Messenger<HighLevelEvents>.addListener( HighLevelEvents.OnEndCutScene, OnFinishIntroCutScene);
			break;
			
		case CutSceneStyles.CompletedStory:
			showAwards = true;
			state = State.LightWorld;
			
			currLevelTextPages = TextModel.Instance.GetLevelCompleteCopy(retryCount == 0, (int)ArenaController.Instance.CurrentLevel);
			cameraAnimToUse = GetCutSceneCameraAnimationName();
			characterAnimToUse = GetCutSceneCharacterAnimationName();
			
			Messenger<HighLevelEvents>.addListener( HighLevelEvents.OnEndCutScene, OnFinishCutSceneSinglePlayerComplete);
			break;
			
		case CutSceneStyles.LostLevel:
			showAwards = false;
			state = State.DarkWorld;
			
			// The text model may change retryCount through ref before it is incremented here for
			// the next loss.
			currLevelTextPages = TextModel.Instance.GetOverwhelmedCopyForCurrentLevel(ref retryCount);
			retryCount++;
			cameraAnimToUse = "CutSceneCameraDark";
			characterAnimToUse = "CutSceneCharactersDark";
			
			Messenger<HighLevelEvents>.addListener( HighLevelEvents.OnEndCutScene, OnFinishCutSceneRepeatLevel);
			break;
			
		case CutSceneStyles.WonLastLevel:
			showAwards = true;
			state = State.LightWorld;
			
			cameraAnimToUse = "CutSceneCameraLight";
			characterAnimToUse = "CutSceneCharactersLight";
			
			currLevelTextPages = TextModel.Instance.GetLevelCompleteCopy(retryCount == 0, (int)ArenaController.Instance.CurrentLevel);
			
			Messenger<HighLevelEvents>.addListener( HighLevelEvents.OnEndCutScene, OnFinishCutSceneNextLevel);
			break;
		}
		
		// The screen is requested only after state and clip names are set, because OnShowStart
		// reads them.
		Messenger<ScreenMessage, ScreenName>.postMessage(ScreenMessage.Request, ScreenName.CutScene);
	}
	
	private string GetCutSceneCameraAnimationName()
	{
		// The clip name carries the numeric level, so a CurrentLevel of 3 gives
		// "CutSceneEndLevel3".
		return "CutSceneEndLevel" + ((int) ArenaController.Instance.CurrentLevel).ToString();
	}
	
	private string GetCutSceneCharacterAnimationName()
	{
		// Arena5 returns an empty name, so only the camera clip plays for that level.
		if(ArenaController.Instance.CurrentLevel == ArenaController.ArenaNumber.Arena5)
		{
			return "";
		}
		else
		{
			return "CutSceneCharactersLight";
		}
	}
	
	protected override void OnShowStart(bool animate)
	{
		// Button input is handled only while the screen is shown; OnHideStart removes this
		// listener.
		Messenger<InputMessage, Button>.addListener( InputMessage.ButtonReleasedInsideClickedButton, OnButtonClicked);
		
		EnableNextAndSkipButtons();
		
		skybox.enabled = true;
		
		Debug.Log("Beginning cutscene with state: " + state.ToString() );
		
		switch(state)
		{
		case State.LightWorldIntro:
		case State.LightWorld:
			lightWorld.SetActiveRecursively(true);
			darkWorld.SetActiveRecursively(false);
			skybox.ChangeSkyMaterial(skybox.lightworld);
			break;
			
		case State.DarkWorld:
			darkWorld.SetActiveRecursively(true);
			lightWorld.SetActiveRecursively(false);
			skybox.ChangeSkyMaterial(skybox.darkworld);
			break;
		}
		
		UnPauseAnimation();
		
		// The camera clip uses layer 0 and the character clip layer 1, so playing one does not
		// stop the other, since Play stops only clips on the same layer.
		CutSceneAnimation[cameraAnimToUse].layer = 0;
		CutSceneAnimation[cameraAnimToUse].time = 0;
		CutSceneAnimation[cameraAnimToUse].speed = 1.0f;
		CutSceneAnimation.Play(cameraAnimToUse);
		
		if(characterAnimToUse != string.Empty)
		{
			CutSceneAnimation[characterAnimToUse].speed = 1.0f;
			CutSceneAnimation[characterAnimToUse].layer = 1;
			CutSceneAnimation[characterAnimToUse].time = 0;
			CutSceneAnimation.Play(characterAnimToUse);
		}

		if(showAwards && !Config.IsMobile()&& AwardOverlay.CanShowForArena(ArenaController.Instance.CurrentLevel))
		{
			Messenger<OverlayMessage, OverlayName>.postMessage(OverlayMessage.RequestOpen, OverlayName.Award);
		}
		showAwards = false;
		
		// The characters appear at 0.5 s and typing starts at 1.0 s, after currTextPage has been
		// reset below.
		InvokeManager.Add(AppearPeople, 0.5f);
		InvokeManager.Add(TypeInTextForCurrPageAndLevel, 1.0f);
		
		currTextPage = 0;
		
		// These animation-event listeners are removed in CutSceneComplete.
		Messenger<AnimationEvents>.addListener(AnimationEvents.OnShowConversationBox, OnShowConversationBox);
		Messenger<AnimationEvents>.addListener(AnimationEvents.OnHideConversationBox, OnHideConversationBox);
		Messenger<AnimationEvents>.addListener(AnimationEvents.OnAnimReachedCutscenePause, OnAnimReachedCutscenePause);
		
		base.OnShowStart(animate);
	}
	
	void OnShowConversationBox()
	{
		return;
	}
	
	void OnHideConversationBox()
	{
		return;
	}
	
	void AppearPeople()
	{
		switch(state)
		{
		case State.LightWorldIntro:
		case State.LightWorld:
			ToggleCharacter(PlayerCutSceneModel, PlayerShadow, true, true);
			ToggleCharacter(WiseGuyCutSceneModel, WiseGuyShadow, true, true);
			break;
			
		case State.DarkWorld:
			ToggleCharacter(PlayerCutSceneModel, PlayerShadow, true, true);
			ToggleCharacter(WiseGuyCutSceneModel, WiseGuyShadow, true, true);
			break;
		}
	}
	
	/// <summary>
	/// Sets the renderer and shadow visibility together. With usePuff, it plays the puff sound with
	/// a random value between 0.8 and 1.2 and spawns a pooled smoke puff at the character, on this
	/// screen's layer.
	/// </summary>
	void ToggleCharacter(Renderer character, GameObject shadow, bool visible, bool usePuff)
	{
		character.renderer.enabled = visible;
		shadow.SetActiveRecursively(visible);
		
		if(usePuff && SmokePuffSound != null)
		{
			SoundEffects.Instance.PlayFX(SmokePuffSound, 1.0f, UnityEngine.Random.Range(0.8f,  1.2f) );
		}
		
		if(usePuff)
		{
			GameObject pooled = ObjectPoolManager.createPooled(SmokePuff.gameObject, character.transform.position, SmokePuff.transform.rotation);
			pooled.layer = gameObject.layer;
			pooled.GetComponent<ParticleSystem>().PlayAndRemovePooledEffect(true);
		}
	}
	
	void OnButtonClicked(Button b)
	{
		if( b == skipButton)
		{
			CutSceneComplete();
			SoundEffects.Instance.PlayFX(SoundEffects.Instance.buttonClick);
		}
		else if( b == nextButton || b == textButton)
		{
			SoundEffects.Instance.PlayFX(SoundEffects.Instance.buttonClick);
			
			// The first press while text is still typing only moves the cursor to one before the
			// end, and the pending TypeInTextNextCharacter shows the rest. For a 40-character page
			// with the cursor at 12, it jumps to 39 and the next tick shows all 40.
			if(typeInCursorPos < currLevelTextPages[currTextPage].Length)
			{
				typeInCursorPos = currLevelTextPages[currTextPage].Length - 1;
				return;
			}
			
			if(currTextPage == currLevelTextPages.Length - 1)
			{
				CutSceneComplete();
			}
			else
			{
				currTextPage++;
				ClearText();
				TypeInTextForCurrPageAndLevel();
				// A nonzero speed means the clip has not yet reached its hold-up, so it first
				// jumps to the next hold-up point, and UnPauseAnimation then plays on from there.
				if( CutSceneAnimation[cameraAnimToUse].speed != 0.0f)
				{
					FastForwardAnimation();
				}
				UnPauseAnimation();
			}
		} 
		else if( b == prevButton)
		{
			SoundEffects.Instance.PlayFX(SoundEffects.Instance.buttonClick);
			
			if(currTextPage == 0)
			{
				// On the first page, prev returns to the menu without posting OnEndCutScene, so
				// whichever of the four end handlers was registered is removed here.
				Messenger<HighLevelEvents>.removeListener( HighLevelEvents.OnEndCutScene, OnFinishIntroCutScene);
				Messenger<HighLevelEvents>.removeListener( HighLevelEvents.OnEndCutScene, OnFinishCutSceneSinglePlayerComplete);
				Messenger<HighLevelEvents>.removeListener( HighLevelEvents.OnEndCutScene, OnFinishCutSceneRepeatLevel);
				Messenger<HighLevelEvents>.removeListener( HighLevelEvents.OnEndCutScene, OnFinishCutSceneNextLevel);
				Messenger<ScreenMessage, ScreenName>.postMessage(ScreenMessage.Request, ScreenName.MenuWorld);
				return;
			}
			
			currTextPage--;
			ClearText();
			TypeInTextForCurrPageAndLevel();
			// The clips are set playing, moved back to the previous hold-up (which zeroes their
			// speed), then set playing again from that point.
			UnPauseAnimation();
			BackOneAnimation();
			UnPauseAnimation();
		}
	}
	
	void CutSceneComplete()
	{
		ClearText();
		skybox.enabled = false;
		
		Messenger<AnimationEvents>.removeListener(AnimationEvents.OnShowConversationBox, OnShowConversationBox);
		Messenger<AnimationEvents>.removeListener(AnimationEvents.OnHideConversationBox, OnHideConversationBox);
		Messenger<AnimationEvents>.removeListener(AnimationEvents.OnAnimReachedCutscenePause, OnAnimReachedCutscenePause);
		// Posting OnEndCutScene runs the end handler registered for the current style, which
		// requests the next screen.
		Messenger<HighLevelEvents>.postMessage(HighLevelEvents.OnEndCutScene);
	}
	
	/// <summary>
	/// A hold-up animation event freezes both clips by setting their speed to 0; UnPauseAnimation
	/// sets it back to 1.
	/// </summary>
	void OnAnimReachedCutscenePause()
	{
		Debug.Log("Trying to stop cutscene animation because of holdup event");
		if(characterAnimToUse != string.Empty)
		{
			CutSceneAnimation[characterAnimToUse].speed = 0.0f;
		}
		CutSceneAnimation[cameraAnimToUse].speed = 0.0f;
	}
	
	void FastForwardAnimation()
	{
		// The hold-up time is in seconds and is divided by the clip length to get normalized time:
		// a 6 s hold-up in a 12 s clip gives 0.5.
		float time = HoldUpData.GetNextHoldUpTimeForAnim(CutSceneAnimation[cameraAnimToUse]);
		time /= CutSceneAnimation[cameraAnimToUse].length;
		
		CutSceneAnimation[cameraAnimToUse].normalizedTime = time;
		// The time is set 0.016 s past the hold-up point, and a normalized time above 1 wraps back
		// into the clip.
		CutSceneAnimation[cameraAnimToUse].time += 0.016f;
		
		if(CutSceneAnimation[cameraAnimToUse].normalizedTime > 1.0f)
		{
			CutSceneAnimation[cameraAnimToUse].normalizedTime -= 1.0f;
		}
		CutSceneAnimation[cameraAnimToUse].speed = 0.0f;
		
		if(characterAnimToUse != string.Empty)
		{
			// The character clip is given the camera clip's normalized time, so both stay at the
			// same fraction of their length.
			CutSceneAnimation[characterAnimToUse].normalizedTime = time;
			CutSceneAnimation[characterAnimToUse].time += 0.016f;
			if(CutSceneAnimation[characterAnimToUse].normalizedTime > 1.0f)
			{
				CutSceneAnimation[characterAnimToUse].normalizedTime -= 1.0f;
			}
			CutSceneAnimation[characterAnimToUse].speed = 0.0f;
		}
	}
	
	void BackOneAnimation()
	{
		// Works like FastForwardAnimation with the previous hold-up time, without the 0.016 s step
		// or the wrap.
		float time = HoldUpData.GetPrevHoldUpTimeForAnim(CutSceneAnimation[cameraAnimToUse]);
		time /= CutSceneAnimation[cameraAnimToUse].length;
		
		CutSceneAnimation[cameraAnimToUse].normalizedTime = time;
		CutSceneAnimation[cameraAnimToUse].speed = 0.0f;
		
		if(characterAnimToUse != string.Empty)
		{
			CutSceneAnimation[characterAnimToUse].speed = 0.0f;
			CutSceneAnimation[characterAnimToUse].normalizedTime = time;
		}
	}
	
	void UnPauseAnimation()
	{
		Debug.Log("UnPausing Cut Scene Animation");
		if(characterAnimToUse != string.Empty)
		{
			CutSceneAnimation[characterAnimToUse].speed = 1.0f;
			CutSceneAnimation.Play(characterAnimToUse);
		}
		
		// Speed goes back to 1, and Play resumes both clips.
		CutSceneAnimation[cameraAnimToUse].speed = 1.0f;
		CutSceneAnimation.Play(cameraAnimToUse);
	}
	
	void OnFinishIntroCutScene()
	{
		Messenger<ScreenMessage, ScreenName>.postMessage(ScreenMessage.Request, ScreenName.GamePlay);
		Messenger<HighLevelEvents>.removeListener( HighLevelEvents.OnEndCutScene, OnFinishIntroCutScene);
	}
	
	void OnFinishCutSceneNextLevel()
	{
		Debug.Log("Incrementing level now, with current level: " + ArenaController.Instance.CurrentLevel);
		// The next level is the current level's enum value plus one.
		ArenaController.Instance.GotoLevel((ArenaController.ArenaNumber)((int) ArenaController.Instance.CurrentLevel + 1));
		Messenger<ScreenMessage, ScreenName>.postMessage(ScreenMessage.Request, ScreenName.GamePlay);
		Messenger<HighLevelEvents>.removeListener( HighLevelEvents.OnEndCutScene, OnFinishCutSceneNextLevel);
	}
	
	void OnFinishCutSceneSinglePlayerComplete()
	{
		Messenger<HighLevelEvents>.postMessage(HighLevelEvents.OnCompletedSinglePlayer);
		Messenger<ScreenMessage, ScreenName>.postMessage(ScreenMessage.Request, ScreenName.MenuWorld);
		Messenger<HighLevelEvents>.removeListener( HighLevelEvents.OnEndCutScene, OnFinishCutSceneSinglePlayerComplete);
	}
	
	void OnFinishCutSceneRepeatLevel()
	{
		Messenger<ScreenMessage, ScreenName>.postMessage(ScreenMessage.Request, ScreenName.GamePlay);
		Messenger<HighLevelEvents>.removeListener( HighLevelEvents.OnEndCutScene, OnFinishCutSceneRepeatLevel);
	}
	
	protected override void OnHideStart(bool animate)
	{
		Messenger<InputMessage, Button>.removeListener( InputMessage.ButtonReleasedInsideClickedButton, OnButtonClicked);

		DisableNextAndSkipButtons();
		// Stops the typewriter sound if the screen hides while a page is still typing.
		InvokeManager.Remove(PlayTypeWriterSound);
		
		// The characters get a smoke puff as they disappear only when the hide is animated.
		ToggleCharacter(PlayerCutSceneModel, PlayerShadow, false, animate);
		ToggleCharacter(WiseGuyCutSceneModel, WiseGuyShadow, false, animate);
		
		// An animated hide opens the fade overlay and finishes after 0.5 s; otherwise it finishes
		// at once.
		if(animate)
		{
			Messenger<OverlayMessage, OverlayName>.postMessage(OverlayMessage.RequestOpen, OverlayName.Fade);
			InvokeManager.Add(OnHideComplete, 0.5f);
		}
		else
		{
			OnHideComplete();
		}
	}
	
	protected override void OnHideComplete()
	{
		if(characterAnimToUse != string.Empty)
		{
			CutSceneAnimation.Stop(characterAnimToUse);
			CutSceneAnimation.Rewind(characterAnimToUse);
		}
		
		// Stop followed by Rewind leaves both clips at time 0 for the next showing.
		CutSceneAnimation.Stop(cameraAnimToUse);
		CutSceneAnimation.Rewind(cameraAnimToUse);
		
		lightWorld.SetActiveRecursively(false);
		darkWorld.SetActiveRecursively(false);
		Config.SetAllWorldsInvisibleOnCamera(cutsceneCamera);
		
		
		ClearText();
		
		base.OnHideComplete();
	}

	void EnableNextAndSkipButtons()
	{
		nextButton.collider.enabled = true;
		skipButton.collider.enabled = true;
		prevButton.collider.enabled = true;
	}
	
	void DisableNextAndSkipButtons()
	{
		nextButton.collider.enabled = false;
		skipButton.collider.enabled = false;
		prevButton.collider.enabled = false;
	}
	
	
	void ClearText()
	{
		typeInCursorPos = 0;
		
		textBox.text = string.Empty;
		textBox.Commit();
	}
	
	void TypeInTextForCurrPageAndLevel()
	{
		typeInCursorPos = 0;

		// The typewriter sound is scheduled with a 0.1 s interval and -1 as its third argument,
		// and it is removed once the page is fully typed.
		InvokeManager.Add(PlayTypeWriterSound, 0.1f, -1);

		TypeInTextNextCharacter();
		
		nextButton.collider.enabled = true;
	}
	
	/// <summary>
	/// Shows one more character and then calls itself through Invoke every 0.02 s until the page is
	/// complete, so a 50-character page takes about 1 s.
	/// </summary>
	void TypeInTextNextCharacter()
	{
		if( typeInCursorPos < currLevelTextPages[currTextPage].Length )
		{
			typeInCursorPos ++;
			string str = currLevelTextPages[currTextPage];
			textBox.text = str.Substring(0, typeInCursorPos);
			textBox.Commit();
			
			Invoke("TypeInTextNextCharacter", 0.02f);
		}
		else
		{
			InvokeManager.Remove(PlayTypeWriterSound);
		}
	}
	
	void PlayTypeWriterSound()
	{
		SoundEffects.Instance.PlayFX(SoundEffects.Instance.typeWriter, 0.7f, UnityEngine.Random.Range(0.8f,  1.0f) );
	}
}
