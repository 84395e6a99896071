/*
 * Story menu overlay with continue, restart and back buttons plus up to five optional arena
 * buttons. Awake records each button's shown local position and an offset hidden one in
 * showPositions and hidePositions. While the overlay is shown it handles released button clicks:
 * continue and the arena buttons start a level with an intro cut scene, restart opens the restart
 * confirmation and back returns to the title menu.
 */
using UnityEngine;

public class StoryMenuOverlay : AbstractMenuOverlay
{
	public SpriteButton continueButton;
	public SpriteButton restartButton;
	public SpriteButton backButton;
	public tk2dTextMesh levelText;
	
	public SpriteButton arena1Button;
	public SpriteButton arena2Button;
	public SpriteButton arena3Button;
	public SpriteButton arena4Button;
	public SpriteButton arena5Button;
	
	public override void Awake ()
	{		
		// The three fixed buttons must be assigned, since they are dereferenced here without null
		// checks.
		showPositions.Add(continueButton.transform, continueButton.transform.localPosition);
		showPositions.Add(restartButton.transform, restartButton.transform.localPosition);
		showPositions.Add(backButton.transform, backButton.transform.localPosition);

		// Hidden positions: continue sits 3 units left, restart 3 right, and back 1 down and 1
		// left of where it is shown.
		hidePositions.Add(continueButton.transform, continueButton.transform.localPosition - Vector3.right*3);
		hidePositions.Add(restartButton.transform, restartButton.transform.localPosition + Vector3.right*3);
		hidePositions.Add(backButton.transform, backButton.transform.localPosition + Vector3.down - Vector3.right);
		
		// Arena buttons are optional; each assigned one is hidden 3 units above its shown spot,
		// and an unassigned one is left out of both maps.
		if (arena1Button != null)
		{
			showPositions.Add(arena1Button.transform, arena1Button.transform.localPosition);
			hidePositions.Add(arena1Button.transform, arena1Button.transform.localPosition + Vector3.up*3);
		}
		if (arena2Button != null)
		{
			showPositions.Add(arena2Button.transform, arena2Button.transform.localPosition);
			hidePositions.Add(arena2Button.transform, arena2Button.transform.localPosition + Vector3.up*3);
		}
		if (arena3Button != null)
		{
			showPositions.Add(arena3Button.transform, arena3Button.transform.localPosition);
			hidePositions.Add(arena3Button.transform, arena3Button.transform.localPosition + Vector3.up*3);
		}
		if (arena4Button != null)
		{
			showPositions.Add(arena4Button.transform, arena4Button.transform.localPosition);
			hidePositions.Add(arena4Button.transform, arena4Button.transform.localPosition + Vector3.up*3);
		}
		if (arena5Button != null)
		{
			showPositions.Add(arena5Button.transform, arena5Button.transform.localPosition);
			hidePositions.Add(arena5Button.transform, arena5Button.transform.localPosition + Vector3.up*3);
		}
		
		base.Awake ();
	}
	
	void OnButtonClicked(Button b) {
		// Continue resumes the saved story level from ProgressModel rather than a fixed arena.
		if(b == continueButton) {
			OmnitureObtaLin.Instance.TrackStartGame();
			CloseThisOverlay();
			ArenaController.Instance.GotoLevel(ProgressModel.Instance.GetStoryLevel());
			Messenger<HighLevelEvents, CutSceneStyles>.postMessage(HighLevelEvents.OnBeginCutScene, CutSceneStyles.IntroFromMenu);
		}
		if(b == restartButton) {
			CloseThisOverlay();
			Messenger<OverlayMessage, OverlayName>.postMessage(OverlayMessage.RequestOpen, OverlayName.DoYouWantToRestartScreen);
		}
		if(b == backButton) {
			CloseThisOverlay();
			Messenger<OverlayMessage, OverlayName>.postMessage(OverlayMessage.RequestOpen, OverlayName.TitleMenu);
		}
		
		// Each arena button follows the same order as continue: track the start, close this
		// overlay, go to its fixed arena, then post the intro cut scene event.
		if(b == arena1Button) {
			OmnitureObtaLin.Instance.TrackStartGame();
			CloseThisOverlay();
			ArenaController.Instance.GotoLevel(ArenaController.ArenaNumber.Arena1);
			Messenger<HighLevelEvents, CutSceneStyles>.postMessage(HighLevelEvents.OnBeginCutScene, CutSceneStyles.IntroFromMenu);
		}
		if(b == arena2Button) {
			OmnitureObtaLin.Instance.TrackStartGame();
			CloseThisOverlay();
			ArenaController.Instance.GotoLevel(ArenaController.ArenaNumber.Arena2);
			Messenger<HighLevelEvents, CutSceneStyles>.postMessage(HighLevelEvents.OnBeginCutScene, CutSceneStyles.IntroFromMenu);
		}
		if(b == arena3Button) {
			OmnitureObtaLin.Instance.TrackStartGame();
			CloseThisOverlay();
			ArenaController.Instance.GotoLevel(ArenaController.ArenaNumber.Arena3);
			Messenger<HighLevelEvents, CutSceneStyles>.postMessage(HighLevelEvents.OnBeginCutScene, CutSceneStyles.IntroFromMenu);
		}
		if(b == arena4Button) {
			OmnitureObtaLin.Instance.TrackStartGame();
			CloseThisOverlay();
			ArenaController.Instance.GotoLevel(ArenaController.ArenaNumber.Arena4);
			Messenger<HighLevelEvents, CutSceneStyles>.postMessage(HighLevelEvents.OnBeginCutScene, CutSceneStyles.IntroFromMenu);
		}
		if(b == arena5Button) {
			OmnitureObtaLin.Instance.TrackStartGame();
			CloseThisOverlay();
			ArenaController.Instance.GotoLevel(ArenaController.ArenaNumber.Arena5);
			Messenger<HighLevelEvents, CutSceneStyles>.postMessage(HighLevelEvents.OnBeginCutScene, CutSceneStyles.IntroFromMenu);
		}
	}
	
	protected override void OnShowStart (bool animate)
	{
		// Clicks are only handled between show start and hide start, since the listener is removed
		// again in OnHideStart.
		Messenger<InputMessage, Button>.addListener(InputMessage.ButtonReleasedInsideClickedButton, OnButtonClicked);
		
		// Shows the title of the current story level, wrapped by LineBreaks(15), and Commit pushes
		// the new text into the text mesh.
		levelText.text = TextModel.Instance.GetLevelTitle(ProgressModel.Instance.GetStoryLevel()).LineBreaks(15);
		levelText.Commit();
		
		base.OnShowStart (animate);
	}
	
	
	protected override void OnHideStart (bool animate)
	{
		Messenger<InputMessage, Button>.removeListener(InputMessage.ButtonReleasedInsideClickedButton, OnButtonClicked);
		
		base.OnHideStart (animate);
	}
}
