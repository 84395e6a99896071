// The gameplay part of the MainGame scene as the scene holds it: MainGameScene with one prefab of each enemy type, the
// sound effects, the input central, the GamePlay screen with its camera (an InputManager on it) and HUD (popups, hearts,
// score, combo, tutorial box), the intro UI, the arena controller with a world and floor per level, the mob director
// with a wave per level and a spawn box, and the player with her health, moves, flocks and detectors. Prefabs are made
// with Engine.CreatePrefab; waves start empty: a test adds its shots before Play().
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Harness that builds the MainGame gameplay objects in code and drives them through clicks, keys
/// and frame steps. Call Load first, because Build is what sets every field, wave and enemy prefab
/// that AddShot, Hit, Click, Active and the popup readers use.
/// </summary>
class ArenaScene
{
	public const float IntroLength = 6f; // the arena intro clip: the player drops in within it
	/// <summary>
	/// Looked up by name once, when the class is first used. The same index is the layer of every
	/// floor and enemy button, and the only bit set in the InputManager's mask (1 &lt;&lt;
	/// InputLayer), so the mask and the clickable objects always agree.
	/// </summary>
	public static readonly int InputLayer = LayerMask.NameToLayer ("Input");

	/// <summary>
	/// These references stay null until Build runs inside Load.
	/// </summary>
	public GamePlayScreen screen;
	public GamePlayCamera cam;
	public GamePlayUI ui;
	public TutorialBox tutorial;
	public HeartBar hearts;
	public tk2dTextMesh scoreText, chainText;
	public IntroUI intro;
	public tk2dTextMesh bestSurvivalText;
	public ArenaController arena;
	public SpawnBox spawnBox;
	public VerminEmergeMove emerge;
	public Player player;
	/// <summary>
	/// Holds one wave per level, from TutorialLevel through EndlessModeLevel, filled by BuildMobs.
	/// AddShot indexes this dictionary, so a level with no entry throws KeyNotFoundException.
	/// </summary>
	public readonly Dictionary<ArenaController.ArenaNumber, Wave> waves = new Dictionary<ArenaController.ArenaNumber, Wave> ();
	/// <summary>
	/// Holds the unit component of each type's prefab, set by Enemy&lt;T&gt;. BuildMobs registers
	/// each of the seven types once; a second registration of a type would replace the first.
	/// </summary>
	public readonly Dictionary<MobDirector.EnemyType, BaseUnit> enemies = new Dictionary<MobDirector.EnemyType, BaseUnit> ();

	// Loads MainGame with this composition and picks the level, as the story menu does before the GamePlay screen.
	public static ArenaScene Load (ArenaController.ArenaNumber level)
	{
		var scene = new ArenaScene ();
		Random.seed = 7; // the same spawn points and turns each run
		MobDirector.allActiveEnemies.Clear (); // statics a fresh run starts without
		MobDirector.activeEnemiesByType.Clear ();
		// Build is registered under the scene name before the load, so loading MainGame composes
		// this instance's objects and fills its fields.
		Engine.RegisterScene ("MainGame", scene.Build);
		Engine.LoadScene ("MainGame");
		// One frame is stepped after the load. arena is only set once Build has run, so GotoLevel
		// must come after the load.
		Engine.Step ();
		scene.arena.GotoLevel (level);
		return scene;
	}

	// The GamePlay screen is asked for, as a cut scene's end does, and the arena intro runs until gameplay starts.
	public void Play ()
	{
		// The request goes through Messenger, as any other caller's would, rather than calling the
		// screen directly.
		Messenger<ScreenMessage, ScreenName>.postMessage (ScreenMessage.Request, ScreenName.GamePlay);
		// Runs the 6 s intro clip plus a 0.2 s margin, so gameplay has started by the time Play
		// returns.
		Engine.RunFor (IntroLength + 0.2f);
	}

