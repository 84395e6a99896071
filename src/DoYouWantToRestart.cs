/*
 * Confirmation overlay on a dimming background. Continue resets story progress, opens the Fade
 * overlay and requests the GamePlay screen. Back closes it and reopens the story menu. The click
 * listener is attached only while the overlay is showing.
 */
using UnityEngine;

public class DoYouWantToRestart : AbstractMenuOverlay {
	
	public Renderer BackgroundFade;
	
	public Button Continue;
	public Button Back;
	
	
	public override void Awake()
	{

		base.Awake();
		
		// set up and down positions for groups
		
		var allRenderers = gameObject.GetComponentsInChildren<Renderer>();

		foreach(Renderer rend in allRenderers)
		{
			// The fade renderer is left where it is and only changes alpha; every other child
			// renderer slides.
			if (rend == BackgroundFade)
				continue;
			
			// Each child renderer's authored local position becomes its shown position.
			showPositions.Add(rend.transform, rend.transform.localPosition);
			
			// You can decide where you want these things to end scrolling up and down.
			hidePositions.Add(rend.transform, (rend.transform.localPosition.FlatZ().normalized*2).UnitSnap() * 4);
			
		}

	}
	
	
	
	protected override void OnShowStart(bool animate)
	{
		
		// Starts from fully transparent so every show ramps the dim from 0 to 0.8.
		BackgroundFade.renderer.material.color = BackgroundFade.renderer.sharedMaterial.color.Transparency(0);
		
		BackgroundFade.gameObject.FadeTo(0.8f, showAnimationLength, showAnimationDelay);  
				
		Debug.Log("Got to first time survival mode page");
		
		// Added here and removed in OnHideStart, so clicks are handled only while visible and the
		// handler is not subscribed twice.
		Messenger<InputMessage, Button>.addListener(InputMessage.ButtonReleasedInsideClickedButton, OnButtonClicked);

		base.OnShowStart(animate);
	}
	
	
	protected override void OnHideStart(bool animate)
	{
		BackgroundFade.gameObject.FadeTo(0, hideAnimationLength, hideAnimationDelay);  
		
		Messenger<InputMessage, Button>.removeListener(InputMessage.ButtonReleasedInsideClickedButton, OnButtonClicked);
		
		base.OnHideStart(animate);
	}
	
	
	void OnButtonClicked(Button b)
	{
		
		if (b == Back)
		{
			CloseThisOverlay();
			Messenger<OverlayMessage, OverlayName>.postMessage(OverlayMessage.RequestOpen, OverlayName.StoryMenu);
		}
		
		if (b == Continue)
		{
			
			// Story progress is reset before the overlay closes and the gameplay screen is
			// requested.
			ProgressModel.Instance.ResetStoryMode();
			
			CloseThisOverlay();
			Messenger<OverlayMessage, OverlayName>.postMessage(OverlayMessage.RequestOpen, OverlayName.Fade);
			Messenger<ScreenMessage, ScreenName>.postMessage(ScreenMessage.Request, ScreenName.GamePlay);
		}
		
		
	}


}
