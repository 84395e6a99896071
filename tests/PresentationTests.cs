// Cut scenes, the text data TextModel loads, mute, music and sound, and the HUD layout.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Arena = ArenaController.ArenaNumber;

/// <summary>
/// Each test builds its objects inside Engine.Compose, then drives them with GameTest's Frames and
/// Seconds helpers, clicks and posted Messenger messages, and ends by requiring Engine.Exceptions
/// to be empty.
/// </summary>
public class PresentationTests : GameTest
{
	// The models and sound effects AppManager and the MainGame scene hold.
	static SoundEffects App ()
	{
		var app = new GameObject ("App");
		app.AddComponent<TextModel> ();
		app.AddComponent<ProgressModel> ();
		SoundEffects fx = app.AddComponent<SoundEffects> ();
		// The tests look for these clips in AudioSource.played or on So.und's sources, so they
		// need distinct instances rather than null.
		fx.buttonClick = AudioClip.Create ("click", 0.2f);
		fx.typeWriter = AudioClip.Create ("typewriter", 0.05f);
		fx.levelCompleteDied = AudioClip.Create ("died", 1f);
		fx.PlayerAddedToChain = new AudioClip[0];
		return fx;
	}

	/// <summary>
	/// Builds an ArenaController whose own GameObject serves as camera bone, intro model and
	/// teleporter particle host, with no level visualizations; CurrentLevel is set to the given
	/// level, and the cut scene theory reads it back to check that the level advanced.
	/// </summary>
	static ArenaController ComposeArena (Arena level)
	{
		var go = new GameObject ("Arena");
		ArenaController arena = go.AddComponent<ArenaController> ();
		arena.levelVisualizations = new GameObject[0];
		arena.AnimatedCameraBone = go.transform;
		arena.IntroPlayerModel = go;
		arena.ClearSightTeleporterEffect = go.AddComponent<ParticleSystem> ();
		arena.CurrentLevel = level;
		return arena;
	}

	// An orthographic GUI camera, 2 units high, whose InputManager hands clicks to the buttons in front of it.
	static Camera GuiCamera (Transform parent)
	{
		var go = new GameObject ("GUICamera");
		go.transform.parent = parent;
		// The camera sits at z = -10, so pieces at local z = 0 under a parent at the origin lie
		// ten units in front of it.
		go.transform.position = new Vector3 (0f, 0f, -10f);
		Camera cam = go.AddComponent<Camera> ();
		cam.orthographic = true;
		// Size 1 gives a visible height from -1 to 1 and a half width equal to the aspect ratio,
		// so button centres at x = ±1.2 are on screen only while the aspect exceeds 1.2 (a 960x640
		// screen gives 1.5).
		cam.orthographicSize = 1f;
		// ~0 has every bit set, so the input raycast considers every layer.
		go.AddComponent<InputManager> ().inputLayerMask = ~0;
		return cam;
	}

	/// <summary>
	/// Places a named child at local (x, y, 0) and gives it a 0.3-unit cube BoxCollider that the
	/// input raycast can hit; the collider test later expects this same size back.
	/// </summary>
	static T Piece<T> (string name, Transform parent, float x, float y) where T : Component
	{
		var go = new GameObject (name);
		go.transform.parent = parent;
		go.transform.localPosition = new Vector3 (x, y, 0f);
		go.AddComponent<BoxCollider> ().size = new Vector3 (0.3f, 0.3f, 0.3f);
		return go.AddComponent<T> ();
	}

	/// <summary>
	/// Clicks at the target's centre, projected to screen pixels through the given camera, then
	/// runs four frames so the click is handled before the caller asserts.
	/// </summary>
	static void ClickOn (Camera cam, Component target)
	{
		Engine.Click (cam.WorldToScreenPoint (target.transform.position));
		Frames (4);
	}

	/// <summary>
	/// Registers the listener before the caller runs any frames, so every ScreenMessage.Enter
	/// posted afterwards is appended to the returned list in the order it arrives.
	/// </summary>
	static List<ScreenName> EnteredScreens ()
	{
		var entered = new List<ScreenName> ();
		Messenger<ScreenMessage, ScreenName>.addListener (ScreenMessage.Enter, entered.Add);
		return entered;
	}