	public void AddShot (ArenaController.ArenaNumber level, MobDirector.EnemyType type, int count, bool holdUp)
	{
		// Shots are appended, so they run in the order added. Each shot puts count copies of the
		// type's prefab into the single spawn box. holdUp sets HoldUpNextWave.
		waves[level].shotStack.Add (new Wave.EnemyShot { SpawnTarget = spawnBox, prefabToSpawn = enemies[type].gameObject, numberToSpawn = count, HoldUpNextWave = holdUp });
	}

	// A click on the enemy's button, which follows its body (the model bounces and lunges).
	public void Hit (BaseUnit unit)
	{
		// Aims half a unit above the root, where Enemy<T> places the Button child. The click
		// therefore lands on the button's radius-1 sphere even while the model moves.
		Click (unit.transform.position + Vector3.up * 0.5f);
	}

	public Vector2 ScreenPoint (Vector3 world)
	{
		// Projects through the GamePlayCamera's own Camera component. Depth (z) is dropped, so the
		// returned point only says where on screen, not how far.
		Vector3 p = cam.camera.WorldToScreenPoint (world);
		return new Vector2 (p.x, p.y);
	}

	public void Click (Vector3 world, int button = 0)
	{
		// Button 0 is a left click; the right-click test passes 1. Two frames are stepped
		// afterwards, so callers see the click's result without stepping themselves.
		Engine.Click (ScreenPoint (world), button);
		Engine.Step (2);
	}

	public List<BaseUnit> Active (MobDirector.EnemyType type)
	{
		var list = new List<BaseUnit> ();
		// Scans every BaseUnit found in the scene and filters by GetEnemyType. The tests' counts
		// (two after a two-enemy shot, none before spawning) depend on the registered prefabs not
		// being returned here.
		foreach (BaseUnit unit in Object.FindObjectsOfType (typeof (BaseUnit))) if (unit.GetEnemyType () == type) list.Add (unit);
		return list;
	}

	// The popup texts shown while the game runs on for the given time.
	public List<string> PopupsDuring (float seconds)
	{
		var seen = new List<string> ();
		// Steps until frame * FrameTime reaches seconds, which is seconds / FrameTime frames
		// rounded up. A zero or negative time steps no frames and returns an empty list.
		for (int frame = 0; frame * Engine.FrameTime < seconds; frame++)
		{
			Engine.Step ();
			// Texts are kept in first-seen order without duplicates. A popup that stays up for
			// many frames is listed once, and so is the same text shown twice.
			foreach (string text in Popups ()) if (!seen.Contains (text)) seen.Add (text);
		}
		return seen;
	}

	public List<string> Popups ()
	{
		var texts = new List<string> ();
		// Reads the first text mesh under each popup; Popup() gives every popup prefab exactly one
		// Text child. A popup without one would make GetComponentInChildren return null, and
		// reading .text would then throw.
		foreach (PopupText popup in Object.FindObjectsOfType (typeof (PopupText))) texts.Add (popup.GetComponentInChildren<tk2dTextMesh> ().text);
		return texts;
	}

	void Build ()
	{
		GameObject s = new GameObject ("SoundEffects");
		// Gives the scene a single 0.2 s clip as the chain sound.
		s.AddComponent<SoundEffects> ().PlayerAddedToChain = new[] { AudioClip.Create ("Chain", 0.2f) };
		new GameObject ("InputCentral").AddComponent<InputCentral> ();
		BuildPlayer ();
		BuildScreen ();
		BuildArena ();
		BuildMobs ();
		// MainGameScene is made last because its prefab list is copied from enemies, which only
		// BuildMobs fills.
		new GameObject ("MainGame").AddComponent<MainGameScene> ().prefabEnemies = new List<BaseUnit> (enemies.Values).ToArray ();
	}

