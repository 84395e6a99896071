// The power part of the MainGame scene, on top of ArenaScene: the clear-sight pickup every enemy drops and the player's
// pickup detector, and on the GamePlay screen the clear-sight bar, the power intro and the button of one power (its
// hot key and the move it puts on the player). For survival, also the title menu, the first-time survival overlay and
// world, a magazine wave for the endless wave, the flag the score throws out, the survival score world and the scores on
// ArenaScene's survival score overlay.
using UnityEngine;

class PowerScene
{
	public ArenaScene arena;
	public ClearsightBar clearSight;
	public PowerIntroUI intro;
	public AbilityButton button;
	public TitleMenuOverlay title;
	public FirstTimeSurvivalOverlay firstTime;
	public tk2dTextMesh finalScore, bestScore, bestCombo, flags;
	int columns;

	// One composition with ArenaScene's, so that Awake runs once the whole scene is set, as when the scene loads.
	public static PowerScene Load (ArenaController.ArenaNumber level, StylesUnlocks power, KeyCode key, BaseMove move = null, bool survival = false)
	{
		var scene = new PowerScene ();
		Engine.Compose (() =>
		{
			scene.arena = ArenaScene.Load (level);
			scene.Build (power, key, move);
			if (survival) scene.BuildSurvival ();
		});
		Engine.Step ();
		return scene;
	}

	// A power's move prefab with its damage payload.
	public static T Move<T> (float duration) where T : BaseMove
	{
		T move = Engine.CreatePrefab (typeof (T).Name).AddComponent<T> ();
		move.gameObject.AddComponent<DamagePayload> ();
		move.MoveDuration = duration;
		return move;
	}

	void Build (StylesUnlocks power, KeyCode key, BaseMove move)
	{
		GameObject screen = arena.screen.gameObject;
		Camera hud = Part (screen, "HudCamera", new Vector3 (100f, 0f, -10f)).AddComponent<Camera> ();
		hud.orthographic = true;
		GameObject trail = Engine.CreatePrefab ("ClearSightTrail");
		trail.AddComponent<TrailRenderer> ();

		GameObject c = Part (screen, "ClearSightBar", new Vector3 (101f, -0.8f, 0f));
		clearSight = c.AddComponent<ClearsightBar> ();
		clearSight.bar = Part (c, "Fill").transform;
		clearSight.barMax = 1f;
		clearSight.hudCamera = hud;
		clearSight.particles = trail;
		clearSight.particleTarget = c.transform;
		clearSight.emptyAnim = Sprite<tk2dAnimatedSprite> (c, "Empty");
		clearSight.fullAnim = Sprite<tk2dAnimatedSprite> (c, "Full");

		GameObject b = Part (screen, "PowerButton", new Vector3 (100f, -0.9f, 0f));
		b.AddComponent<BoxCollider> ().size = new Vector3 (0.2f, 0.2f, 0.1f);
		Sprite<tk2dSprite> (b, null);
		AbilityBar fill = b.AddComponent<AbilityBar> ();
		fill.MaskObject = Part (b, "Mask");
		fill.MaskObject.AddComponent<MeshRenderer> ();
		fill.barMax = 1f;
		button = b.AddComponent<AbilityButton> ();
		button.styleAssociated = power;
		button.hotKey = key;
		button.prefabToSpawnOnPlayer = move != null ? move.gameObject : null;
		button.ScoreToReArm = 20f; // two seconds of recharge at the base rate
		button.KeyCodeText = Text (b, "Key");
		button.transparentButton = Sprite<tk2dSprite> (b, "Transparent");
		button.EmptyHole = Sprite<tk2dSprite> (b, "Hole");
		button.hudCamera = hud;
		button.particles = trail;
		button.particleTarget = b.transform;

		GameObject i = new GameObject ("PowerIntro");
		i.AddComponent<Animation> ();
		intro = i.AddComponent<PowerIntroUI> ();
		intro.BackgroundFade = Part (i, "Fade").AddComponent<MeshRenderer> ();
		intro.topText = Text (i, "Top");
		intro.bottomText = Text (i, "Bottom");
		intro.particles = Part (i, "Particles").AddComponent<ParticleSystem> ();
		Sprite<tk2dSprite> (i, "Icon").gameObject.AddComponent<AbilityIcon> ()._styleAssociated = power;

		// The pickups and the player's pickup detector touch only each other (the project's collision matrix).
		int pickupLayer = LayerMask.NameToLayer ("ClearSight"), detectorLayer = LayerMask.NameToLayer ("ClearSightDetector");
		for (int layer = 0; layer < 32; layer++)
		{
			if (layer != detectorLayer) Physics.IgnoreLayerCollision (pickupLayer, layer);
			if (layer != pickupLayer) Physics.IgnoreLayerCollision (detectorLayer, layer);
		}
		GameObject p = Pickup<ClearSightPickup> ("ClearSight", pickupLayer).gameObject;
		foreach (BaseUnit enemy in arena.enemies.Values) enemy.GetComponent<ClearSightSpawner> ().ClearSightPrefab = p;

		GameObject d = Part (arena.player.gameObject, "PickupDetector", Vector3.up);
		d.layer = detectorLayer;
		d.AddComponent<SphereCollider> ().radius = 1f;
		ProximityDetector detector = d.AddComponent<ProximityDetector> ();
		detector.MessageNameEnter = "OnPickupEnter";
		detector.MessageNameExit = "OnPickupExit";
		arena.player.clearSightPickupDetector = detector;
	}

