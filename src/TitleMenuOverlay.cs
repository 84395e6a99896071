/*
 * Title menu overlay with story and survival entries and two store link buttons that are hidden on
 * mobile. While shown it handles released clicks: story goes to the tutorial or the story menu,
 * survival starts endless mode, and the locked survival button counts clicks until it unlocks
 * survival itself. After single player completes, the next show plays an unlock animation that
 * shakes and drops the lock button, punches the survival button and later removes the lock.
 */
using UnityEngine;

public class TitleMenuOverlay : AbstractMenuOverlay
{
	public SpriteButton storyButton;
	public SpriteButton survivalButton;
	
	public SpriteButton survivalModeLocked;
	
	public SpriteButton androidButton;
	public SpriteButton appleButton;
	
	int survivalUnlockThroughPersistance = 0;
	bool doSurvalUnlockedAnim = false;
	
	public override void Awake ()
	{
		showPositions.Add(storyButton.transform, storyButton.transform.localPosition);
		showPositions.Add(survivalButton.transform, survivalButton.transform.localPosition);
		showPositions.Add(androidButton.transform, androidButton.transform.localPosition);
		showPositions.Add(appleButton.transform, appleButton.transform.localPosition);

		// Hidden positions: story 3 units left, survival 3 right, both store buttons 1 down.
		hidePositions.Add(storyButton.transform, storyButton.transform.localPosition - Vector3.right*3);
		hidePositions.Add(survivalButton.transform, survivalButton.transform.localPosition + Vector3.right*3);
		hidePositions.Add(androidButton.transform, androidButton.transform.localPosition + Vector3.down);
		hidePositions.Add(appleButton.transform, appleButton.transform.localPosition + Vector3.down);
		
		//Mobile Check. Hide the store buttons on mobile
		if (Config.IsMobile())
		{
			// Turning off both collider and renderer keeps the store buttons invisible and
			// unclickable on mobile.
			androidButton.collider.enabled = androidButton.renderer.enabled = false;
			appleButton.collider.enabled = appleButton.renderer.enabled = false;
		}
		
		// Unlike the click listener, this one is added in Awake, so it is registered whether or
		// not the menu is showing.
		Messenger<HighLevelEvents>.addListener(HighLevelEvents.OnCompletedSinglePlayer, OnCompletedSinglePlayer);
		survivalUnlockThroughPersistance = 0;
		
		base.Awake ();
	}
	
	void OnButtonClicked(Button b) {
		if(b == storyButton) {
			CloseThisOverlay();
			
			// Players on their first tutorial run, or whose saved story level is still the
			// tutorial, start it directly; everyone else gets the story menu.
			if(ProgressModel.Instance.IsFirstPlayTutorial() || ProgressModel.Instance.GetStoryLevel() == ArenaController.ArenaNumber.TutorialLevel) {
				ArenaController.Instance.GotoLevel(ArenaController.ArenaNumber.TutorialLevel);
				Messenger<HighLevelEvents, CutSceneStyles>.postMessage(HighLevelEvents.OnBeginCutScene, CutSceneStyles.IntroFromMenu);
				OmnitureObtaLin.Instance.TrackStartGame();
			} else {
				Messenger<OverlayMessage, OverlayName>.postMessage(OverlayMessage.RequestClose, OverlayName.OptionsMenu);
				Messenger<OverlayMessage, OverlayName>.postMessage(OverlayMessage.RequestOpen, OverlayName.StoryMenu);
			}
		}
		if(b == survivalButton) {
			OmnitureObtaLin.Instance.TrackStartGame();
			
			CloseThisOverlay();
			SoundEffects.Instance.PlayFX(SoundEffects.Instance.buttonClick);
			ArenaController.Instance.GotoLevel(ArenaController.ArenaNumber.EndlessModeLevel);
			
			// A first survival run opens the introduction overlay and screen instead of going
			// straight to gameplay.
			if(ProgressModel.Instance.IsFirstPlaySurvivalMode()) {
				Messenger<OverlayMessage, OverlayName>.postMessage(OverlayMessage.RequestOpen, OverlayName.FirstTimeEndlessMode);
				Messenger<ScreenMessage, ScreenName>.postMessage(ScreenMessage.Request, ScreenName.FirstTimeSurvivalWorld);
			} else {
				Messenger<ScreenMessage, ScreenName>.postMessage(ScreenMessage.Request, ScreenName.GamePlay);
			}
		}
		if(b == survivalModeLocked) {
			
			// The third argument rises with the click count: 1 on the first click, 1.38 on the
			// twentieth, where the count is still 19.
			SoundEffects.Instance.PlayFX(SoundEffects.Instance.buttonFail, 1, Mathf.Lerp(1,2,Mathf.Clamp01(survivalUnlockThroughPersistance/50f)));
			if(ProgressModel.Instance.GetSurvivalUnlocked() == false) {
				survivalUnlockThroughPersistance++;
				
				// The twentieth click while survival is still locked marks the story complete and
				// plays the unlock animation.
				if(survivalUnlockThroughPersistance >= 20) {
					ProgressModel.Instance.SetStoryComplete();
					SurvivalUnlockAnim();
				}
			}
		}
		
		if(b == androidButton) {
			Application.OpenURL("https://play.google.com/store/apps/details?id=air.obtalin");
		}
		
		if(b == appleButton) {
			Application.OpenURL("http://itunes.apple.com/gb/app/linkem/id420380231?mt=8");
		}
	}
	