	void BuildPlayer ()
	{
		GameObject p = new GameObject ("Player");
		p.AddComponent<Rigidbody> ();
		// The body collider is centred half a unit up, the same height as the model and the
		// enemies' colliders.
		p.AddComponent<SphereCollider> ().center = Vector3.up * 0.5f;
		p.AddComponent<Frozen> ().iceCube = Part (p, "IceCube").AddComponent<MeshRenderer> ();
		p.AddComponent<ScoreSystem> ();
		p.AddComponent<AbilityUnlocks> ();
		// Seven flock prefabs, one per Flock subclass, each built by Flock<T> with three slots.
		p.AddComponent<FlockManager> ().flockPrefabs = new List<Flock> { Flock<StrongHornFlock> (), Flock<FearLineFlock> (), Flock<VerminFlock> (), Flock<IceApeFlock> (), Flock<HowlerFlock> (), Flock<DummyFlock> (), Flock<TiggerFlock> () };
		// A curve with a single key at (0, 1), so it evaluates to 1 for any chain length.
		p.AddComponent<AIAttackManager> ().CounterAttackVsChain = new AnimationCurve (new Keyframe (0f, 1f));
		p.AddComponent<ClearSightAwards> ();
		PlayerHealth health = p.AddComponent<PlayerHealth> ();
		// Three hearts: the death test expects the hearts to read 2, 1, 0 after three strikes.
		health.StartHealth = 3;
		health.StartRechargingAfter = 5f;
		health.KnockBackPrefab = Prefab<KnockBackMove> ("KnockBack");
		health.DeathKnockBackPrefab = Prefab<DeathMove> ("DeathKnockBack");
		DashGesture dash = p.AddComponent<DashGesture> ();
		dash.dashPrefab = Dash<DashTarget> ();
		dash.rhinoDashPrefab = Dash<RhinoDashTarget> ();
		player = p.AddComponent<Player> ();
		player.Model = Model (p);
		player.hurtFlash = p.AddComponent<FlashModel> ();
		player.telegraphAttackFlash = p.AddComponent<FlashModel> ();
		player.RhinoStateModel = Part (p, "Rhino").AddComponent<MeshRenderer> ();
		player.MonkeyStateModel = Part (p, "Monkey").AddComponent<MeshRenderer> ();
		player.MoveSmokeEffect = Part (p, "Dust").AddComponent<ParticleSystem> ();
		player.SmokePuff = Engine.CreatePrefab ("SmokePuff").AddComponent<ParticleSystem> ();
		player.LandPuff = Engine.CreatePrefab ("LandPuff").AddComponent<ParticleSystem> ();
		// Falls linearly from 1 at a combo of 0 to 0.5 at 10. For example, a combo of 5 evaluates
		// to 0.75.
		player.comboDiminsihingReturnsCurve = AnimationCurve.Linear (0f, 1f, 10f, 0.5f);
		GameObject shadow = Part (p, "Shadow");
		shadow.AddComponent<MeshFilter> ();
		shadow.AddComponent<MeshRenderer> ();
		shadow.AddComponent<DropShadowSolid> ();
		// Two nested spheres centred one unit up: radius 4 reports close enemies, and radius 6
		// reports enemies in range.
		Detector (p, 4f, "OnEnemyCloseEnter", "OnEnemyCloseExit");
		Detector (p, 6f, "OnEnemyEnter", "OnEnemyExit");
	}

