// The menu part of the MainGame scene as the scene holds it: the splash, fade, title, story, restart, options, help and
// pause overlays, the MenuWorld screen with its UI, the arena controller and the sound effects. Each overlay or screen
// stands in its own column of the world with its own GUI camera and InputManager, so a click reaches only its buttons.
using System.Collections.Generic;
using UnityEngine;

class MenuScene
{
	public TitleMenuOverlay title;
	public StoryMenuOverlay story;
	public DoYouWantToRestart restart;
	public OptionsMenuOverlay options;
	public HowToPlayMenuOverlay help;
	public PauseOverlay pause;
	public MenuWorldScreen world;
	public MenuWorldUI ui;
	public readonly List<ScreenName> entered = new List<ScreenName> ();
	int columns;

	// Starts the game from its first scene with the menu in MainGame and runs until the splash has led to the title menu.
	public static MenuScene Start ()
	{
		var menu = new MenuScene ();
		Messenger<ScreenMessage, ScreenName>.addListener (ScreenMessage.Enter, menu.entered.Add);
		Engine.RegisterScene ("MainGame", menu.Build);
		StartupTests.LoadFirstScene ();
		Engine.RunFor (4f);
		return menu;
	}

	void Build ()
	{
		var main = new GameObject ("MainGame");
		main.AddComponent<SoundEffects> ();
		main.AddComponent<MainGameScene> ().prefabEnemies = new BaseUnit[0];

		var arena = new GameObject ("Arena").AddComponent<ArenaController> ();
		arena.levelVisualizations = new GameObject[0];
		arena.AnimatedCameraBone = new GameObject ("CameraBone").transform;
		arena.IntroPlayerModel = new GameObject ("IntroPlayer");
		arena.ClearSightTeleporterEffect = new GameObject ("Teleporter").AddComponent<ParticleSystem> ();

		GameObject splash = Panel ("Splash");
		splash.AddComponent<SplashScreenOverlay> ();
		splash.AddComponent<Animation> ().clip = AnimationClip.Create ("Splash", 1f);

		GameObject fade = Panel ("Fade");
		fade.AddComponent<FadeOverlay> ().fill = fade.AddComponent<tk2dSprite> ();

		title = Title (Panel ("Title"));

		GameObject s = Panel ("Story");
		story = s.AddComponent<StoryMenuOverlay> ();
		story.continueButton = Button<SpriteButton> (s, -0.6f, -0.3f);
		story.restartButton = Button<SpriteButton> (s, 0f, -0.3f);
		story.backButton = Button<SpriteButton> (s, 0.6f, -0.3f);
		story.levelText = Part (s, 0f, 0.8f).AddComponent<tk2dTextMesh> ();
		story.arena1Button = ArenaButton (s, -0.6f, ArenaController.ArenaNumber.Arena1);
		story.arena3Button = ArenaButton (s, 0.6f, ArenaController.ArenaNumber.Arena3);

		GameObject r = Panel ("Restart");
		restart = r.AddComponent<DoYouWantToRestart> ();
		restart.BackgroundFade = Part (r, 0f, 0f).AddComponent<MeshRenderer> ();
		restart.Continue = Button<Button> (r, -0.5f, -0.5f);
		restart.Back = Button<Button> (r, 0.5f, -0.5f);

		GameObject o = Panel ("Options");
		options = o.AddComponent<OptionsMenuOverlay> ();
		options.BackgroundFade = Part (o, 0f, 0f).AddComponent<MeshRenderer> ();
		options.resetDataButton = Button<SpriteButton> (o, 0f, 0f);
		options.backButton = Button<SpriteButton> (o, 0.6f, -0.7f);
		options.TextBlurb = Part (o, 0f, 0.6f).transform;

		GameObject h = Panel ("Help");
		help = h.AddComponent<HowToPlayMenuOverlay> ();
		help.BackgroundFade = Part (h, 0f, 0f).AddComponent<MeshRenderer> ();
		help.scroller = Button<ScrollingButton> (h, -0.5f, 0f);
		float top = 0f;
		foreach (HelpPageType page in new[] { HelpPageType.Movement, HelpPageType.Attacks, HelpPageType.Powers })
		{
			GameObject p = Part (help.scroller.gameObject, 0f, top -= 2f);
			p.AddComponent<MeshRenderer> ();
			p.AddComponent<HelpSubPage> ().helpPageType = page;
		}
		help.backButton = Button<Button> (h, 1.2f, -0.8f);
		help.helpMovesButton = Button<Button> (h, 1.2f, 0.6f);
		help.helpAttacksButton = Button<Button> (h, 1.2f, 0.3f);
		help.helpPowersButton = Button<Button> (h, 1.2f, 0f);
		help.scrollUpButton = Button<Button> (h, 0.8f, 0.6f);
		help.scrollDownButton = Button<Button> (h, 0.8f, -0.6f);

		GameObject q = Panel ("Pause");
		pause = q.AddComponent<PauseOverlay> ();
		pause.ignoreTimeScale = true;
		pause.BackgroundFade = Part (q, 0f, 0f).AddComponent<MeshRenderer> ();
		pause.topBox = Part (q, 0f, 0.7f).transform;
		pause.adviceText = Part (q, 0f, 0.4f).AddComponent<tk2dTextMesh> ();
		pause.continueButton = Button<Button> (q, -0.9f, -0.5f);
		pause.helpButton = Button<Button> (q, -0.3f, -0.5f);
		pause.muteButton = Button<Button> (q, 0.3f, -0.5f);
		pause.quitButton = Button<Button> (q, 0.9f, -0.5f);

		GameObject w = Panel ("MenuWorld");
		world = w.AddComponent<MenuWorldScreen> ();
		world.screenCamera = Part (w, 0f, 10f, -40f).AddComponent<Camera> ().transform;
		world.titleCameraPosition = Part (w, 5f, 2f, -8f).transform;
		world.titleCameraTarget = w.transform;
		world.storyCameraPosition = Part (w, -5f, 2f, -8f).transform;
		world.storyCameraTarget = w.transform;
		world.helpCameraPosition = Part (w, 0f, 6f, -6f).transform;
		world.helpCameraTarget = w.transform;
		ui = world.ui = Part (w, 0f, 0f).AddComponent<MenuWorldUI> ();
		ui.logo = Part (ui.gameObject, 0f, 0.8f).AddComponent<Animation> ();
		ui.OptionsButton = Button<Button> (ui.gameObject, 1.2f, -0.8f);
		ui.HelpButton = Button<Button> (ui.gameObject, 0.8f, -0.8f);
	}

