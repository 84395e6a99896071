/*
 * Score screen after endless mode. Both buttons close it and open the Fade overlay; back requests
 * the MenuWorld screen and retry requests GamePlay. Every child renderer slides between its
 * authored position and a hide position built from its direction, scaled by 3.
 */
using UnityEngine;

public class EndlessModeScoreOverlay : AbstractMenuOverlay {
	
	public tk2dTextMesh bestScoreDynamicText;
	
	public Button backToMenu;
	public Button retry;
	
	public override void Awake()
	{

		base.Awake();
		
		// set up and down positions for groups
		
		var allRenderers = gameObject.GetComponentsInChildren<Renderer>();
		
		foreach(Renderer rend in allRenderers)
		{
			
			showPositions.Add(rend.transform, rend.transform.localPosition);
			
			// You can decide where you want these things to end scrolling up and down.
			hidePositions.Add(rend.transform, (rend.transform.localPosition.FlatZ().normalized*2).UnitSnap() * 3);
			
		}

	}
	
	
	protected override void OnShowStart(bool animate)
	{
		
		// Subscribed on show and unsubscribed on hide, so button events reach this overlay only
		// while it is up.
		Messenger<InputMessage, Button>.addListener(InputMessage.ButtonReleasedInsideClickedButton, OnButtonClicked);

		base.OnShowStart(animate);
	}
	
	
	protected override void OnShowComplete()
	{
		
		base.OnShowComplete();
		
		// Runs only after the base show completes, and calls OnGUIElementsCompletedIntro on this
		// object and every child that defines it.
		BroadcastMessage("OnGUIElementsCompletedIntro");
	}
	
	
	protected override void OnHideStart(bool animate)
	{
		
		Messenger<InputMessage, Button>.removeListener(InputMessage.ButtonReleasedInsideClickedButton, OnButtonClicked);
		
		base.OnHideStart(animate);
	}
	
	
	void OnButtonClicked(Button b)
	{
		if (b == backToMenu)
		{
			CloseThisOverlay();
			Messenger<OverlayMessage, OverlayName>.postMessage(OverlayMessage.RequestOpen, OverlayName.Fade);
			Messenger<ScreenMessage, ScreenName>.postMessage(ScreenMessage.Request, ScreenName.MenuWorld);
		}
		
		if (b == retry)
		{
			CloseThisOverlay();
			Messenger<OverlayMessage, OverlayName>.postMessage(OverlayMessage.RequestOpen, OverlayName.Fade);
			Messenger<ScreenMessage, ScreenName>.postMessage(ScreenMessage.Request, ScreenName.GamePlay);
		}
	}
	
	
}