	void BuildScreen ()
	{
		GameObject s = new GameObject ("GamePlay");
		screen = s.AddComponent<GamePlayScreen> ();
		GameObject c = Part (s, "GamePlayCamera", new Vector3 (0f, 12f, -12f));
		// The camera sits at (0, 12, -12), and LookRotation(-position) points it at the world
		// origin, 45 degrees downward.
		c.transform.rotation = Quaternion.LookRotation (-c.transform.position);
		// The mask has only the input-layer bit set.
		c.AddComponent<InputManager> ().inputLayerMask = 1 << InputLayer;
		cam = c.AddComponent<GamePlayCamera> ();
		// A root object (null parent) placed at the camera's start, so its local position equals
		// the world point (0, 12, -12).
		cam.TargetGameplayPos = Part (null, "CameraTarget", c.transform.position).transform;
		cam.charactersCamera = Part (c, "CharactersCamera").AddComponent<Camera> ();
		cam.betweenBackdropAndCharactersCamera = Part (c, "BackdropCamera").AddComponent<Camera> ();

		GameObject u = Part (s, "GamePlayUI");
		GameObject t = Part (u, "Tutorial");
		tutorial = t.AddComponent<TutorialBox> ();
		tutorial.text = Part (t, "Text").AddComponent<tk2dTextMesh> ();
		// Three tick sprites, each a separate child named Tick.
		tutorial.ticks = new[] { Part (t, "Tick").AddComponent<tk2dSprite> (), Part (t, "Tick").AddComponent<tk2dSprite> (), Part (t, "Tick").AddComponent<tk2dSprite> () };
		tutorial.character = Part (t, "Character").transform;
		ui = u.AddComponent<GamePlayUI> ();
		ui.tutorialBox = tutorial;
		ui.popUpPrefab = Popup ("Popup");
		ui.popUpPrefabSmall = Popup ("PopupSmall");
		ui.popUpPrefabSmallBackground = Popup ("PopupBackground");
		ui.popUpPrefabClearSightBonus = Popup ("PopupClearSight");
		ui.timeFreezeBackDrop = Part (u, "TimeFreeze").AddComponent<MeshRenderer> ();
		ui.pause = Part (u, "Pause").transform;

		GameObject h = Part (u, "Hearts");
		hearts = h.AddComponent<HeartBar> ();
		hearts.bar = Part (h, "Bar").transform;
		// The death test reads bar's local y and expects it to reach 0 once all hearts are gone.
		hearts.barMax = 1f;
		// The emitter is kept only as a child; no field points to it.
		Part (Part (h, "heart_fill_mask"), "ParticlesEmitter").AddComponent<ParticleSystem> ();
		ui.heart = h.transform;

		GameObject sc = Part (u, "Score");
		scoreText = sc.AddComponent<tk2dTextMesh> ();
		sc.AddComponent<ScoreText> ().childText = Part (sc, "Digits").AddComponent<tk2dTextMesh> ();
		ui.score = sc.transform;

		GameObject ch = Part (u, "Chain");
		ch.AddComponent<AbilityBar> ().MaskObject = Part (ch, "Mask");
		ChainText chain = ch.AddComponent<ChainText> ();
		// One text mesh serves both as ChainText's child text and as the scene's chainText, which
		// the combo tests read.
		chain._textChild = chainText = Part (ch, "Count").AddComponent<tk2dTextMesh> ();
		GameObject title = Part (ch, "Title");
		title.AddComponent<tk2dTextMesh> ();
		title.AddComponent<ChainTextText> ();
		ui.chain = ch.transform;

		GameObject i = new GameObject ("IntroUI");
		Animation anim = i.AddComponent<Animation> ();
		intro = i.AddComponent<IntroUI> ();
		intro.ArenaIntroUIAnim = Clip (anim, "ArenaIntroUI", 3f);
		intro.ArenaWinOutroUIAnim = Clip (anim, "ArenaWinUI", 3f);
		intro.ArenaLoseOutroUIAnim = Clip (anim, "ArenaLoseUI", 3f);
		intro.EndlessLoseOutroUIAnim = Clip (anim, "EndlessLoseUI", 3f);
		intro.LetterBoxAnim = Clip (anim, "LetterBox", 1f);
		intro.topText = Part (i, "Top").AddComponent<tk2dTextMesh> ();
		intro.bottomText = Part (i, "Bottom").AddComponent<tk2dTextMesh> ();
		Part (i, "Bars").AddComponent<MeshRenderer> ();

		GameObject o = new GameObject ("EndlessModeScore");
		o.AddComponent<EndlessModeScoreOverlay> ();
		Part (o, "Camera").AddComponent<Camera> ();
		GameObject best = Part (o, "BestScore");
		// The endless test reads this mesh and expects the kept best, shown with a thousands
		// separator ("5,000").
		bestSurvivalText = best.AddComponent<tk2dTextMesh> ();
		best.AddComponent<BestScoreUI> ().PersonalBest = Part (best, "PersonalBest").transform;
	}