	// A root object in a column of its own, with an orthographic GUI camera (size 1) and its InputManager.
	GameObject Panel (string name)
	{
		var root = new GameObject (name);
		root.transform.position = new Vector3 (20f * columns++, 0f, 0f);
		Camera cam = Part (root, 0f, 0f, -10f).AddComponent<Camera> ();
		cam.orthographic = true;
		cam.orthographicSize = 1f;
		cam.gameObject.AddComponent<InputManager> ().inputLayerMask = -1;
		return root;
	}

	static GameObject Part (GameObject parent, float x, float y, float z = 0f)
	{
		var go = new GameObject (parent.name + "Part");
		go.transform.parent = parent.transform;
		go.transform.localPosition = new Vector3 (x, y, z);
		return go;
	}

	static T Button<T> (GameObject parent, float x, float y) where T : Button
	{
		GameObject go = Part (parent, x, y);
		go.AddComponent<BoxCollider> ().size = new Vector3 (0.3f, 0.2f, 0.1f);
		go.AddComponent<MeshRenderer> ();
		go.AddComponent<tk2dSprite> ();
		return go.AddComponent<T> ();
	}

	// The title menu overlay on panel t, with its story, survival, locked-survival and store buttons.
	internal static TitleMenuOverlay Title (GameObject t)
	{
		TitleMenuOverlay title = t.AddComponent<TitleMenuOverlay> ();
		title.storyButton = Button<SpriteButton> (t, -0.6f, 0.3f);
		title.survivalButton = Button<SpriteButton> (t, 0.6f, 0.3f);
		title.survivalModeLocked = Button<SpriteButton> (t, 0.6f, -0.1f);
		title.androidButton = Button<SpriteButton> (t, -0.6f, -0.7f);
		title.appleButton = Button<SpriteButton> (t, 0.6f, -0.7f);
		return title;
	}

	static LoadArenaButton ArenaButton (GameObject parent, float x, ArenaController.ArenaNumber arena)
	{
		LoadArenaButton b = Button<LoadArenaButton> (parent, x, 0.3f);
		b.arena = arena;
		b.levelName = Part (b.gameObject, 0f, 0.05f).AddComponent<tk2dTextMesh> ();
		b.bestScore = Part (b.gameObject, 0f, -0.05f).AddComponent<tk2dTextMesh> ();
		return b;
	}

	// The player as the MainGame scene holds it, for the checks TryPause makes.
	public static Player AddPlayer ()
	{
		Player player = null;
		Engine.Compose (() =>
		{
			var go = new GameObject ("Player");
			go.AddComponent<Rigidbody> ();
			go.AddComponent<Health> ();
			player = go.AddComponent<Player> ();
			player.Model = Part (go, 0f, 0f);
			player.Model.AddComponent<MeshRenderer> ();
			player.RhinoStateModel = Part (go, 0f, 0f).AddComponent<MeshRenderer> ();
			player.MoveSmokeEffect = go.AddComponent<ParticleSystem> ();
			GameObject shadow = Part (go, 0f, 0f);
			shadow.AddComponent<MeshFilter> ();
			shadow.AddComponent<MeshRenderer> ();
			shadow.AddComponent<DropShadowSolid> ();
		});
		return player;
	}

	// An overlay or screen is open while its cameras are on.
	public static bool IsOpen (Component overlay) { return overlay.GetComponentInChildren<Camera> ().enabled; }

	// A real click at the button's screen point through the camera of its overlay or screen.
	public static void Tap (Component button)
	{
		Camera cam = button.transform.root.GetComponentInChildren<Camera> ();
		Engine.Click (cam.WorldToScreenPoint (button.transform.position));
		Engine.Step (2);
	}
}
