// The service jobs: awards and score submission to the page, analytics, saving player data to the backend,
// the debug keys and the typed cheats, driven through the frame loop and input.
using System;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test sets up state through PlayerPrefs, platform or environment, runs frames, and checks
/// external calls, stored prefs, logs or files.
/// </summary>
public class ServiceTests : GameTest
{
	// The models AppManager makes, and the arena controller and GamePlay screen of the MainGame scene, at the given level.
	static GamePlayScreen Arena (ArenaController.ArenaNumber level)
	{
		// Touching AppManager.Instance first makes its models exist before the arena and screen
		// are composed.
		_ = AppManager.Instance;
		GamePlayScreen screen = null;
		Engine.Compose (() =>
		{
			var arena = new GameObject ("Arena").AddComponent<ArenaController> ();
			arena.levelVisualizations = new GameObject[0];
			arena.AnimatedCameraBone = new GameObject ("CameraBone").transform;
			arena.IntroPlayerModel = new GameObject ("IntroPlayer");
			arena.IntroAnimations = new GameObject ("Intro").AddComponent<Animation> ();
			arena.ClearSightTeleporterEffect = arena.gameObject.AddComponent<ParticleSystem> ();
			arena.CurrentLevel = level;
			screen = new GameObject ("GamePlay").AddComponent<GamePlayScreen> ();
		});
		return screen;
	}

	/// <summary>
	/// Adds a new child GameObject under the parent's transform and returns the component T added
	/// to it.
	/// </summary>
	static T Child<T> (Component parent, string name) where T : Component
	{
		var go = new GameObject (name);
		go.transform.parent = parent.transform;
		return go.AddComponent<T> ();
	}

	// The award overlay with its four award sprites and numbers, and the cut scene screen that opens it after a won
	// arena: its stage clips, characters with shadows, sky, worlds, buttons and text.
	static AwardOverlay ComposeAwards ()
	{
		AwardOverlay overlay = new GameObject ("Award").AddComponent<AwardOverlay> ();
		// The award data is loaded from the Awards resource.
		overlay.awardsXML = Resources.Load ("Awards");
		Child<Camera> (overlay, "AwardCamera");
		overlay.background = Child<tk2dSlicedSprite> (overlay, "Back");
		overlay.awards = new tk2dSprite[4];
		overlay.awardGUINumbers = new tk2dTextMesh[4];
		// Four award sprites hang under the background, each with its number text as a child.
		for (int i = 0; i < 4; i++)
		{
			overlay.awards[i] = Child<tk2dSprite> (overlay.background, "Award" + i);
			overlay.awards[i].spriteNames = new[] { "Award", "BlankAward" };
			overlay.awardGUINumbers[i] = Child<tk2dTextMesh> (overlay.awards[i], "Number" + i);
		}

		CutSceneScreen cut = new GameObject ("CutScene").AddComponent<CutSceneScreen> ();
		cut.cutsceneCamera = Child<Camera> (cut, "CutSceneCamera");
		cut.CutSceneAnimation = Child<Animation> (cut, "Stage");
		foreach (string clip in new[] { "CutSceneCameraLight", "CutSceneCharactersLight" })
			cut.CutSceneAnimation.AddClip (AnimationClip.Create (clip, 8f), clip);
		cut.PlayerCutSceneModel = Child<MeshRenderer> (cut, "Hero");
		cut.WiseGuyCutSceneModel = Child<MeshRenderer> (cut, "WiseGuy");
		foreach (Renderer model in new[] { cut.PlayerCutSceneModel, cut.WiseGuyCutSceneModel })
		{
			// The Shadow just added is the model's only child, so GetChild(0) returns it to
			// receive the DropShadowSolid.
			Child<MeshFilter> (model, "Shadow").gameObject.AddComponent<MeshRenderer> ();
			model.transform.GetChild (0).gameObject.AddComponent<DropShadowSolid> ();
		}
		cut.skybox = Child<MeshRenderer> (cut, "Sky").gameObject.AddComponent<SkyBoxCutscenes> ();
		cut.SmokePuff = Engine.CreatePrefab ("SmokePuff").AddComponent<ParticleSystem> ();
		cut.lightWorld = new GameObject ("LightWorld");
		cut.darkWorld = new GameObject ("DarkWorld");
		cut.skipButton = Child<BoxCollider> (cut, "Skip").gameObject.AddComponent<Button> ();
		cut.nextButton = Child<BoxCollider> (cut, "Next").gameObject.AddComponent<Button> ();
		cut.prevButton = Child<BoxCollider> (cut, "Prev").gameObject.AddComponent<Button> ();
		cut.textBox = Child<tk2dTextMesh> (cut, "Text");
		return overlay;
	}