	void BuildArena ()
	{
		GameObject a = new GameObject ("Arena");
		MovementTarget walk = Prefab<MovementTarget> ("MoveMarker");
		// One walk marker and one emerge marker prefab are shared by every floor. The emerge
		// marker also carries a damage payload and a radius-12 detector.
		emerge = Prefab<VerminEmergeMove> ("EmergeMarker");
		emerge.gameObject.AddComponent<DamagePayload> ();
		Detector (emerge.gameObject, 12f, "OnEnemyEnter", "OnEnemyExit"); // the shock wave
		// The array index equals the level's value, so there is one world for every level whose
		// value lies between 0 and EndlessModeLevel.
		var worlds = new GameObject[(int)ArenaController.ArenaNumber.EndlessModeLevel + 1];
		for (int level = 0; level < worlds.Length; level++)
		{
			worlds[level] = Part (a, "World" + level);
			worlds[level].AddComponent<ArenaSettings> ().arenaBeautyCamera = worlds[level].transform;
			// The floor box is 1 unit tall and centred at y = -0.5, so its top face lies at y = 0,
			// where the walk and dash tests measure the player. It is a 60 by 60 trigger on the
			// input layer.
			GameObject floor = Part (worlds[level], "Floor", Vector3.down * 0.5f);
			floor.layer = InputLayer;
			BoxCollider box = floor.AddComponent<BoxCollider> ();
			box.size = new Vector3 (60f, 1f, 60f);
			box.isTrigger = true;
			FloorButton button = floor.AddComponent<FloorButton> ();
			button.MoveMarker = walk;
			button.EmergeMarker = emerge;
		}
		arena = a.AddComponent<ArenaController> ();
		arena.levelVisualizations = worlds;
		arena.IntroAnimations = Part (a, "IntroAnimations").AddComponent<Animation> ();
		// Clip names are the level's enum name plus "_Intro", for example "Arena1_Intro". Each
		// clip is IntroLength long.
		for (int level = 0; level < worlds.Length; level++) Clip (arena.IntroAnimations, (ArenaController.ArenaNumber)level + "_Intro", IntroLength);
		// Only Arena1 has outro clips.
		Clip (arena.IntroAnimations, "Arena1_Outro_Win", 3f);
		Clip (arena.IntroAnimations, "Arena1_Outro_Lose", 3f);
		arena.ClearSightTeleporterEffect = Part (a, "Teleporter").AddComponent<ParticleSystem> ();
		arena.AnimatedCameraBone = Part (a, "CameraBone").transform;
		arena.IntroPlayerModel = Part (a, "IntroPlayer");
	}

	void BuildMobs ()
	{
		GameObject m = new GameObject ("MobDirector");
		m.AddComponent<MobDirector> ();
		// Steps through the enum with ++ from TutorialLevel to EndlessModeLevel. Each child is
		// named after its level, for example "Arena1Wave", and no wave unlocks a style.
		for (var level = ArenaController.ArenaNumber.TutorialLevel; level <= ArenaController.ArenaNumber.EndlessModeLevel; level++)
		{
			Wave wave = Part (m, level + "Wave").AddComponent<Wave> ();
			wave.Level = level;
			wave.styleToUnlock = StylesUnlocks.None;
			waves[level] = wave;
		}
		// A single root spawn box 8 units forward of the origin, shared by every shot that AddShot
		// makes.
		GameObject box = Part (null, "SpawnBox", new Vector3 (0f, 0f, 8f));
		box.AddComponent<BoxCollider> ().isTrigger = true;
		spawnBox = box.AddComponent<SpawnBox> ();

		AttackToken token = Prefab<AttackToken> ("AttackToken");
		// One attack token, shared by all enemy types, carries two combo punch prefabs.
		token.comboPunches = new AttackTarget[] { Punch<AttackTarget1> (), Punch<AttackTarget2> () };
		ClearSightAvaillabilityIcon icon = Prefab<ClearSightAvaillabilityIcon> ("ClearSightIcon");
		icon.coin = Part (icon.gameObject, "Coin").AddComponent<MeshRenderer> ();
		icon.outline = Part (icon.gameObject, "Outline").AddComponent<MeshRenderer> ();
		// All seven types share the same attack token and the same clear-sight icon prefab.
		Enemy<StrongHorn> (MobDirector.EnemyType.StrongHorn, token, icon);
		Enemy<FearLine> (MobDirector.EnemyType.FearLine, token, icon);
		Enemy<Vermin> (MobDirector.EnemyType.Vermin, token, icon);
		Enemy<IceApe> (MobDirector.EnemyType.IceApe, token, icon);
		Enemy<Howler> (MobDirector.EnemyType.Howler, token, icon);
		Enemy<Dummy> (MobDirector.EnemyType.Dummy, token, icon);
		Enemy<Tigger> (MobDirector.EnemyType.Tigger, token, icon);
	}

