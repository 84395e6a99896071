/*
 * Tests that drive the menu flow through MenuScene. Each test starts the game up to the title
 * menu, taps buttons with real clicks through their overlay's camera and runs time with Seconds so
 * that transitions can finish. It then checks which overlays are open, which screens were entered,
 * what the saved-data file holds, and that the engine recorded no exceptions. GameTest's
 * constructor clears the message tables before each test, so the listeners a test adds don't carry
 * over to the next one.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuFlowTests : GameTest
{
	/// <summary>
	/// Returns the value saved for key in PlayerPrefs.txt under persistentDataPath, or null if no
	/// line starts with "key=". Appending "=" keeps a key from matching a longer key that begins
	/// with it. The value is whatever follows the line's first ':', so "K=a:0" gives "0".
	/// File.ReadAllLines throws if the file hasn't been written yet.
	/// </summary>
	static string Saved (string key)
	{
		string line = File.ReadAllLines (Path.Combine (Application.persistentDataPath, "PlayerPrefs.txt")).FirstOrDefault (l => l.StartsWith (key + "="));
		return line == null ? null : line.Substring (line.IndexOf (':') + 1);
	}

	[Fact]
	public void J2_SplashLeadsToTheTitleMenuInTheMenuWorld ()
	{
		// Start has already run four seconds, so the splash has given way to the title. MenuWorld
		// must be the only screen entered, and the world camera must be within 0.5 units of the
		// title camera spot.
		MenuScene menu = MenuScene.Start ();

		Assert.True (MenuScene.IsOpen (menu.title));
		Assert.Equal (new[] { ScreenName.MenuWorld }, menu.entered);
		Assert.True (Vector3.Distance (menu.world.screenCamera.position, menu.world.titleCameraPosition.position) < 0.5f);

		MenuScene.Tap (menu.title.appleButton);
		// Single throws unless the tap opened exactly one URL.
		Assert.Contains ("itunes.apple.com", Application.openedURLs.Single ());
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void J3_StoryGoesToTheTutorialFirstThenToTheStoryMenu ()
	{
		MenuScene menu = MenuScene.Start ();
		// The style is nullable, so if no cut scene begins it stays null and the Equal below
		// fails.
		CutSceneStyles? cutScene = null;
		Messenger<HighLevelEvents, CutSceneStyles>.addListener (HighLevelEvents.OnBeginCutScene, style => cutScene = style);

		// The controller is sent to Arena2 first, which shows that with no story progress saved,
		// Story still goes to the tutorial.
		ArenaController.Instance.GotoLevel (ArenaController.ArenaNumber.Arena2);
		MenuScene.Tap (menu.title.storyButton);
		Assert.Equal (ArenaController.ArenaNumber.TutorialLevel, ArenaController.Instance.CurrentLevel);
		Assert.Equal (CutSceneStyles.IntroFromMenu, cutScene);
		Seconds (1.5f);

		// Once a story level is saved, the title menu is reopened by message and a second Story
		// tap opens the story menu instead.
		ProgressModel.Instance.SetStoryLevel (ArenaController.ArenaNumber.Arena2);
		Messenger<OverlayMessage, OverlayName>.postMessage (OverlayMessage.RequestOpen, OverlayName.TitleMenu);
		Seconds (1.5f);
		MenuScene.Tap (menu.title.storyButton);
		Assert.True (MenuScene.IsOpen (menu.story));
		Assert.Equal ("Arena 2", menu.story.levelText.text);
		// Arena1 shows its name and a best score of 0, while Arena3's button, beyond the saved
		// Arena2, has its renderer off.
		var arena1 = (LoadArenaButton)menu.story.arena1Button;
		Assert.Equal ("Arena 1", arena1.levelName.text);
		Assert.Equal ("Best Score: 0", arena1.bestScore.text);
		Assert.False (menu.story.arena3Button.renderer.enabled);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void J4_RestartResetsTheStoryAndSavesIt ()
	{
		MenuScene menu = MenuScene.Start ();
		ProgressModel.Instance.SetStoryLevel (ArenaController.ArenaNumber.Arena3);
		ProgressModel.Instance.SetPowerUnlockStatus (StylesUnlocks.FearLineSwipe, true);

		MenuScene.Tap (menu.title.storyButton);
		Seconds (1.5f);
		MenuScene.Tap (menu.story.restartButton);
		Seconds (1.5f);
		Assert.True (MenuScene.IsOpen (menu.restart));
		MenuScene.Tap (menu.restart.Continue);

		// These values are read right after Continue, before any time runs, so the save happens on
		// the tap itself and not at the GamePlay screen two seconds later.
		Assert.Equal ("0", Saved ("STORY_LEVEL"));
		Assert.Equal ("0", Saved ("POWER-FearLineSwipe"));
		Assert.Equal ("1", Saved ("POWER-NONE"));
		Seconds (2f);
		Assert.Equal (ScreenName.GamePlay, menu.entered.Last ());
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void J18_OptionsResetClearsTheSavedData ()
	{
		MenuScene menu = MenuScene.Start ();

		// The options button sits on the MenuWorld UI rather than on the title overlay, and
		// opening options closes the title.
		MenuScene.Tap (menu.ui.OptionsButton);
		Seconds (1.5f);
		Assert.False (MenuScene.IsOpen (menu.title));
		Assert.True (MenuScene.IsOpen (menu.options));
		MenuScene.Tap (menu.options.resetDataButton);

		// Reset removes the keys altogether: HasKey is false, not merely zero.
		Assert.False (PlayerPrefs.HasKey ("STORY_LEVEL"));
		Assert.False (PlayerPrefs.HasKey ("SURVIVAL_UNLOCKED"));
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void J20_HelpPagesJumpAndScroll ()
	{
		MenuScene menu = MenuScene.Start ();

		MenuScene.Tap (menu.ui.HelpButton);
		Seconds (1.5f);
		MenuScene.Tap (menu.help.helpAttacksButton);
		Seconds (1f);
		HelpSubPage attacks = menu.help.scroller.GetComponentsInChildren<HelpSubPage> ().Single (p => p.helpPageType == HelpPageType.Attacks);
		// The jump has to leave the attacks page's top edge at y 0.95, to three decimals.
		Assert.Equal (0.95f, attacks.renderer.bounds.max.y, 3);

		float y = menu.help.scroller.transform.position.y;
		MenuScene.Tap (menu.help.scrollDownButton);
		Seconds (1.5f);
		// One scroll-down tap raises the scroller by 0.7225 units.
		Assert.Equal (y + 0.7225f, menu.help.scroller.transform.position.y, 2);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void J20_HelpPagesOnMobileSaySwipeForRightClick ()
	{
		// This overrides the WindowsPlayer platform that GameTest's constructor sets. After one
		// frame the page's child texts must have their click wording changed to swipe and tap
		// wording.
		Application.platform = RuntimePlatform.IPhonePlayer;
		tk2dTextMesh dash = null, move = null;
		Engine.Compose (() =>
		{
			var page = new GameObject ("Page").AddComponent<HelpSubPage> ();
			dash = new GameObject ("Dash").AddComponent<tk2dTextMesh> ();
			dash.transform.parent = page.transform;
			dash.text = "Right Click or press Space to dash. RightClick an enemy to dash through it.";
			move = new GameObject ("Move").AddComponent<tk2dTextMesh> ();
			move.transform.parent = page.transform;
			move.text = "Click the floor to move.";
		});
		Frames (1);

		Assert.Equal ("Swipe across the screen to dash. Swipe an enemy to dash through it.", dash.text);
		Assert.Equal ("Tap the floor to move.", move.text);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void J21_PKeyPausesContinueResumesQuitGoesToTheMenu ()
	{
		MenuScene menu = MenuScene.Start ();
		MenuScene.AddPlayer ();
		MenuScene.Tap (menu.title.storyButton);
		// The arena intro ends: gameplay.
		Messenger<HighLevelEvents>.postMessage (HighLevelEvents.OnEndArenaIntro);

		// Pausing sets timeScale to 0. The pause overlay is built with ignoreTimeScale, so it
		// still opens during the 1.5 s.
		Engine.PressKey (KeyCode.P);
		Seconds (1.5f);
		Assert.Equal (0f, Time.timeScale);
		Assert.True (MenuScene.IsOpen (menu.pause));
		Assert.Equal ("Click the floor to move.", menu.pause.adviceText.text);
		MenuScene.Tap (menu.pause.continueButton);
		Seconds (1f);
		Assert.Equal (1f, Time.timeScale);
		Assert.False (MenuScene.IsOpen (menu.pause));

		Engine.PressKey (KeyCode.P);
		Seconds (1.5f);
		MenuScene.Tap (menu.pause.quitButton);
		Seconds (2f);
		// Quit must restore timeScale to 1 as well as return to MenuWorld with the title open.
		Assert.Equal (1f, Time.timeScale);
		Assert.Equal (ScreenName.MenuWorld, menu.entered.Last ());
		Assert.True (MenuScene.IsOpen (menu.title));
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void J22_CompletingTheStoryUnlocksSurvival ()
	{
		MenuScene menu = MenuScene.Start ();
		// While survival is locked, its button's collider is off, so a tap can't reach it.
		Assert.False (menu.title.survivalButton.collider.enabled);
		MenuScene.Tap (menu.title.storyButton);

		// What the CompletedStory cut scene posts when it ends.
		Messenger<HighLevelEvents>.postMessage (HighLevelEvents.OnCompletedSinglePlayer);
		Messenger<ScreenMessage, ScreenName>.postMessage (ScreenMessage.Request, ScreenName.MenuWorld);
		// Both flags are on disk right after the posts. After five seconds the title is back with
		// survival tappable and its locked marker inactive.
		Assert.Equal ("1", Saved ("STORY_COMPLETED"));
		Assert.Equal ("1", Saved ("SURVIVAL_UNLOCKED"));
		Seconds (5f);
		Assert.True (MenuScene.IsOpen (menu.title));
		Assert.True (menu.title.survivalButton.collider.enabled);
		Assert.False (menu.title.survivalModeLocked.gameObject.active);
		Assert.Empty (Engine.Exceptions);
	}
}