	// The cut scene screen: buttons and text in CutSceneUI's pieces, the stage Animation whose camera clips hold at
	// HoldUp events at 2, 4 and 6 s (listed in HoldUpData too), the two characters with their shadows, sky and worlds.
	static CutSceneScreen ComposeCutScene (out Camera cam)
	{
		var root = new GameObject ("CutScene");
		CutSceneScreen screen = root.AddComponent<CutSceneScreen> ();
		// The same camera is both the screen's cutsceneCamera and the out value, so the tests
		// project their clicks through the camera the screen uses.
		screen.cutsceneCamera = cam = GuiCamera (root.transform);
		var ui = new GameObject ("UI").AddComponent<CutSceneUI> ();
		ui.transform.parent = root.transform;
		screen.skipButton = Piece<Button> ("Skip", ui.transform, 1.2f, 0.8f);
		screen.nextButton = Piece<Button> ("Next", ui.transform, 1.2f, -0.8f);
		screen.prevButton = Piece<Button> ("Prev", ui.transform, -1.2f, -0.8f);
		screen.textBox = new GameObject ("Text").AddComponent<tk2dTextMesh> ();
		screen.textBox.transform.parent = ui.transform;
		// CutSceneUI gets the transforms of the very buttons and text box the screen holds, so
		// both components act on one set of objects.
		ui.skip = screen.skipButton.transform;
		ui.next = screen.nextButton.transform;
		ui.prev = screen.prevButton.transform;
		ui.textBox = screen.textBox.transform;
		ui.nameBox = new GameObject ("NameBox").transform;
		ui.nameBox.parent = ui.transform;

		var stage = new GameObject ("Stage");
		stage.transform.parent = root.transform;
		screen.CutSceneAnimation = stage.AddComponent<Animation> ();
		screen.HoldUpData = stage.AddComponent<AnimationEventsData> ();
		screen.HoldUpData.animEvents = new List<AnimationEventsData.AnimationEventData> ();
		// Each of the four camera clips runs 8 s and carries HoldUp at 2, 4 and 6 s, both as real
		// clip events and as HoldUpData entries with the same clip, time and function name, which
		// keeps the two lists in step.
		foreach (string name in new[] { "CutSceneCameraTutorialIntro", "CutSceneCameraDark", "CutSceneCameraLight", "CutSceneEndLevel5" })
		{
			AnimationClip clip = AnimationClip.Create (name, 8f);
			foreach (float time in new[] { 2f, 4f, 6f })
			{
				clip.AddEvent (new AnimationEvent { time = time, functionName = "HoldUp" });
				screen.HoldUpData.AddAnimationEventData (clip, time, "HoldUp");
			}
			screen.CutSceneAnimation.AddClip (clip, name);
		}
		// The character clips have no events and only need to exist under their names.
		foreach (string name in new[] { "CutSceneCharactersLoop", "CutSceneCharactersDark", "CutSceneCharactersLight" })
			screen.CutSceneAnimation.AddClip (AnimationClip.Create (name, 8f), name);
		AnimTriggerEffectUtils effects = stage.AddComponent<AnimTriggerEffectUtils> ();
		var marker = new GameObject ("Marker");
		marker.AddComponent<MeshRenderer> ();
		// All five effect positions share one marker transform that has a MeshRenderer.
		effects.FearLinePosition = effects.StrongHornPosition = effects.HowlerPosition = effects.IceApePosition = effects.VerminPosition = marker.transform;

		foreach (string name in new[] { "Player", "WiseGuy" })
		{
			var model = new GameObject (name);
			model.transform.parent = root.transform;
			var shadow = new GameObject ("Shadow");
			shadow.transform.parent = model.transform;
			shadow.AddComponent<MeshFilter> ();
			shadow.AddComponent<MeshRenderer> ();
			shadow.AddComponent<DropShadowSolid> ();
			// The renderer goes on the model itself, while its Shadow child has its own
			// MeshFilter, MeshRenderer and DropShadowSolid.
			if (name == "Player") screen.PlayerCutSceneModel = model.AddComponent<MeshRenderer> ();
			else screen.WiseGuyCutSceneModel = model.AddComponent<MeshRenderer> ();
		}
		screen.SmokePuff = Engine.CreatePrefab ("SmokePuff").AddComponent<ParticleSystem> ();
		var sky = new GameObject ("Sky");
		sky.AddComponent<MeshRenderer> ();
		screen.skybox = sky.AddComponent<SkyBoxCutscenes> ();
		// Separate materials for the light and dark skies.
		screen.skybox.lightworld = new Material ();
		screen.skybox.darkworld = new Material ();
		screen.lightWorld = new GameObject ("LightWorld");
		screen.darkWorld = new GameObject ("DarkWorld");
		return screen;
	}