	// An enemy prefab: body collider, attack clip with its telegraph and strike events, flock unit, health, score,
	// flashes, a model and a click button (a trigger on the input layer that follows the body).
	void Enemy<T> (MobDirector.EnemyType type, AttackToken token, ClearSightAvaillabilityIcon icon) where T : BaseUnit
	{
		GameObject e = Engine.CreatePrefab (type.ToString ());
		e.AddComponent<Rigidbody> ();
		e.AddComponent<SphereCollider> ().center = Vector3.up * 0.5f;
		AnimationClip attack = Clip (e.AddComponent<Animation> (), type + "Attack", 1f);
		e.animation.clip = attack;
		string[] events = { "BeginTelegraph", "EndTelegraph", "BeginActiveAttack", "EndActiveAttack" };
		// Places the four events at 0.2, 0.4, 0.6 and 0.8 s, in the order listed (i = 0 gives 0.2
		// s), inside the 1 s attack clip.
		for (int i = 0; i < events.Length; i++) attack.AddEvent (new AnimationEvent { time = 0.2f * (i + 1), functionName = events[i] });
		e.AddComponent<FlockUnit> ().enemyType = type;
		e.AddComponent<DamagePayload> ();
		e.AddComponent<TelegraphAttackShell> ();
		e.AddComponent<ClearSightSpawner> ().IconPrefab = icon;
		// Dummy and Tigger get their own Health subclasses, and the rest get base Health. All
		// start at 3, so three hits kill any enemy; the attack test expects hits at 3, 2, 1.
		Health health = type == MobDirector.EnemyType.Dummy ? e.AddComponent<DummyHealth> () : type == MobDirector.EnemyType.Tigger ? e.AddComponent<TiggerHealth> () : e.AddComponent<Health> ();
		health.StartHealth = 3;
		// Each kill is worth 100 points: one kill shows "100", and on top of a carried 300 it
		// shows "400".
		e.AddComponent<ScoreValue> ().Score = 100;
		T unit = e.AddComponent<T> ();
		unit.Model = Model (e);
		unit.hurtFlash = e.AddComponent<FlashModel> ();
		unit.telegraphAttackFlash = e.AddComponent<FlashModel> ();
		unit.AttackDurationVsComboModifier = new AnimationCurve (new Keyframe (0f, 1f));
		unit.AttackDuration = 1f;
		unit.AttackMarker = token;
		GameObject button = Part (e, "Button", Vector3.up * 0.5f);
		button.layer = InputLayer;
		SphereCollider sphere = button.AddComponent<SphereCollider> ();
		sphere.radius = 1f;
		sphere.isTrigger = true;
		// A kinematic body lets the trigger move with its parent instead of being simulated by
		// physics.
		button.AddComponent<Rigidbody> ().isKinematic = true;
		button.AddComponent<EnemyButton> ();
		// Stores the T component, which Hit and Active work with.
		enemies[type] = unit;
	}

	static T Punch<T> () where T : AttackTarget
	{
		T punch = Prefab<T> (typeof (T).Name);
		punch.MoveDuration = 0.3f;
		// Each punch gets its own recovery prefab and remove-token effect, with 0.3 s moves and a
		// 0.5 s effect clip.
		punch.AttackRecoveryTargetPrefab = Prefab<AttackRecoveryTarget> ("Recovery");
		punch.AttackRecoveryTargetPrefab.MoveDuration = 0.3f;
		RemoveTokenFX fx = Prefab<RemoveTokenFX> ("RemoveToken");
		fx.animation.clip = Clip (fx.animation, "RemoveToken", 0.5f);
		punch.RemoveTokenAnimPrefab = fx.gameObject;
		return punch;
	}

