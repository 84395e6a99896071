/*
 * Runs the splash sequence: showing closes the fade overlay, the completed show reopens it and
 * asks for the splash's own close, and the completed hide opens the title menu and menu world;
 * holding the mouse during the animation plays it at triple speed.
 */
using UnityEngine;

public class SplashScreenOverlay : AbstractOverlay
{
	private bool hasBeenPlayed = false;
	
	protected override void OnShowStart (bool animate)
	{
		hasBeenPlayed = true;
		Messenger<OverlayMessage, OverlayName>.postMessage(OverlayMessage.Close, OverlayName.Fade);
		base.OnShowStart (animate);
	}
	
	protected override void OnShowComplete ()
	{
		base.OnShowComplete ();
		Messenger<OverlayMessage, OverlayName>.postMessage(OverlayMessage.Open, OverlayName.Fade);
		Messenger<OverlayMessage, OverlayName>.postMessage(OverlayMessage.RequestClose, OverlayName.SplashScreen);
	}
	
	protected override void OnHideComplete ()
	{
		base.OnHideComplete ();
		
		// Only a splash that has actually started showing hands over to the menu.
		if(hasBeenPlayed) {
			Messenger<OverlayMessage, OverlayName>.postMessage(OverlayMessage.RequestOpen, OverlayName.TitleMenu);
			Messenger<ScreenMessage, ScreenName>.postMessage(ScreenMessage.Request, ScreenName.MenuWorld);
		}
	}
	
	private void OnDisable() {
		// Puts time back to normal if the overlay is disabled while the button is still held.
		Time.timeScale = 1;	
	}
	
	private void LateUpdate() {
		if(animation.isPlaying && enabled) {
			if (Input.GetMouseButtonDown (0)) {
				Time.timeScale = 3;	
			}
			
			if (Input.GetMouseButtonUp (0)) {
				Time.timeScale = 1;	
			}
		}
	}
}