	/// <summary>
	/// Plays the intro from the menu in the tutorial level and walks its pages with Next and Prev,
	/// checking the typed text, the camera hold and the screens entered.
	/// </summary>
	[Fact]
	public void J5_IntroCutScenePagesTypeInOrderAndNextLeadsToGamePlay ()
	{
		SoundEffects fx = null;
		CutSceneScreen screen = null;
		Camera cam = null;
		Engine.Compose (() =>
		{
			fx = App ();
			ComposeArena (Arena.TutorialLevel);
			screen = ComposeCutScene (out cam);
		});
		List<ScreenName> entered = EnteredScreens ();
		Frames (1);
		// The expected pages come from TextModel itself, so the test follows whatever the intro
		// file holds.
		string[] pages = TextModel.Instance.GetIntroCopy ();
		AnimationState camera = screen.CutSceneAnimation["CutSceneCameraTutorialIntro"];

		Messenger<HighLevelEvents, CutSceneStyles>.postMessage (HighLevelEvents.OnBeginCutScene, CutSceneStyles.IntroFromMenu);
		// After 3 s the camera clip has passed the HoldUp event at 2 s and stopped there: its
		// speed is 0 and its time lies between 2 and 2.05, and the first page is fully shown.
		Seconds (3f);
		Assert.Equal (pages[0], screen.textBox.text);
		Assert.Equal (0f, camera.speed);
		Assert.InRange (camera.time, 2f, 2.05f);

		// After 0.2 s on the next page the box holds a proper prefix of page 1, so the text types
		// out; a second click on Next then shows the whole page at once instead of moving on.
		ClickOn (cam, screen.nextButton);
		Seconds (0.2f);
		Assert.StartsWith (screen.textBox.text, pages[1]);
		Assert.NotEqual (pages[1], screen.textBox.text);
		ClickOn (cam, screen.nextButton);
		Assert.Equal (pages[1], screen.textBox.text);

		// Prev goes back to page 0; the loop then steps forward through every remaining page, 2 s
		// each.
		ClickOn (cam, screen.prevButton);
		Seconds (2f);
		Assert.Equal (pages[0], screen.textBox.text);
		for (int page = 1; page < pages.Length; page++)
		{
			ClickOn (cam, screen.nextButton);
			Seconds (2f);
			Assert.Equal (pages[page], screen.textBox.text);
		}
		// One Next past the last page ends the cut scene, so the entered screens read CutScene
		// then GamePlay.
		ClickOn (cam, screen.nextButton);
		Seconds (1f);

		Assert.Equal (new[] { ScreenName.CutScene, ScreenName.GamePlay }, entered);
		Assert.Contains (fx.typeWriter, AudioSource.played);
		Assert.Empty (Engine.Exceptions);
	}