	protected override void OnShowStart (bool animate)
	{
		Messenger<InputMessage, Button>.addListener(InputMessage.ButtonReleasedInsideClickedButton, OnButtonClicked);
		
		// When locked, the lock button is shown and the survival button stops taking clicks.
		if(ProgressModel.Instance.GetSurvivalUnlocked()) {
			survivalButton.collider.enabled = true;
		} else {
			survivalModeLocked.renderer.enabled = true;
			survivalModeLocked.collider.enabled = true;
			survivalButton.collider.enabled = false;
		}
		
		// A pending unlock from OnCompletedSinglePlayer is animated now; otherwise an already
		// unlocked menu removes the lock at once.
		if(doSurvalUnlockedAnim) {
			SurvivalUnlockAnim();
		} else {
			if(ProgressModel.Instance.GetSurvivalUnlocked()) {
				HideSurvivalLockButton();
			}
		}
		
		base.OnShowStart (animate);
	}
	
	protected override void OnHideStart (bool animate)
	{
		Messenger<InputMessage, Button>.removeListener(InputMessage.ButtonReleasedInsideClickedButton, OnButtonClicked);
		
		base.OnHideStart (animate);
	}
	
	
	void SurvivalUnlockAnim() {
		
		survivalModeLocked.gameObject.ShakePosition(Vector3.one.FlatZ() * 0.05f, 1.5f, 1.5f);
		survivalModeLocked.gameObject.ShakeRotation(Vector3.one.FlatZ() * 0.05f, 1.5f, 1.5f);
		
		survivalButton.gameObject.PunchScale(Vector3.one, 0.75f, 2.65f);
		
		survivalModeLocked.gameObject.PunchScale(Vector3.one, 0.75f, 2.75f);
		survivalModeLocked.gameObject.MoveBy(Vector3.down, 0.75f, 3f, EaseType.easeInCubic);
		
		survivalButton.collider.enabled = true;
		
		// The 2.65 s sound matches the value given to the survival button's punch, and 3.75 s is
		// the lock's 0.75 plus 3 passed to MoveBy.
		InvokeManager.Add(PlayUnlockSound, 2.65f);
		InvokeManager.Add(HideSurvivalLockButton, 3.75f);
	}
	
	void PlayUnlockSound() {
		SoundEffects.Instance.PlayFX(SoundEffects.Instance.wiseguySpawned);
	}
	
	void HideSurvivalLockButton() {
		
		// When reached through a pending unlock, the sound plays here too and the flag is cleared
		// so the next show does not animate again.
		if(doSurvalUnlockedAnim) {
			
			SoundEffects.Instance.PlayFX(SoundEffects.Instance.wiseguySpawned);
			
			doSurvalUnlockedAnim = false;
		}
		
		survivalModeLocked.enabled = false;
		survivalModeLocked.gameObject.active = false;
		survivalModeLocked.renderer.enabled = false;
		survivalModeLocked.collider.enabled = false;
		
		survivalModeLocked.gameObject.layer = 0;
	}
	
	private void OnCompletedSinglePlayer() {
		doSurvalUnlockedAnim = true;
		survivalButton.collider.enabled = true;
	}
}
