/*
 * Options menu on a dimming background. Reset clears all progress and sends the arena to the
 * tutorial level, and back returns to the title menu. Shown and hidden positions are recorded
 * before base.Awake.
 */
using UnityEngine;

public class OptionsMenuOverlay : AbstractMenuOverlay {
	
	public Renderer BackgroundFade;

	// references in people.
	public SpriteButton resetDataButton;
	public SpriteButton backButton;
	
	public Transform TextBlurb;
	
	public override void Awake()
	{
		showPositions.Add(resetDataButton.transform, resetDataButton.transform.localPosition);
		showPositions.Add(backButton.transform, backButton.transform.localPosition);
		showPositions.Add(TextBlurb, TextBlurb.localPosition);
		// Hidden offsets: the reset button drops one unit, back moves down and left, and the text
		// blurb rises two units.
		hidePositions.Add(resetDataButton.transform, resetDataButton.transform.localPosition + 1 * Vector3.down);
		hidePositions.Add(backButton.transform, backButton.transform.localPosition + Vector3.down - Vector3.right);
		hidePositions.Add(TextBlurb, TextBlurb.localPosition + Vector3.up * 2);

		base.Awake();
	}

	
	// MessageListening
	
	void OnButtonClicked(Button b)
	{
		if (b == resetDataButton)
		{
			// Progress is cleared before GotoLevel, and the overlay is not closed by this button.
			ProgressModel.Instance.ClearAll();
			ArenaController.Instance.GotoLevel(ArenaController.ArenaNumber.TutorialLevel);
		}
		
		if (b == backButton)
		{
			// Closes first, then asks for the title menu.
			CloseThisOverlay();
			Messenger<OverlayMessage, OverlayName>.postMessage(OverlayMessage.RequestOpen, OverlayName.TitleMenu);
		}
	}

	protected override void OnShowStart(bool animate)
	{
		BackgroundFade.renderer.material.color = BackgroundFade.renderer.sharedMaterial.color.Transparency(0);
		// Fades the dim from 0 to 0.8; the listener is added in this method and removed on hide.
		BackgroundFade.gameObject.FadeTo(0.8f, showAnimationLength, showAnimationDelay, true);
		
		Messenger<InputMessage, Button>.addListener(InputMessage.ButtonReleasedInsideClickedButton, OnButtonClicked);	
		base.OnShowStart(animate);
	}
	
	protected override void OnHideStart(bool animate)
	{
		BackgroundFade.gameObject.FadeTo(0f, hideAnimationLength, hideAnimationDelay, true);
		Messenger<InputMessage, Button>.removeListener(InputMessage.ButtonReleasedInsideClickedButton, OnButtonClicked);	
		base.OnHideStart(animate);
	}
}