	/// <summary>
	/// Each row gives the style, the arena, the first page, whether Prev (true) or Skip is clicked,
	/// the screen entered next and the level afterwards; for example WonLastLevel on Arena2 shows
	/// the Arena 2 text and Skip enters GamePlay with the level moved to Arena3, while
	/// CompletedStory on Arena5 enters MenuWorld and resets the level to TutorialLevel.
	/// </summary>
	[Theory]
	[InlineData (CutSceneStyles.IntroFromMenu, Arena.Arena2, "Arena 1 cleared without a scratch.", false, ScreenName.GamePlay, Arena.Arena2)]
	[InlineData (CutSceneStyles.IntroFromMenu, Arena.Arena2, "Arena 1 cleared without a scratch.", true, ScreenName.MenuWorld, Arena.Arena2)]
	[InlineData (CutSceneStyles.LostLevel, Arena.Arena2, "Arena 2 overwhelmed you.", false, ScreenName.GamePlay, Arena.Arena2)]
	[InlineData (CutSceneStyles.WonLastLevel, Arena.Arena2, "Arena 2 cleared without a scratch.", false, ScreenName.GamePlay, Arena.Arena3)]
	[InlineData (CutSceneStyles.CompletedStory, Arena.Arena5, "All five arenas cleared without a scratch.", false, ScreenName.MenuWorld, Arena.TutorialLevel)]
	public void CutSceneStylesShowTheirTextAndLeadToTheirScreen (CutSceneStyles style, Arena level, string firstPage, bool back, ScreenName next, Arena levelAfter)
	{
		ArenaController arena = null;
		CutSceneScreen screen = null;
		Camera cam = null;
		Engine.Compose (() =>
		{
			App ();
			arena = ComposeArena (level);
			screen = ComposeCutScene (out cam);
		});
		List<ScreenName> entered = EnteredScreens ();
		Frames (1);

		Messenger<HighLevelEvents, CutSceneStyles>.postMessage (HighLevelEvents.OnBeginCutScene, style);
		Seconds (3f);
		// The first page is expected with a trailing newline after the row's text.
		Assert.Equal (firstPage + "\n", screen.textBox.text);
		ClickOn (cam, back ? screen.prevButton : screen.skipButton);
		Seconds (1f);

		Assert.Equal (new[] { ScreenName.CutScene, next }, entered);
		Assert.Equal (levelAfter, arena.CurrentLevel);
		Assert.Empty (Engine.Exceptions);
	}

