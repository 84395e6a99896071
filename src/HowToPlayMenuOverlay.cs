/*
 * Help menu with a page scroller, a jump button per help category and hold-to-scroll arrows. Back
 * returns to the pause overlay during gameplay and to the title menu otherwise. doUnpauseOnExit
 * decides whether the game is unpaused when the hide finishes.
 */
using UnityEngine;

// This is an overlay for the top level StartMenu Screen.

public class HowToPlayMenuOverlay : AbstractMenuOverlay {

	
	// references in people.
	
	public ScrollingButton scroller;
	
	public Button backButton;
	
	public Button helpMovesButton;
	public Button helpAttacksButton;
	public Button helpPowersButton;
	
	public Button scrollUpButton;
	public Button scrollDownButton;
	
	public Renderer BackgroundFade;
	

	/// <summary>
	/// When true, OnHideComplete calls TryUnpause. OnShowStart sets it to isInGameplay &amp;&amp;
	/// paused, and Back clears it when returning to the pause overlay, so the game stays paused
	/// there.
	/// </summary>
	private bool doUnpauseOnExit = true;

	public override void Awake()
	{
		// Shown and hidden positions are recorded from the authored local positions before
		// base.Awake runs.
		showPositions.Add(scroller.transform, scroller.transform.localPosition);
		showPositions.Add(backButton.transform, backButton.transform.localPosition);
		showPositions.Add(helpMovesButton.transform, helpMovesButton.transform.localPosition);
		showPositions.Add(helpAttacksButton.transform, helpAttacksButton.transform.localPosition);
		showPositions.Add(helpPowersButton.transform, helpPowersButton.transform.localPosition);
		showPositions.Add(scrollUpButton.transform, scrollUpButton.transform.localPosition);
		showPositions.Add(scrollDownButton.transform, scrollDownButton.transform.localPosition);
		
		// The scroller drops 5 units when hidden, and each button moves by about one unit.
		hidePositions.Add(scroller.transform, scroller.transform.localPosition - Vector3.up*5);
		hidePositions.Add(backButton.transform, backButton.transform.localPosition + Vector3.down - Vector3.right);
		hidePositions.Add(helpMovesButton.transform, helpMovesButton.transform.localPosition - Vector3.right);
		hidePositions.Add(helpAttacksButton.transform, helpAttacksButton.transform.localPosition - Vector3.right);
		hidePositions.Add(helpPowersButton.transform, helpPowersButton.transform.localPosition - Vector3.right);
		hidePositions.Add(scrollUpButton.transform, scrollUpButton.transform.localPosition + Vector3.up + Vector3.right);
		hidePositions.Add(scrollDownButton.transform, scrollDownButton.transform.localPosition - Vector3.up + Vector3.right);
		
		base.Awake();
		
		
	}
	
	public override void Start()
	{
		base.Start();
	}

	
	// MessageListening
	
	void OnButtonClicked(Button b)
	{
		if (b == backButton)
		{
			CloseThisOverlay();
			if(MainGameScene.isInGameplay)
			{
				// Cleared before the hide completes, so OnHideComplete leaves the game paused
				// under the pause overlay.
				doUnpauseOnExit = false;
				Messenger<OverlayMessage, OverlayName>.postMessage(OverlayMessage.RequestOpen, OverlayName.Pause);
			}
			else{
				Messenger<OverlayMessage, OverlayName>.postMessage(OverlayMessage.RequestOpen, OverlayName.TitleMenu);
			}
			
		}
		
		if (b == helpMovesButton)
		{
			scroller.JumpTo(HelpPageType.Movement);
		}
		
		if (b == helpAttacksButton)
		{
			scroller.JumpTo(HelpPageType.Attacks);
		}
		
		if (b == helpPowersButton)
		{
			scroller.JumpTo(HelpPageType.Powers);
		}

	}
	
	void OnButtonPressed(Button b)
	{
		if (b == scrollUpButton)
		{
			// Bound to the press event; negative speed scrolls up and positive scrolls down, at a
			// rate of 1.7 in either direction.
			scroller.MoveWithSpeed(-1.7f);
		}
		
		if (b == scrollDownButton)
		{
			scroller.MoveWithSpeed(1.7f);
		}

	}
	
	protected override void OnShowStart(bool animate)
	{
		
		var col = BackgroundFade.renderer.material.color;
		// we need to go from 0-.8 before we are back.
		if (col.a != 0.8f)
		{
			
			BackgroundFade.renderer.material.color = BackgroundFade.renderer.sharedMaterial.color.Transparency(0);
			
			BackgroundFade.gameObject.FadeTo(0.8f, showAnimationLength, 0, true);
		}

		
		
		// Both listeners are removed in OnHideStart.
		Messenger<InputMessage, Button>.addListener(InputMessage.ButtonReleasedInsideClickedButton, OnButtonClicked);	
		Messenger<InputMessage, Button>.addListener(InputMessage.ButtonPressed, OnButtonPressed);	
		
		doUnpauseOnExit = MainGameScene.isInGameplay && MainGameScene.paused;
		
		base.OnShowStart(animate);
		
		// Scroll arrows are active only off mobile; this is set after base.OnShowStart.
		scrollDownButton.gameObject.active = scrollUpButton.gameObject.active = !Config.IsMobile();
	}
	
	protected override void OnHideStart(bool animate)
	{
		BackgroundFade.gameObject.FadeTo(0f, hideAnimationLength, 0, true);
		Messenger<InputMessage, Button>.removeListener(InputMessage.ButtonReleasedInsideClickedButton, OnButtonClicked);	
		Messenger<InputMessage, Button>.removeListener(InputMessage.ButtonPressed, OnButtonPressed);	
		
		base.OnHideStart(animate);
	}
	
	protected override void OnHideComplete()
	{
		if(doUnpauseOnExit)
		{
			// Unpauses before the base hide completion runs.
			MainGameScene.instance.TryUnpause();
		}
		
		base.OnHideComplete();
	}
}
