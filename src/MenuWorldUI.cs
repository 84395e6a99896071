/*
 * Title-screen world UI. It handles button clicks only between show and hide, plays the logo intro
 * or outro when visibility changes, opens an external page from the SuperMeSiteLink button, and
 * turns clicks on the options or help buttons into overlay close and open requests.
 */
using System.Collections.Generic;
using UnityEngine;

public class MenuWorldUI : MonoBehaviour
{
	public Animation logo;
	
	public Button SuperMeSiteLink;
	public Button MuteButton;
	public Button OptionsButton;
	public Button HelpButton;

	private bool _isVisible;
	
	private Dictionary<Transform, Vector3> defaultPositions = new Dictionary<Transform, Vector3>();

	void Awake() {
		defaultPositions.Add(logo.transform, logo.transform.localPosition);
	}
	
	internal void OnShowStart(bool animate) {
		// Subscribed on show and removed on hide; the two calls must stay paired.
		Messenger<InputMessage, Button>.addListener(InputMessage.ButtonReleasedInsideClickedButton, OnButtonClicked);

	}

	internal void OnHideStart(bool animate)
	{
		Messenger<InputMessage, Button>.removeListener(InputMessage.ButtonReleasedInsideClickedButton, OnButtonClicked);
	}
	
	internal void ToggleLogo(bool visible) {

		Debug.Log("setting visibility of logo: "+visible);

		// Animations play only on a change of state, so a repeated value just logs. _isVisible
		// starts false, so an initial ToggleLogo(false) plays nothing.
		if(!visible && _isVisible) {
			logo.Play("LogoOutro");
		} else if (visible && !_isVisible) {
			logo.Play("LogoIntro");
		}
		
		_isVisible = visible;
	}
	
	//-------------------------------------------------
	//-- EVENTS
	//-------------------------------------------------
	void OnButtonClicked(Button b) {
		if(b == SuperMeSiteLink) {
            Application.OpenURL("http://www.game-site.example/");
		} else if(b == OptionsButton) {
			
			// The other three menus are asked to close before the options menu is requested open.
			Messenger<OverlayMessage, OverlayName>.postMessage(OverlayMessage.RequestClose, OverlayName.HelpMenu);
			Messenger<OverlayMessage, OverlayName>.postMessage(OverlayMessage.RequestClose, OverlayName.StoryMenu);
			Messenger<OverlayMessage, OverlayName>.postMessage(OverlayMessage.RequestClose, OverlayName.TitleMenu);

			Messenger<OverlayMessage, OverlayName>.postMessage(OverlayMessage.RequestOpen, OverlayName.OptionsMenu);
			
		} else if(b == HelpButton) {
			
			// The same pattern as options, with the help menu opened last.
			Messenger<OverlayMessage, OverlayName>.postMessage(OverlayMessage.RequestClose, OverlayName.OptionsMenu);
			Messenger<OverlayMessage, OverlayName>.postMessage(OverlayMessage.RequestClose, OverlayName.StoryMenu);
			Messenger<OverlayMessage, OverlayName>.postMessage(OverlayMessage.RequestClose, OverlayName.TitleMenu);

			Messenger<OverlayMessage, OverlayName>.postMessage(OverlayMessage.RequestOpen, OverlayName.HelpMenu);

		}
	}
}