	// A dash: two payloads (dash, dash through a targeted enemy) and a capsule that notes the enemies it meets.
	static T Dash<T> () where T : DashTarget
	{
		T dash = Prefab<T> (typeof (T).Name);
		dash.gameObject.AddComponent<DamagePayload> ();
		dash.gameObject.AddComponent<DamagePayload> ();
		dash.MoveDuration = 0.4f;
		// The dash covers a fixed 6 units in 0.4 s, whatever the aim point. Aiming at x = 5 from
		// the origin ends at (6, 0, 0).
		dash.DashDistance = 6f;
		GameObject capsule = Part (dash.gameObject, "Capsule");
		// Direction 2 lays the capsule along its local Z axis, the dash's forward direction.
		capsule.AddComponent<CapsuleCollider> ().direction = 2;
		capsule.AddComponent<MeshRenderer> ();
		ProximityDetector detector = capsule.AddComponent<ProximityDetector> ();
		detector.MessageNameEnter = "OnEnemyEnter";
		detector.MessageNameExit = "OnEnemyExit";
		return dash;
	}

	static Flock Flock<T> () where T : Flock
	{
		T flock = Prefab<T> (typeof (T).Name);
		// No BoxCollider is added here, so one must already be on the object after
		// AddComponent<T>; otherwise GetComponent returns null and this line throws.
		flock.GetComponent<BoxCollider> ().isTrigger = true;
		flock.BaseDistanceFromPlayer = 6f;
		// Three slots at x = -2, 0 and 2 (i * 2 - 2).
		for (int i = 0; i < 3; i++) Part (flock.gameObject, "Slot", new Vector3 (i * 2f - 2f, 0f, 0f)).AddComponent<FlockSlot> ();
		return flock;
	}

	static PopupText Popup (string name)
	{
		PopupText popup = Prefab<PopupText> (name);
		// A 1 s clip named after the prefab, plus one Text child, which Popups() reads.
		popup.gameObject.AddComponent<Animation> ().clip = AnimationClip.Create (name, 1f);
		Part (popup.gameObject, "Text").AddComponent<tk2dTextMesh> ();
		return popup;
	}

	static void Detector (GameObject owner, float radius, string enter, string exit)
	{
		// Named after the enter message and placed one unit above the owner. The radius sets how
		// far the detector reaches.
		GameObject go = Part (owner, enter, Vector3.up);
		go.AddComponent<SphereCollider> ().radius = radius;
		ProximityDetector detector = go.AddComponent<ProximityDetector> ();
		detector.MessageNameEnter = enter;
		detector.MessageNameExit = exit;
	}

	static GameObject Model (GameObject owner)
	{
		GameObject model = Part (owner, "Model", Vector3.up * 0.5f);
		model.AddComponent<MeshRenderer> ();
		// An empty mesh, so the model has a filter to flash or hide without any geometry.
		model.AddComponent<MeshFilter> ().sharedMesh = new Mesh ();
		return model;
	}

	static AnimationClip Clip (Animation anim, string name, float length)
	{
		AnimationClip clip = AnimationClip.Create (name, length);
		// Added under its own name, and returned so callers can make it the default clip or attach
		// events to it.
		anim.AddClip (clip, name);
		return clip;
	}

	static T Prefab<T> (string name) where T : Component
	{
		return Engine.CreatePrefab (name).AddComponent<T> ();
	}

	// A child of parent (a prefab's child is part of the prefab), or a root object when parent is null.
	static GameObject Part (GameObject parent, string name, Vector3 at = default (Vector3))
	{
		// Children of a prefab (isAsset) are created as prefabs too, so they belong to the asset
		// rather than to the running scene. Children of scene objects are plain objects.
		GameObject go = parent != null && parent.isAsset ? Engine.CreatePrefab (name) : new GameObject (name);
		if (parent != null) go.transform.parent = parent.transform;
		// With a null parent the local position is the world position. When no position is passed,
		// it defaults to the origin.
		go.transform.localPosition = at;
		return go;
	}
}