	/// <summary>
	/// Leaves the story-end cut scene with Prev, then plays the intro and skips it;
	/// OnCompletedSinglePlayer must not fire at any point, so the later cut scene does not run the
	/// story end's handler.
	/// </summary>
	[Fact]
	public void J5_LeavingTheStoryEndByPrevDropsItsEndHandlerSoTheNextCutSceneEndsAlone ()
	{
		CutSceneScreen screen = null;
		Camera cam = null;
		Engine.Compose (() =>
		{
			App ();
			ComposeArena (Arena.Arena5);
			screen = ComposeCutScene (out cam);
		});
		List<ScreenName> entered = EnteredScreens ();
		int completed = 0;
		Messenger<HighLevelEvents>.addListener (HighLevelEvents.OnCompletedSinglePlayer, () => completed++);
		Frames (1);

		Messenger<HighLevelEvents, CutSceneStyles>.postMessage (HighLevelEvents.OnBeginCutScene, CutSceneStyles.CompletedStory);
		Seconds (3f);
		ClickOn (cam, screen.prevButton);
		Seconds (1f);
		Messenger<HighLevelEvents, CutSceneStyles>.postMessage (HighLevelEvents.OnBeginCutScene, CutSceneStyles.IntroFromMenu);
		Seconds (3f);
		ClickOn (cam, screen.skipButton);
		Seconds (1f);

		Assert.Equal (new[] { ScreenName.CutScene, ScreenName.MenuWorld, ScreenName.CutScene, ScreenName.GamePlay }, entered);
		Assert.Equal (0, completed);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void J5_AScaledButtonGetsItsColliderSizeBackAfterAClick ()
	{
		CutSceneScreen screen = null;
		Camera cam = null;
		Engine.Compose (() =>
		{
			App ();
			ComposeArena (Arena.TutorialLevel);
			screen = ComposeCutScene (out cam);
			// The Next button is doubled in x and y before the scene starts.
			screen.nextButton.transform.localScale = new Vector3 (2f, 2f, 1f);
		});
		Frames (1);
		Messenger<HighLevelEvents, CutSceneStyles>.postMessage (HighLevelEvents.OnBeginCutScene, CutSceneStyles.IntroFromMenu);
		Seconds (3f);

		ClickOn (cam, screen.nextButton);
		// After the click the collider is back at the 0.3 cube that Piece gave it, despite the
		// scale.
		Assert.Equal (new Vector3 (0.3f, 0.3f, 0.3f), ((BoxCollider)screen.nextButton.collider).size);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void TextModelLoadsEveryFileAndFindsTheRowOfEveryKeyTheJobsAskFor ()
	{
		ArenaController arena = null;
		Engine.Compose (() =>
		{
			new GameObject ("App").AddComponent<TextModel> ();
			arena = ComposeArena (Arena.TutorialLevel);
		});
		TextModel text = TextModel.Instance;
		// Each looked-up text must start with a non-space character and must not start with any of
		// the listed prefixes, which also rejects empty strings.
		Action<string> row = copy => Assert.Matches ("^(?!No (Copy|Key|Dictionary|enemy)|FAIL)\\S", copy);

		Assert.DoesNotContain (Debug.lines, line => line.StartsWith ("Failed to load"));
		// The intro file in the build's Resources folder has one line more than the intro has
		// pages, for example 6 lines for 5 pages.
		string intro = Path.Combine (AppContext.BaseDirectory, "Resources", TextModel.INTRO + ".csv");
		Assert.Equal (File.ReadAllLines (intro).Length - 1, text.GetIntroCopy ().Length);
		Assert.All (text.GetIntroCopy (), row);
		// Stepping the enum with ++ assumes the levels from TutorialLevel to EndlessModeLevel have
		// consecutive values.
		for (Arena level = Arena.TutorialLevel; level <= Arena.EndlessModeLevel; level++)
			row (text.GetLevelTitle (level));
		for (Arena level = Arena.TutorialLevel; level <= Arena.Arena5; level++)
		{
			// The overwhelmed copy is looked up for the current level, so the arena's CurrentLevel
			// is moved along with the loop.
			arena.CurrentLevel = level;
			Assert.All (text.GetLevelCompleteCopy (true, (int)level).Concat (text.GetLevelCompleteCopy (false, (int)level)), row);
			for (int retry = 0; retry < 6; retry++)
			{
				// The version is passed by ref and may be changed, so each retry from 0 to 5 gets
				// a fresh copy.
				int version = retry;
				Assert.All (text.GetOverwhelmedCopyForCurrentLevel (ref version), row);
			}
		}
		// Pause copy, enemy names and quick tips are read under a desktop and a mobile platform.
		foreach (RuntimePlatform platform in new[] { RuntimePlatform.WindowsPlayer, RuntimePlatform.IPhonePlayer })
		{
			Application.platform = platform;
			for (Arena level = Arena.TutorialLevel; level <= Arena.EndlessModeLevel; level++)
				row (text.GetPauseCopyForLevel (level));
			foreach (MobDirector.EnemyType enemy in Enum.GetValues (typeof (MobDirector.EnemyType)))
			{
				row (text.GetEnemyName (enemy));
				row (text.GetQuickTipForEnemy (enemy));
			}
		}
		foreach (StylesUnlocks power in Enum.GetValues (typeof (StylesUnlocks)))
		{
			row (text.GetPowersVO (power).name);
			row (text.GetPowersVO (power).description);
		}
		// Tutorial stages 0 to 3, each with its copy, fail text and mobile copy.
		for (int stage = 0; stage < 4; stage++)
		{
			TutorialCopyVO tutorial = text.GetTutorialCopyForIndex (stage);
			row (tutorial.copy);
			row (tutorial.fail);
			row (tutorial.mobileCopy);
		}
	}

	[Fact]
	public void J19_MuteButtonPausesAndSilencesTheListenerThenRestoresIt ()
	{
		SoundEffects fx = null;
		MuteButton mute = null;
		Camera cam = null;
		tk2dSprite sprite = null;
		Engine.Compose (() =>
		{
			fx = App ();
			cam = GuiCamera (null);
			// The mute button has no parent and sits at (1.2, 0.8), inside the view of the GUI
			// camera at the origin.
			mute = Piece<MuteButton> ("Mute", null, 1.2f, 0.8f);
			sprite = mute.gameObject.AddComponent<tk2dSprite> ();
			// spriteId indexes this array, so the asserts read the name of the shown sprite.
			sprite.spriteNames = new[] { "on", "on_down", "on_over", "off", "off_down", "off_over" };
			mute.downSpriteID = "on_down";
			mute.overSpriteID = "on_over";
			mute.spriteID_off = "off";
			mute.downSpriteID_off = "off_down";
			mute.overSpriteID_off = "off_over";
		});
		Seconds (1.1f);

		// The first click pauses the listener, sets its volume to 0, switches to the off over
		// sprite and plays the button click; the second click undoes all of it.
		ClickOn (cam, mute);
		Assert.True (AudioListener.pause);
		Assert.Equal (0f, AudioListener.volume);
		Assert.Equal ("off_over", sprite.spriteNames[sprite.spriteId]);
		Assert.Contains (fx.buttonClick, AudioSource.played);

		ClickOn (cam, mute);
		Assert.False (AudioListener.pause);
		Assert.Equal (1f, AudioListener.volume);
		Assert.Equal ("on_over", sprite.spriteNames[sprite.spriteId]);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void J28_EachScreenEnteredPlaysItsMusicAndTheDeathAndAnimationEventsPlayTheirEffects ()
	{
		SoundEffects fx = null;
		SoundMusic music = null;
		Engine.Compose (() =>
		{
			fx = App ();
			ComposeArena (Arena.Arena2);
			MenuWorldScreen menu = new GameObject ("MenuWorld").AddComponent<MenuWorldScreen> ();
			menu.screenCamera = menu.transform;
			music = new GameObject ("Music").AddComponent<SoundMusic> ();
			music.MainThemeMusic = AudioClip.Create ("theme", 60f);
			music.CutsceneOverwhelmedMusic = AudioClip.Create ("overwhelmed", 60f);
			music.LevelMusic = new[] { AudioClip.Create ("level0", 60f), AudioClip.Create ("level1", 60f), AudioClip.Create ("level2", 60f) };
		});
		Frames (1);
		// Returns the one looping source on So.und; Single throws when there is none or more than
		// one.
		Func<AudioSource> track = () => So.und.GetComponents<AudioSource> ().Single (source => source.loop);

		Messenger<ScreenMessage, ScreenName>.postMessage (ScreenMessage.Request, ScreenName.MenuWorld);
		Frames (1);
		// Entering MenuWorld loops the main theme.
		Assert.Same (music.MainThemeMusic, track ().clip);
		Assert.True (track ().isPlaying);

		Messenger<ScreenMessage, ScreenName>.postMessage (ScreenMessage.Request, ScreenName.GamePlay);
		Seconds (1f);
		// Entering GamePlay in Arena2 loops LevelMusic[2].
		Assert.Same (music.LevelMusic[2], track ().clip);
		Assert.True (track ().isPlaying);

		// A death with a null unit switches the loop to the overwhelmed music and plays
		// levelCompleteDied on a further source.
		Messenger<HighLevelEvents, BaseUnit>.postMessage (HighLevelEvents.OnPlayerDied, null);
		Frames (1);
		Assert.Same (music.CutsceneOverwhelmedMusic, track ().clip);
		Assert.True (track ().isPlaying);
		Assert.Contains (So.und.GetComponents<AudioSource> (), source => source.clip == fx.levelCompleteDied && source.isPlaying);

		// A clip event naming TriggerSound hands its AudioClip to AnimationSoundTrigger.
		AudioClip growl = AudioClip.Create ("growl", 5f);
		// The 1 s clip fires its event at 0.5 s, so a second of play is enough for growl to be
		// playing.
		AnimationClip roar = AnimationClip.Create ("Roar", 1f);
		roar.AddEvent (new AnimationEvent { time = 0.5f, functionName = "TriggerSound", objectReferenceParameter = growl });
		var roaring = new GameObject ("Roaring");
		roaring.AddComponent<AnimationSoundTrigger> ();
		Animation animation = roaring.AddComponent<Animation> ();
		animation.AddClip (roar, "Roar");
		animation.Play ("Roar");
		Seconds (1f);
		Assert.Contains (So.und.GetComponents<AudioSource> (), source => source.clip == growl && source.isPlaying);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void J29_HudSpritesKeepTheirGapToTheScreenEdgeAndScaleWithTheScreen ()
	{
		Camera cam = null;
		GUISpritePosition corner = null;
		tk2dSprite backdrop = null, column = null;
		GUISpriteScale gone = null;
		Engine.Compose (() =>
		{
			var go = new GameObject ("HUDCamera");
			go.transform.position = new Vector3 (0f, 0f, -10f);
			cam = go.AddComponent<Camera> ();
			cam.orthographic = true;
			cam.orthographicSize = 1f;
			corner = new GameObject ("Corner").AddComponent<GUISpritePosition> ();
			corner.transform.parent = go.transform;
			// Local z = 10 under the camera at z = -10 puts the corner at world z = 0, in front of
			// the camera.
			corner.transform.localPosition = new Vector3 (1f, 0.8f, 10f);
			corner.horizontalAlignment = AlignHorizontal.Right;
			corner.verticalAlignment = AlignVertical.Top;
			backdrop = new GameObject ("Backdrop").AddComponent<tk2dSprite> ();
			backdrop.transform.parent = go.transform;
			backdrop.scale = new Vector3 (0.5f, 0.5f, 1f);
			backdrop.gameObject.AddComponent<GUISpriteScale> ();
			column = new GameObject ("Column").AddComponent<tk2dSprite> ();
			column.transform.parent = go.transform;
			column.scale = new Vector3 (0.5f, 0.5f, 1f);
			// This sprite keeps its x scale and is scaled only in y and z.
			column.gameObject.AddComponent<GUISpriteScale> ().scaleX = false;
			gone = new GameObject ("Gone").AddComponent<GUISpriteScale> ();
		});
		// The component is destroyed before its first frame, so the resizes below must leave its
		// scale untouched.
		UnityEngine.Object.Destroy (gone.gameObject);
		Frames (1);
		Vector3 goneScale = gone.transform.localScale;

		// Authored on a 1024x768 screen: 128 px from the right edge and 76.8 px from the top, which scale with the height.
		foreach (int[] size in new[] { new[] { 960, 640 }, new[] { 1280, 720 } })
		{
			Engine.SetScreenSize (size[0], size[1]);
			Frames (1);
			Vector3 at = cam.WorldToScreenPoint (corner.transform.position);
			float heightRatio = size[1] / 768f;
			// For 960x640 the ratio is 640 / 768 ≈ 0.833, so the corner is expected at x ≈ 960 -
			// 106.7 = 853.3 and y = 640 - 64 = 576.
			Assert.Equal (size[0] - 128f * heightRatio, at.x, 2);
			Assert.Equal (size[1] - 76.8f * heightRatio, at.y, 2);
			// The backdrop's 0.5 x scale becomes 2 × 0.5 × aspect, which is 1.5 at 960x640 and
			// about 1.78 at 1280x720, while y goes from 0.5 to 1.
			Assert.Equal (2f * 0.5f * cam.aspect, backdrop.scale.x, 4);
			Assert.Equal (1f, backdrop.scale.y, 4);
			// The column keeps x at 0.5 and has y doubled to 1 and z doubled to 2.
			Assert.Equal (new Vector3 (0.5f, 1f, 2f), column.scale);
		}
		Assert.Equal (goneScale, gone.transform.localScale);
		Assert.Empty (Engine.Exceptions);
	}
}