	void BuildSurvival ()
	{
		Wave magazine = Part (arena.waves[ArenaController.ArenaNumber.EndlessModeLevel].transform.parent.gameObject, "Magazine01").AddComponent<Wave> ();
		magazine.Level = ArenaController.ArenaNumber.Magazine01;
		arena.waves[magazine.Level] = magazine;
		ScoreSystem score = arena.player.GetComponent<ScoreSystem> ();
		score.FlagPickupPrefab = Pickup<FlagPickup> ("Flag", LayerMask.NameToLayer ("ClearSight"));
		score.GiveFlagEvery = 300;

		title = MenuScene.Title (Panel ("Title"));

		GameObject fw = new GameObject ("FirstTimeSurvivalWorld");
		fw.AddComponent<FirstTimeSurvivalModeScreen> ().rotationHandle = Part (fw, "Turntable");
		GameObject f = Panel ("FirstTimeSurvival");
		firstTime = f.AddComponent<FirstTimeSurvivalOverlay> ();
		firstTime.BackgroundFade = Part (f, "Fade").AddComponent<MeshRenderer> ();
		firstTime.Continue = Button<Button> (f, -0.5f, -0.5f);
		firstTime.Back = Button<Button> (f, 0.5f, -0.5f);

		GameObject w = new GameObject ("ScoreWorld");
		w.AddComponent<EndlessModeScoreScreen> ().rotationHandle = Part (w, "ScoreTurntable");
		bestScore = arena.bestSurvivalText;
		GameObject o = bestScore.transform.parent.gameObject;
		(finalScore = Text (o, "FinalScore")).gameObject.AddComponent<FinalScoreUI> ();
		(bestCombo = Text (o, "BestCombo")).gameObject.AddComponent<BestComboUI> ();
		(flags = Text (o, "Flags")).gameObject.AddComponent<FlagsCollectedUI> ();
	}

	// A clear-sight pickup (or flag) prefab: a trigger with a kinematic body, a model and sparkles.
	static T Pickup<T> (string name, int layer) where T : ClearSightPickup
	{
		GameObject p = Engine.CreatePrefab (name);
		p.layer = layer;
		p.AddComponent<Rigidbody> ().isKinematic = true;
		SphereCollider sphere = p.AddComponent<SphereCollider> ();
		sphere.radius = 0.5f;
		sphere.isTrigger = true;
		T pickup = p.AddComponent<T> ();
		pickup.Model = Part (p, "Model");
		pickup.Model.AddComponent<MeshRenderer> ();
		pickup.subEmitterLooping = Part (p, "Sparkle").AddComponent<ParticleSystem> ();
		pickup.subEmitterOntouchPrefab = Engine.CreatePrefab (name + "Touch").AddComponent<ParticleSystem> ();
		return pickup;
	}

	// A menu overlay in a column of its own, with an orthographic GUI camera (size 1) and its InputManager.
	GameObject Panel (string name)
	{
		var root = new GameObject (name);
		root.transform.position = new Vector3 (200f + 20f * columns++, 0f, 0f);
		Camera cam = Part (root, "Camera", new Vector3 (0f, 0f, -10f)).AddComponent<Camera> ();
		cam.orthographic = true;
		cam.orthographicSize = 1f;
		cam.gameObject.AddComponent<InputManager> ().inputLayerMask = -1;
		return root;
	}

	static T Button<T> (GameObject parent, float x, float y) where T : Button
	{
		GameObject go = Part (parent, "Button", new Vector3 (x, y, 0f));
		go.AddComponent<BoxCollider> ().size = new Vector3 (0.3f, 0.2f, 0.1f);
		Sprite<tk2dSprite> (go, null);
		return go.AddComponent<T> ();
	}

	static T Sprite<T> (GameObject parent, string name) where T : tk2dBaseSprite
	{
		GameObject go = name == null ? parent : Part (parent, name);
		go.AddComponent<MeshRenderer> ();
		return go.AddComponent<T> ();
	}

	static tk2dTextMesh Text (GameObject parent, string name)
	{
		GameObject go = Part (parent, name);
		go.AddComponent<MeshRenderer> ();
		return go.AddComponent<tk2dTextMesh> ();
	}

	// A child of parent (a prefab's child is part of the prefab).
	static GameObject Part (GameObject parent, string name, Vector3 at = default (Vector3))
	{
		GameObject go = parent.isAsset ? Engine.CreatePrefab (name) : new GameObject (name);
		go.transform.parent = parent.transform;
		go.transform.localPosition = at;
		return go;
	}
}
