/*
 * Pause button that remembers which input pressed it, either a touch or the left mouse button, and
 * acts only when that same input is released inside. During unpaused gameplay it pauses; when
 * paused it requests that the help and pause overlays close.
 */
using UnityEngine;

public class PauseButton : SpriteButton {

	InputVO.InputID touchedButton = InputVO.InputID.None;

	internal override void OnInputDown(InputVO e) {
		// Only the first press claims the button; other mouse buttons never claim it.
		if(touchedButton == InputVO.InputID.None) {
			
			if(e.IsMouse()) {
				if(e.inputID == InputVO.InputID.Mouse0) {
					touchedButton = e.inputID;
				}
			} else {
				touchedButton = e.inputID;
			}
		}
		
		base.OnInputDown(e);
	}

	protected override void OnInputUpInside(InputVO e) {
		// A release from a different input leaves the claim in place, and the base handler still
		// runs.
		if(e.inputID == touchedButton) {
			touchedButton = InputVO.InputID.None;
		
			if(MainGameScene.isInGameplay) {
				if(!MainGameScene.paused) {
					MainGameScene.instance.TryPause();
				} else {
					Messenger<OverlayMessage, OverlayName>.postMessage(OverlayMessage.RequestClose, OverlayName.HelpMenu);
					Messenger<OverlayMessage, OverlayName>.postMessage(OverlayMessage.RequestClose, OverlayName.Pause);
				}
			}
		}
		
		base.OnInputUpInside(e);
	}
}
