// The tutorial, clear-sight and power jobs: the tutorial's stages, pickups that unlock a power, using a
// power and its recharge, and the endless mode with its score screen, driven through the frame loop and input.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Arena = ArenaController.ArenaNumber;
using Enemy = MobDirector.EnemyType;

/// <summary>
/// Each test builds its scene with ArenaScene or PowerScene. Where a power must already be
/// unlocked, its PlayerPrefs key is set before loading, so it is in place when the scene wakes.
/// </summary>
public class PowerTests : GameTest
{
	[Fact]
	public void J13_TutorialStagesAdvanceOnMovesDashesWipeOutsAndChains ()
	{
		ArenaScene scene = ArenaScene.Load (Arena.TutorialLevel);
		// Four StrongHorn shots are queued on the tutorial level. None appears until the dash
		// stage is done.
		for (int i = 0; i < 4; i++) scene.AddShot (Arena.TutorialLevel, Enemy.StrongHorn, 1, true);
		scene.Play ();
		Seconds (1.5f);
		TutorialBox box = scene.tutorial;
		var texts = new List<string> { box.text.text };
		var ticks = new List<string> ();
		// shown joins the tick sprite ids, for example "36,37,37". In the expected lists each
		// counted action turns the next 37 into 36, and a new stage starts from its own marks.
		System.Func<string> shown = () => string.Join (",", box.ticks.Select (t => t.spriteId));
		for (int i = 0; i < 3; i++)
		{
			// Three clicks at x −2, 0 and 2 on z 2. Each tick is read straight after its click, so
			// the click itself counts.
			scene.Click (new Vector3 (2f * i - 2f, 0f, 2f));
			ticks.Add (shown ());
			Seconds (1f);
		}
		Seconds (1.5f);
		texts.Add (box.text.text);
		for (int i = 0; i < 3; i++)
		{
			// Dashes alternate right and left. No horn may be out before each one, and after the
			// third exactly one horn appears.
			Assert.Empty (scene.Active (Enemy.StrongHorn));
			Engine.MouseMove (scene.ScreenPoint (new Vector3 (i % 2 == 0 ? 5f : -5f, 0f, 0f)));
			Engine.PressKey (KeyCode.Space);
			Seconds (1f);
		}
		Assert.Single (scene.Active (Enemy.StrongHorn));
		Seconds (5f); // the first sight of a horn slows time for its close-up
		texts.Add (box.text.text);
		for (int i = 0; i < 3; i++)
		{
			// Each round hits the current horn three times and reads the ticks five seconds later.
			// By then the next horn is out for the next round, and after the third round the box
			// shows the chain stage with all marks at 37.
			for (int hit = 0; hit < 3; hit++) scene.Hit (scene.Active (Enemy.StrongHorn)[0]);
			Seconds (5f);
			ticks.Add (shown ());
		}
		texts.Add (box.text.text);
		// One hit ticks the chain stage. Seven idle seconds let the combo drop, which brings the
		// retry text and resets the marks.
		scene.Hit (scene.Active (Enemy.StrongHorn)[0]);
		Seconds (1f);
		ticks.Add (shown ());
		Seconds (7f); // the combo drops
		texts.Add (box.text.text);
		ticks.Add (shown ());

		Assert.Equal (new[] { "Click the floor to move there.", "Press Space to dash.", "Click an enemy to attack it.", "Hit enemies quickly to build a chain.", "Your chain dropped. Try again." }, texts);
		Assert.Equal (new[] { "36,37,37", "36,36,37", "36,36,36", "36,37,37", "36,36,37", "37,37,37", "36,37,37", "37,37,37" }, ticks);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void J14_PickupOfADashKilledVerminUnlocksTheWavePowerAndSavesIt ()
	{
		// No move prefab is passed, since only the unlock is tested here.
		PowerScene scene = PowerScene.Load (Arena.Arena1, StylesUnlocks.VerminsRevenge, KeyCode.Alpha5);
		ArenaScene arena = scene.arena;
		arena.AddShot (Arena.Arena1, Enemy.Vermin, 1, true);
		arena.waves[Arena.Arena1].styleToUnlock = StylesUnlocks.VerminsRevenge;
		arena.waves[Arena.Arena1].UnlockAbilityAt = 300; // the kill's 100, then the pickup's
		arena.Play ();
		Seconds (5f);
		// Six dashes is a cap. The loop stops as soon as no vermin is left.
		for (int i = 0; i < 6 && arena.Active (Enemy.Vermin).Count > 0; i++) // a vermin killed by a dash drops clear sight
		{
			Engine.MouseMove (arena.ScreenPoint (arena.Active (Enemy.Vermin)[0].transform.position));
			Engine.PressKey (KeyCode.Space);
			Seconds (1f);
		}
		Seconds (1f);
		var pickup = (ClearSightPickup)Object.FindObjectOfType (typeof (ClearSightPickup));
		// The power is still locked before the pickup. The clear-sight bar sits over the button's
		// x, to three decimals.
		Assert.Equal (0, PlayerPrefs.GetInt ("POWER-VerminsRevenge"));
		Assert.Equal (scene.button.transform.position.x, scene.clearSight.transform.position.x, 3); // the bar is over the button
		// The click brings the player's detector (radius 1) onto the pickup's 0.5 trigger; only
		// these two layers collide.
		arena.Click (pickup.transform.position);
		Seconds (3f); // the first pickup slows time for its close-up
		Assert.Equal (1, PlayerPrefs.GetInt ("POWER-VerminsRevenge"));
		// During the intro the texts show and the power button is hidden. After 3.5 s this is
		// reversed and the bar is full, so a new power starts ready.
		Assert.Equal ("Vermin's Revenge", scene.intro.topText.text);
		Assert.Equal ("Strike from below the ground.", scene.intro.bottomText.text);
		Assert.True (scene.intro.topText.renderer.enabled);
		Assert.False (scene.button.renderer.enabled);
		Seconds (3.5f);
		Assert.False (scene.intro.topText.renderer.enabled);
		Assert.True (scene.button.renderer.enabled);
		Assert.Equal (1f, scene.button.GetComponent<AbilityBar> ().GetCurrentFrac ());
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void J15_PowerKeyRunsTheHallooThatHurtsEveryEnemyThenTheButtonRecharges ()
	{
		PlayerPrefs.SetInt ("POWER-Halloo", 1); // unlocked in an earlier arena
		PowerScene scene = PowerScene.Load (Arena.Arena1, StylesUnlocks.Halloo, KeyCode.Alpha4, PowerScene.Move<HowlerAttackMove> (1f));
		ArenaScene arena = scene.arena;
		arena.AddShot (Arena.Arena1, Enemy.StrongHorn, 2, true);
		var moves = new List<string> ();
		// Records each move's type name as it starts.
		Messenger<CombatEvents, BaseMove>.addListener (CombatEvents.OnVerbStarted, move => moves.Add (move.GetType ().Name));
		arena.Play ();
		Seconds (5f);
		AbilityBar bar = scene.button.GetComponent<AbilityBar> ();
		Assert.Equal (1f, bar.GetCurrentFrac ());
		Engine.PressKey (KeyCode.Alpha4);
		Seconds (1.5f);
		Assert.Equal (new[] { "HowlerAttackMove" }, moves);
		Assert.Equal (new[] { 2, 2 }, arena.Active (Enemy.StrongHorn).Select (horn => horn.GetComponent<Health> ().GetHealth ()));
		// ScoreToReArm is 20, two seconds at the base rate, so the bar is part full after 1.5 s. A
		// press during that time starts nothing, and after two more seconds the bar is full and a
		// press starts the move within two frames.
		Assert.InRange (bar.GetCurrentFrac (), 0.1f, 0.5f); // recharging
		Engine.PressKey (KeyCode.Alpha4); // not ready yet
		Seconds (2f);
		Assert.Single (moves);
		Assert.Equal (1f, bar.GetCurrentFrac ());
		Engine.PressKey (KeyCode.Alpha4);
		Frames (2);
		Assert.Equal (new[] { "HowlerAttackMove", "HowlerAttackMove" }, moves);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void J15_VerminsRevengeLeftToRunOutEmergesOnceAndItsShockWaveHurtsEachEnemyOnce ()
	{
		PlayerPrefs.SetInt ("POWER-VerminsRevenge", 1);
		VerminAttackMove dig = PowerScene.Move<VerminAttackMove> (1f);
		PowerScene scene = PowerScene.Load (Arena.Arena1, StylesUnlocks.VerminsRevenge, KeyCode.Alpha5, dig);
		ArenaScene arena = scene.arena;
		// The dig ends through the arena's emerge move, and both are invincible while they run.
		dig.ExitStrategy = arena.emerge;
		dig.invincibleDuringMove = arena.emerge.invincibleDuringMove = true; // underground, out of reach
		arena.AddShot (Arena.Arena1, Enemy.StrongHorn, 2, true);
		var moves = new List<string> ();
		Messenger<CombatEvents, BaseMove>.addListener (CombatEvents.OnVerbStarted, move => moves.Add (move.GetType ().Name));
		arena.Play ();
		Seconds (5f);
		// FlatY gives the spot she dug from. With no spot clicked she must come up within 0.1 of
		// it, and the dig and the emerge must each start exactly once.
		Vector3 spot = arena.player.transform.position.FlatY ();
		Engine.PressKey (KeyCode.Alpha5);
		Seconds (4f); // no spot is clicked while the dig slows the game
		Assert.True ((arena.player.transform.position - spot).magnitude < 0.1f, arena.player.transform.position.ToString ()); // up where she dug
		Assert.Equal (new[] { "VerminAttackMove", "VerminEmergeMove" }, moves);
		Assert.Equal (new[] { 2, 2 }, arena.Active (Enemy.StrongHorn).Select (horn => horn.GetComponent<Health> ().GetHealth ()));
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void J15_DecoyClearedWithTheArenaDoesNotCutShortTheNextArenasDecoy ()
	{
		PlayerPrefs.SetInt ("POWER-IceApeEscape", 1);
		IceApeEscape escape = PowerScene.Move<IceApeEscape> (1f);
		// The monkey prefab gets a 1.5 s clip registered as "Decoy" and a 20 s lifetime.
		escape.monkeyPrefab = Engine.CreatePrefab ("DecoyMonkey").AddComponent<DecoyMonkey> ();
		Animation anim = escape.monkeyPrefab.gameObject.AddComponent<Animation> ();
		anim.clip = AnimationClip.Create ("Decoy", 1.5f);
		anim.AddClip (anim.clip, "Decoy");
		escape.monkeyPrefab.DecoyDuration = 20f;
		PowerScene scene = PowerScene.Load (Arena.Arena1, StylesUnlocks.IceApeEscape, KeyCode.Alpha3, escape);
		ArenaScene arena = scene.arena;
		arena.AddShot (Arena.Arena1, Enemy.StrongHorn, 1, true);
		arena.Play ();
		Seconds (2f);
		Engine.PressKey (KeyCode.Alpha3);
		Seconds (1f);
		// The pool counts active monkeys. Quitting to MenuWorld must return the first one within
		// three seconds.
		Assert.Equal (1, ObjectPoolManager.getNumActivePooledObjectsByPrefab (escape.monkeyPrefab.gameObject));
		Messenger<ScreenMessage, ScreenName>.postMessage (ScreenMessage.Request, ScreenName.MenuWorld); // quit mid-arena
		Seconds (3f);
		Assert.Equal (0, ObjectPoolManager.getNumActivePooledObjectsByPrefab (escape.monkeyPrefab.gameObject));
		arena.Play (); // the arena again
		Seconds (2f);
		Engine.PressKey (KeyCode.Alpha3);
		Seconds (1f);
		Assert.Equal (1, ObjectPoolManager.getNumActivePooledObjectsByPrefab (escape.monkeyPrefab.gameObject));
		Seconds (12f); // past the first decoy's time, within the second's
		// The second monkey and the player's monkey model must both still be up, so no timer left
		// from the cleared decoy may end them.
		Assert.Equal (1, ObjectPoolManager.getNumActivePooledObjectsByPrefab (escape.monkeyPrefab.gameObject));
		Assert.True (arena.player.MonkeyStateModel.gameObject.active);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void J16_SurvivalRunsEndlessMagazinesAndDeathShowsTheScoresAndKeepsTheBest ()
	{
		// The unlock flag lets the title's survival button be tapped.
		PlayerPrefs.SetInt ("SURVIVAL_UNLOCKED", 1);
		PowerScene scene = PowerScene.Load (Arena.Arena1, StylesUnlocks.Halloo, KeyCode.Alpha4, null, true);
		ArenaScene arena = scene.arena;
		// The shots go on Magazine01, the wave that BuildSurvival adds for the endless wave.
		arena.AddShot (Arena.Magazine01, Enemy.StrongHorn, 1, true);
		arena.AddShot (Arena.Magazine01, Enemy.Howler, 3, true);
		int flags = 0, bestCombo = 0;
		Messenger<ScoreEvents>.addListener (ScoreEvents.OnFlagPickup, () => flags++);
		Messenger<ScoreEvents, int, float>.addListener (ScoreEvents.OnComboUp, (combo, timeout) => bestCombo = Mathf.Max (bestCombo, combo));
		var entered = new List<ScreenName> ();
		Messenger<ScreenMessage, ScreenName>.addListener (ScreenMessage.Enter, entered.Add);
		Messenger<OverlayMessage, OverlayName>.postMessage (OverlayMessage.RequestOpen, OverlayName.TitleMenu);
		Frames (2);
		MenuScene.Tap (scene.title.survivalButton);
		Assert.True (MenuScene.IsOpen (scene.firstTime));
		MenuScene.Tap (scene.firstTime.Continue);
		Seconds (ArenaScene.IntroLength + 2f);
		// Continue on the first-time overlay starts the run. The played flag is saved and the
		// level is the endless one.
		Assert.Equal (1, PlayerPrefs.GetInt ("SURVIVAL_PLAYED_EVER"));
		Assert.Equal (Arena.EndlessModeLevel, arena.arena.CurrentLevel);
		for (int hit = 0; hit < 3; hit++) arena.Hit (arena.Active (Enemy.StrongHorn)[0]); // the magazine's horn
		Seconds (5f);
		// GiveFlagEvery is 300, so the three horn hits throw out a flag, and clicking it brings
		// the count to 1.
		arena.Click (((FlagPickup)Object.FindObjectOfType (typeof (FlagPickup))).transform.position); // thrown out at 300
		Seconds (2f);
		Assert.Equal (1, flags);
		Assert.Equal (3, arena.Active (Enemy.Howler).Count); // the magazine's next shot
		Seconds (30f); // the howlers win

		Assert.True (arena.player.IsDead ());
		// The screens must come in exactly this order, ending at the score world.
		Assert.Equal (new[] { ScreenName.FirstTimeSurvivalWorld, ScreenName.GamePlay, ScreenName.ScoreWorld }, entered);
		Assert.True (MenuScene.IsOpen (scene.bestScore.transform.parent));
		int best = PlayerPrefs.GetInt ("BEST_SURVIVAL_SCORE");
		Assert.True (best >= 700, best.ToString ()); // at least the horn's 300 and the flag's 400
		// Scores use the "N0" format with group separators. The combo text is "x" plus the highest
		// combo posted, and the flags text is the pickup count.
		Assert.Equal (best.ToString ("N0"), scene.finalScore.text);
		Assert.Equal (best.ToString ("N0"), scene.bestScore.text);
		Assert.Equal ("x" + bestCombo, scene.bestCombo.text);
		Assert.Equal (flags.ToString (), scene.flags.text);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void J16_BackFromTheFirstTimeSurvivalWorldStopsItsTurntable ()
	{
		PlayerPrefs.SetInt ("SURVIVAL_UNLOCKED", 1);
		PowerScene scene = PowerScene.Load (Arena.Arena1, StylesUnlocks.Halloo, KeyCode.Alpha4, null, true);
		// The rotation handle of the first-time survival world turns while its overlay is up.
		// After Back and two seconds it must hold still over the next second.
		Transform turntable = ((FirstTimeSurvivalModeScreen)Object.FindObjectOfType (typeof (FirstTimeSurvivalModeScreen))).rotationHandle.transform;
		Messenger<OverlayMessage, OverlayName>.postMessage (OverlayMessage.RequestOpen, OverlayName.TitleMenu);
		Frames (2);
		MenuScene.Tap (scene.title.survivalButton);
		Seconds (1f);
		Assert.NotEqual (Quaternion.identity, turntable.rotation);
		MenuScene.Tap (scene.firstTime.Back);
		Seconds (2f);

		Quaternion left = turntable.rotation;
		Seconds (1f);
		Assert.Equal (left, turntable.rotation);
		Assert.Empty (Engine.Exceptions);
	}
}
