/*
 * Pause menu with per-level advice text on a dimming background. Continue closes it, help switches
 * to the help menu, and quit clears gameplay and requests MenuWorld. When ignoreTimeScale is set,
 * the show is postponed by realShowDelay through InvokeManager. Hide completion unpauses the game
 * unless help took over.
 */
using UnityEngine;

public class PauseOverlay : AbstractMenuOverlay {

	public Button continueButton;
	public Button helpButton;
	public Button muteButton;
	public Button quitButton;
	
	public tk2dTextMesh adviceText;
	
	public Transform topBox;

	public Renderer BackgroundFade;
	/// <summary>
	/// realShowDelay starts at half the authored delay and returns to the full value after continue
	/// or help; an authored 0.6 gives 0.3 on the first show and 0.6 afterwards.
	/// </summary>
	private float realShowDelay;
	private float maxShowDelay;
	
	/// <summary>
	/// Reset to true on every show; help sets it to false and quit to true.
	/// </summary>
	private bool doUnpauseOnExit = true;

	public override void Awake()
	{
		maxShowDelay = realShowDelay = showAnimationDelay;
		
		realShowDelay = realShowDelay/2f;
		
		showPositions.Add(topBox, topBox.localPosition);
		showPositions.Add(muteButton.transform, muteButton.transform.localPosition);
		showPositions.Add(continueButton.transform, continueButton.transform.localPosition);
		showPositions.Add(helpButton.transform, helpButton.transform.localPosition);
		showPositions.Add(quitButton.transform, quitButton.transform.localPosition);
		
		hidePositions.Add(topBox, topBox.localPosition + Vector3.up * 3);
		hidePositions.Add(muteButton.transform, muteButton.transform.localPosition  + Vector3.right + Vector3.up);
		hidePositions.Add(continueButton.transform, continueButton.transform.localPosition + Vector3.down);
		hidePositions.Add(helpButton.transform, helpButton.transform.localPosition + Vector3.down);
		hidePositions.Add(quitButton.transform, quitButton.transform.localPosition + Vector3.down);


		base.Awake();
	}
	

	
	// MessageListening
	
	void OnButtonClicked(Button b)
	{
		if (b == continueButton)
		{
			CloseThisOverlay();
			realShowDelay = maxShowDelay;
			
		}
		if (b == helpButton)
		{
			CloseThisOverlay();
			realShowDelay = maxShowDelay;
			// Posts an explicit close for Pause in addition to CloseThisOverlay, then opens the
			// help menu.
			Messenger<OverlayMessage, OverlayName>.postMessage(OverlayMessage.RequestClose, OverlayName.Pause);
			Messenger<OverlayMessage, OverlayName>.postMessage(OverlayMessage.RequestOpen, OverlayName.HelpMenu);	
			if (MainGameScene.isInGameplay && MainGameScene.paused)
			{
				// Keeps the game paused for the help menu, whose own doUnpauseOnExit then takes
				// over unpausing.
				doUnpauseOnExit = false;
			}
		}
		if (b == quitButton)
		{
			CloseThisOverlay();
			doUnpauseOnExit = true;
			// Gameplay is cleared and the quit is announced before the menu screen is requested.
			Messenger<HighLevelEvents>.postMessage(HighLevelEvents.OnClearGameplayElements);
			Messenger<HighLevelEvents>.postMessage(HighLevelEvents.OnPauseQuitGame);
			Messenger<ScreenMessage, ScreenName>.postMessage(ScreenMessage.Request, ScreenName.MenuWorld);
			
		}
	}

	protected override void OnShowStart(bool animate)
	{
		BackgroundFade.renderer.material.color = BackgroundFade.renderer.sharedMaterial.color.Transparency(0);
		BackgroundFade.gameObject.FadeTo(0.8f, showAnimationLength, 0f, true);
			
		Messenger<InputMessage, Button>.addListener(InputMessage.ButtonReleasedInsideClickedButton, OnButtonClicked);	
			
		doUnpauseOnExit = true;
		
		adviceText.text = TextModel.Instance.GetPauseCopyForLevel(ArenaController.Instance.CurrentLevel);
		adviceText.Commit();
			
		// With ignoreTimeScale the base delay is zeroed because InvokeManager does the waiting;
		// otherwise the base uses realShowDelay directly.
		showAnimationDelay = (ignoreTimeScale ? 0f : realShowDelay);
		
		if (ignoreTimeScale && realShowDelay > 0)
		{
			InvokeManager.Add(DelayedShowStart, realShowDelay, true);
		}
		else
		{	
			base.OnShowStart(animate);
		}
	}
	
	protected override void OnShowComplete()
	{
		// Set before the base completion runs.
		MainGameScene.pauseMenuCompleted = true;
		base.OnShowComplete();	
	}
	
	protected override void OnHideStart(bool animate)
	{
		BackgroundFade.gameObject.FadeTo(0f, hideAnimationLength, 0f, true);
		Messenger<InputMessage, Button>.removeListener(InputMessage.ButtonReleasedInsideClickedButton, OnButtonClicked);	
		base.OnHideStart(animate);
	}
	
	protected override void OnHideComplete()
	{
		
		if(doUnpauseOnExit)
		{
			// Cleared first, so a repeated hide completion cannot unpause twice.
			doUnpauseOnExit = false;
			MainGameScene.instance.TryUnpause();
		}

		base.OnHideComplete();
	}

	
	private void DelayedShowStart()
	{
		// Always calls the base show with animate true, whatever flag OnShowStart received.
		base.OnShowStart(true);
	}

}