	// Wins Arena 2 of the gameplay scene, with the award overlay and cut scene added, by killing its one enemy for 100.
	static AwardOverlay WinArena2 ()
	{
		// The web player platform is set before the scene loads.
		Application.platform = RuntimePlatform.WindowsWebPlayer;
		ArenaScene scene = ArenaScene.Load (ArenaController.ArenaNumber.Arena2);
		scene.AddShot (ArenaController.ArenaNumber.Arena2, MobDirector.EnemyType.StrongHorn, 1, true);
		AwardOverlay overlay = null;
		Engine.Compose (() => overlay = ComposeAwards ());
		scene.Play ();
		Seconds (4f);
		// Three hits on the first active StrongHorn kill it, and the 9.5 s wait lets the win reach
		// the cut scene and the awards.
		for (int i = 0; i < 3; i++) scene.Hit (scene.Active (MobDirector.EnemyType.StrongHorn)[0]);
		Seconds (9.5f);
		return overlay;
	}

	[Fact]
	public void J23_WinWithAwardsShowsThemAndHandsTheTotalsToThePage ()
	{
		AwardOverlay overlay = WinArena2 ();
		Assert.True (overlay.GetComponentInChildren<Camera> ().enabled);
		// A first win shows all four awards, each numbered 2, submits one call with a score of 100
		// and the four 2s, and stores the same values comma separated.
		Assert.All (overlay.awardGUINumbers, n => Assert.Equal ("2", n.text));
		Assert.All (overlay.awards, a => Assert.True (a.gameObject.active && a.transform.localScale == Vector3.one));
		Assert.Equal (new[] { "SubmitScores(100, 2, 2, 2, 2)" }, Application.externalCalls.Where (c => c.StartsWith ("Submit")));
		Assert.Equal ("100,2,2,2,2", PlayerPrefs.GetString ("TOTAL_SCORES"));
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void ImprovedBestOfAnAwardedArenaIsResubmittedWithoutShowingTheAwardsAgain ()
	{
		// Arena2 already awarded with a best of 40 and totals of 250: the new 100 makes the total
		// 250 - 40 + 100 = 310, the counts stay at 3 and the overlay's camera stays off.
		PlayerPrefs.SetInt ("Arena2", 1);
		PlayerPrefs.SetInt ("HIGH_SCORE_LEVEL_ARENA2", 40);
		PlayerPrefs.SetString ("TOTAL_SCORES", "250,3,3,3,3");
		AwardOverlay overlay = WinArena2 ();
		Assert.False (overlay.GetComponentInChildren<Camera> ().enabled);
		Assert.Equal (new[] { "SubmitScores(310, 3, 3, 3, 3)" }, Application.externalCalls.Where (c => c.StartsWith ("Submit")));
		Assert.Equal ("310,3,3,3,3", PlayerPrefs.GetString ("TOTAL_SCORES"));
		Assert.Equal (100, PlayerPrefs.GetInt ("HIGH_SCORE_LEVEL_ARENA2"));
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void J24_LevelStartAndDeathReachTheTrackerWithTheirValues ()
	{
		// Starting GamePlay in Arena2 on the web player logs the level start through
		// GoogleAnalyticsPlugin and an external call that carries the level number 2.
		Application.platform = RuntimePlatform.WindowsWebPlayer;
		Arena (ArenaController.ArenaNumber.Arena2);
		Frames (1);
		Messenger<ScreenMessage, ScreenName>.postMessage (ScreenMessage.Request, ScreenName.GamePlay);
		Seconds (3.1f);
		Assert.Contains ("GoogleLog(game level starts levelNumber 2)", GoogleAnalyticsPlugin.calls);
		Assert.Contains (Application.externalCalls, c => c.Contains ("//webstat.tracker.example/b/ss/") && c.Contains ("&c30=game%20level%20starts_obtalin_2&"));

		// The death is posted later, and the game-over call must then be the last one on both
		// channels.
		Seconds (3.5f);
		Messenger<HighLevelEvents, BaseUnit>.postMessage (HighLevelEvents.OnPlayerDied, null);
		Assert.Equal ("GoogleLog(game over levelNumber 2)", GoogleAnalyticsPlugin.calls.Last ());
		Assert.Contains ("&pageName=game%20over&", Application.externalCalls.Last ());
		Assert.Contains ("event6%3D3%3B", Application.externalCalls.Last ());
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void J25_SaveReachesTheBackendWithTheIdAndSignature ()
	{
		var backend = new GameBackendStub ();
		// The previous server address is kept and restored in finally, so a failed save does not
		// leak the stub's address into later tests.
		string before = Environment.GetEnvironmentVariable ("GAME_SERVER_URL");
		backend.Start ();
		try
		{
			Environment.SetEnvironmentVariable ("GAME_SERVER_URL", backend.URL);
			AppManager.Instance.GetComponent<NetworkModel> ().Save ();
			// Polls for up to 500 frames with 10 ms sleeps, roughly 5 s, stopping as soon as a
			// form arrives.
			for (int i = 0; i < 500 && backend.forms.Count == 0; i++) { Frames (1); Thread.Sleep (10); }
		}
		finally
		{
			backend.Stop ();
			Environment.SetEnvironmentVariable ("GAME_SERVER_URL", before);
		}
		// Single requires exactly one saved form.
		var form = backend.forms.Single ();
		Assert.Equal ("123456478945646", form["facebook_id"]);
		Assert.Equal ("0f6c3ac366eed4a851339b6a55fb54c4", form["signature"]);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void J26_DebugKeysCaptureToggleAndReport ()
	{
		// The old screenshot is deleted first, so its existence after the S key proves a new
		// capture.
		string shot = Application.persistentDataPath + "/ObtaLinScreenShot0.png";
		File.Delete (shot);
		FPSDisplay fps = null;
		Engine.Compose (() =>
		{
			var debug = new GameObject ("Debug");
			debug.AddComponent<ApplicationMain> ();
			debug.AddComponent<GarbageCollectionForcer> ();
			fps = FPS ();
			new GameObject ("Crate").AddComponent<BoxCollider> ();
			new GameObject ("Ball").AddComponent<Rigidbody> ().gameObject.AddComponent<SphereCollider> ();
		});
		Engine.PressKey (KeyCode.S);
		Frames (2);
		Assert.True (File.Exists (shot));
		File.Delete (shot);

		// The readout starts hidden; F shows it with its camera, and its text starts with the FPS
		// prefix.
		Assert.False (fps.renderer.enabled);
		Engine.PressKey (KeyCode.F);
		Frames (2);
		Assert.True (fps.renderer.enabled && fps.GetComponentInChildren<Camera> ().enabled);
		Assert.StartsWith ("FPS: ", fps.GetComponent<tk2dTextMesh> ().text);

		// C reports colliders without a rigidbody, so only the Crate is named; the Ball has one.
		Engine.PressKey (KeyCode.C);
		Frames (2);
		Assert.Equal (new[] { "Crate collider doesn't have rigidbody Debug" }, Debug.lines.Where (l => l.Contains ("rigidbody")));

		// On Android a readout that starts off keeps no average, so it leaves the resolution alone.
		Application.platform = RuntimePlatform.Android;
		Engine.Compose (() => FPS ());
		Seconds (3f);
		// The screen width stays at 960 after 3 s.
		Assert.Equal (960, Screen.width);
		Assert.Empty (Engine.Exceptions);
	}

	/// <summary>
	/// A readout with a MeshRenderer, a text mesh and a child camera.
	/// </summary>
	static FPSDisplay FPS ()
	{
		FPSDisplay fps = new GameObject ("FPS").AddComponent<FPSDisplay> ();
		fps.gameObject.AddComponent<MeshRenderer> ();
		fps.gameObject.AddComponent<tk2dTextMesh> ();
		new GameObject ("FPSCamera").AddComponent<Camera> ().transform.parent = fps.transform;
		return fps;
	}

	[Fact]
	public void J27_TypedWinAndLoseCheatsEndTheArena ()
	{
		Arena (ArenaController.ArenaNumber.Arena2);
		CutSceneStyles? cutScene = null;
		Messenger<HighLevelEvents, CutSceneStyles>.addListener (HighLevelEvents.OnBeginCutScene, style => cutScene = style);
		Frames (1);

		// Typing win moves the story level from Arena2 to Arena3 and starts the WonLastLevel cut
		// scene; typing lose then starts LostLevel.
		Engine.Type ("win");
		Seconds (1f);
		Assert.Equal (ArenaController.ArenaNumber.Arena3, ProgressModel.Instance.GetStoryLevel ());
		Assert.Equal (CutSceneStyles.WonLastLevel, cutScene);

		Engine.Type ("lose");
		Frames (2);
		Assert.Equal (CutSceneStyles.LostLevel, cutScene);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void CheatsAreOffInTheWebPlayer ()
	{
		// On the web player, typing lose starts no cut scene at all.
		Application.platform = RuntimePlatform.WindowsWebPlayer;
		Arena (ArenaController.ArenaNumber.Arena2);
		bool cutScene = false;
		Messenger<HighLevelEvents, CutSceneStyles>.addListener (HighLevelEvents.OnBeginCutScene, style => cutScene = true);
		Frames (1);
		Engine.Type ("lose");
		Frames (2);
		Assert.False (cutScene);
		Assert.Empty (Engine.Exceptions);
	}
}
