// The arena jobs: the GamePlay screen's intro and waves, moving, attacking and chaining, dashing, the
// combo, being hurt and dying, winning an arena and the best scores, driven through the frame loop and input.
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using Arena = ArenaController.ArenaNumber;
using Enemy = MobDirector.EnemyType;

/// <summary>
/// Each test loads a fresh arena with a fixed seed, queues shots, plays the intro, then steps time
/// through the inherited Seconds and Frames. Each ends by checking Engine.Exceptions is empty.
/// </summary>
public class ArenaTests : GameTest
{
	[Fact]
	public void J6_GamePlayScreenRunsTheArenaIntroThenSpawnsTheWaveFromThePool ()
	{
		ArenaScene scene = ArenaScene.Load (Arena.Arena1);
		scene.AddShot (Arena.Arena1, Enemy.StrongHorn, 2, true);
		scene.Play ();
		Assert.Equal ("Chapter 1:", scene.intro.topText.text);
		Assert.Equal ("Arena 1", scene.intro.bottomText.text);
		Seconds (1f);
		// The shot of two StrongHorns comes out of the pool as two active objects. The first sight
		// of the type is recorded both in PlayerPrefs and as a "Strong Horn" popup.
		Assert.Equal (2, ObjectPoolManager.getNumActivePooledObjectsByPrefab (scene.enemies[Enemy.StrongHorn].gameObject));
		Assert.Equal (2, scene.Active (Enemy.StrongHorn).Count);
		Assert.Equal (1, PlayerPrefs.GetInt ("MOB-INTRO-StrongHorn"));
		Assert.Contains ("Strong Horn", scene.Popups ());
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void J6_AShotThatDoesNotFitSpawnsBeforeTheShotsQueuedAfterItOnceItFitsExactly ()
	{
		ArenaScene scene = ArenaScene.Load (Arena.Arena1);
		// With a cap of 2, the lone StrongHorn fits, but the IceApe shot would make 3, so it
		// waits. Once the horn dies, 0 + 2 fills the cap exactly, and the Dummy shot queued later
		// stays out.
		MobDirector.singleton.MaxEnemies = 2;
		scene.AddShot (Arena.Arena1, Enemy.StrongHorn, 1, false);
		scene.AddShot (Arena.Arena1, Enemy.IceApe, 2, false);
		scene.AddShot (Arena.Arena1, Enemy.Dummy, 2, true);
		scene.Play ();
		Seconds (4f);
		Assert.Empty (scene.Active (Enemy.IceApe));
		// Three hits, since every enemy starts with 3 health.
		for (int i = 0; i < 3; i++) scene.Hit (scene.Active (Enemy.StrongHorn)[0]);
		Seconds (4f);
		Assert.Empty (scene.Active (Enemy.StrongHorn));
		Assert.Equal (2, scene.Active (Enemy.IceApe).Count);
		Assert.Empty (scene.Active (Enemy.Dummy));
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void J7_FloorClickWalksThePlayerThere ()
	{
		ArenaScene scene = ArenaScene.Load (Arena.Arena1);
		scene.Play ();
		// The floor's top face is at y = 0, so the click lands on it. After one second the player
		// must be within 0.1 of the target with no moves left queued.
		var target = new Vector3 (4f, 0f, 3f);
		scene.Click (target);
		Seconds (1f);
		Assert.True ((scene.player.transform.position - target).magnitude < 0.1f, scene.player.transform.position.ToString ());
		Assert.Empty (scene.player.movementStack);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void J8_ClickingAnEnemyQueuesAttacksThatHurtAndKillIt ()
	{
		ArenaScene scene = ArenaScene.Load (Arena.Arena1);
		scene.AddShot (Arena.Arena1, Enemy.StrongHorn, 1, true);
		scene.Play ();
		Seconds (4f);
		BaseUnit horn = scene.Active (Enemy.StrongHorn)[0];
		var hits = new List<int> ();
		// Records health at the moment each hit event fires. Seeing 3, 2, 1 shows the event is
		// posted before the damage lands.
		Messenger<CombatEvents, BaseUnit>.addListener (CombatEvents.OnPlayerHitEnemy, unit => hits.Add (unit.GetComponent<Health> ().GetHealth ()));
		for (int i = 0; i < 3; i++) scene.Hit (horn);
		Seconds (4f);
		Assert.Equal (new[] { 3, 2, 1 }, hits);
		Assert.True (horn.IsDead ());
		Assert.Empty (scene.Active (Enemy.StrongHorn));
		Assert.Equal ("100", scene.scoreText.text);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void J9_DashKeyDashesThePlayerFastAndInvincible ()
	{
		ArenaScene scene = ArenaScene.Load (Arena.Arena1);
		scene.Play ();
		// The mouse only sets the aim, toward +x. The dash then covers its fixed 6 units in 0.4 s,
		// so it ends at (6, 0, 0), past the aimed point.
		Engine.MouseMove (scene.ScreenPoint (new Vector3 (5f, 0f, 0f)));
		Engine.PressKey (KeyCode.Space);
		Frames (2);
		Assert.True (scene.player.IsDodging ());
		Seconds (0.4f);
		Assert.True ((scene.player.transform.position - new Vector3 (6f, 0f, 0f)).magnitude < 0.1f, scene.player.transform.position.ToString ());
		// Invincibility lasts only while the dash move runs.
		Assert.False (scene.player.IsInvincible ());
		Assert.Empty (scene.player.movementStack);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void J10_HitsShowTheComboCountThatDropsOnTimeout ()
	{
		ArenaScene scene = ArenaScene.Load (Arena.Arena1);
		scene.AddShot (Arena.Arena1, Enemy.StrongHorn, 1, true);
		scene.Play ();
		Seconds (4f);
		var shown = new List<string> ();
		// Reads the on-screen text each time the combo rises; it must already read x1, then x2.
		Messenger<ScoreEvents, int, float>.addListener (ScoreEvents.OnComboUp, (combo, timeout) => shown.Add (scene.chainText.text));
		BaseUnit horn = scene.Active (Enemy.StrongHorn)[0];
		scene.Hit (horn);
		scene.Hit (horn);
		Seconds (2f);
		Assert.Equal (new[] { "x1", "x2" }, shown);
		Assert.Equal ("x2", scene.chainText.text);
		// After 6 more seconds with no hit, the combo has timed out: the text is cleared and the
		// counter is back to 0.
		Seconds (6f);
		Assert.Equal ("", scene.chainText.text);
		Assert.Equal (0, scene.player.comboCounter);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void J10_ANewComboRightAfterADropKeepsItsCountOnScreen ()
	{
		ArenaScene scene = ArenaScene.Load (Arena.Arena1);
		scene.AddShot (Arena.Arena1, Enemy.StrongHorn, 1, true);
		scene.Play ();
		Seconds (4f);
		bool dropped = false;
		Messenger<ScoreEvents>.addListener (ScoreEvents.OnComboDropped, () => dropped = true);
		BaseUnit horn = scene.Active (Enemy.StrongHorn)[0];
		scene.Hit (horn);
		// Steps at most 600 frames until the drop event fires, then hits again 0.3 s later.
		for (int i = 0; i < 600 && !dropped; i++) Frames (1);
		Seconds (0.3f);
		scene.Hit (horn);
		Seconds (1.5f);
		Assert.Equal ("x1", scene.chainText.text);
		// The new count must stay visible at full scale, not be left shrunk by the drop.
		Assert.Equal (1f, scene.chainText.transform.localScale.x, 3);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void J11_EnemyStrikesLowerTheHeartsAndDeathLeadsToTheLostLevelCutScene ()
	{
		PlayerPrefs.SetInt ("DASH_PRIVILEGES", 3); // past the dash coaching
		ArenaScene scene = ArenaScene.Load (Arena.Arena1);
		// Three Howlers strike, with no player input for 20 s.
		scene.AddShot (Arena.Arena1, Enemy.Howler, 3, true);
		var hearts = new List<int> ();
		Messenger<CombatEvents, BaseUnit, int>.addListener (CombatEvents.OnEnemyHitPlayer, (enemy, health) => hearts.Add (health));
		var died = new List<BaseUnit> ();
		Messenger<HighLevelEvents, BaseUnit>.addListener (HighLevelEvents.OnPlayerDied, died.Add);
		var cutScenes = new List<CutSceneStyles> ();
		Messenger<HighLevelEvents, CutSceneStyles>.addListener (HighLevelEvents.OnBeginCutScene, cutScenes.Add);
		scene.Play ();
		Seconds (20f);
		// Three strikes take the three starting hearts to 2, 1, 0, and the heart bar ends at 0.
		Assert.Equal (new[] { 2, 1, 0 }, hearts);
		Assert.Equal (0f, scene.hearts.bar.localPosition.y, 3);
		Assert.True (scene.player.IsDead ());
		// Only the killing Howler is reported, and only one lost-level cut scene is asked for.
		Assert.IsType<Howler> (Assert.Single (died));
		Assert.Equal (new[] { CutSceneStyles.LostLevel }, cutScenes);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void J12_ClearingTheLastWaveSavesTheNextStoryLevelAndAsksForTheWinCutScene ()
	{
		ArenaScene scene = ArenaScene.Load (Arena.Arena1);
		scene.AddShot (Arena.Arena1, Enemy.StrongHorn, 1, true);
		// Two one-horn shots, each holding up the next, so the second waits for the first horn to
		// die.
		scene.AddShot (Arena.Arena1, Enemy.StrongHorn, 1, true);
		var cutScenes = new List<CutSceneStyles> ();
		Messenger<HighLevelEvents, CutSceneStyles>.addListener (HighLevelEvents.OnBeginCutScene, cutScenes.Add);
		scene.Play ();
		Seconds (4f);
		for (int i = 0; i < 3; i++) scene.Hit (scene.Active (Enemy.StrongHorn)[0]);
		// Within 6 s of the first kill, "Wave Clear!!!" shows, then "FINAL WAVE!", in that order.
		List<string> popups = scene.PopupsDuring (6f);
		Assert.Equal (new[] { "Wave Clear!!!", "FINAL WAVE!" }, popups);
		Assert.Single (scene.Active (Enemy.StrongHorn));
		// The story level is only saved after the last wave; here it is still 0.
		Assert.Equal (0, PlayerPrefs.GetInt ("STORY_LEVEL"));
		for (int i = 0; i < 3; i++) scene.Hit (scene.Active (Enemy.StrongHorn)[0]);
		Seconds (4f);
		// Clearing the last wave saves Arena2 as the next story level.
		Assert.Equal ((int)Arena.Arena2, PlayerPrefs.GetInt ("STORY_LEVEL"));
		Assert.Equal (new[] { CutSceneStyles.WonLastLevel }, cutScenes);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void J12_WithoutIntroAnimationsTheIntroOpensTheFloorAtOnceAndLeavingStillFadesAndEndsTheOutro ()
	{
		ArenaScene scene = ArenaScene.Load (Arena.Arena1);
		scene.arena.IntroAnimations = null; // a scene that holds none
		var overlays = new List<OverlayName> ();
		Messenger<OverlayMessage, OverlayName>.addListener (OverlayMessage.RequestOpen, overlays.Add);
		int outroEnds = 0;
		Messenger<HighLevelEvents>.addListener (HighLevelEvents.OnEndArenaOutro, () => outroEnds++);
		// The request is posted directly rather than through Play: without clips there is no 6 s
		// intro, and the level is active after two frames.
		Messenger<ScreenMessage, ScreenName>.postMessage (ScreenMessage.Request, ScreenName.GamePlay);
		Frames (2);
		Assert.True (scene.arena.IsCurrentLevelActive ());
		Seconds (1f);
		Messenger<ScreenMessage, ScreenName>.postMessage (ScreenMessage.Request, ScreenName.MenuWorld); // quit
		Seconds (3f);
		// Leaving still asks for the fade overlay and ends the outro exactly once.
		Assert.Contains (OverlayName.Fade, overlays);
		Assert.Equal (1, outroEnds);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void J12_AHudWithoutATimeFreezeBackdropWinsWithoutAnError ()
	{
		ArenaScene scene = ArenaScene.Load (Arena.Arena1);
		scene.ui.timeFreezeBackDrop = null; // a HUD the scene holds without the backdrop, which GamePlayUI allows
		scene.AddShot (Arena.Arena1, Enemy.StrongHorn, 1, true);
		var cutScenes = new List<CutSceneStyles> ();
		Messenger<HighLevelEvents, CutSceneStyles>.addListener (HighLevelEvents.OnBeginCutScene, cutScenes.Add);
		scene.Play ();
		Seconds (4f);
		for (int i = 0; i < 3; i++) scene.Hit (scene.Active (Enemy.StrongHorn)[0]);
		Seconds (4f);
		Assert.Equal (new[] { CutSceneStyles.WonLastLevel }, cutScenes);
		Messenger<ScreenMessage, ScreenName>.postMessage (ScreenMessage.Request, ScreenName.CutScene); // as the cut scene screen asks
		// Two seconds after the cut-scene screen's request, no exception has been logged.
		Seconds (2f);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void J17_WinSavesTheArenaAwardApartFromEarlierLevelsBests ()
	{
		PlayerPrefs.SetInt ("HIGH_SCORE_LEVEL_TUTORIALLEVEL", 300);
		ArenaScene scene = ArenaScene.Load (Arena.Arena1);
		scene.AddShot (Arena.Arena1, Enemy.StrongHorn, 1, true);
		scene.Play ();
		Seconds (4f);
		// The tutorial's best of 300 is shown as the starting score, and the kill raises it to
		// 400.
		Assert.Equal ("300", scene.scoreText.text);
		for (int i = 0; i < 3; i++) scene.Hit (scene.Active (Enemy.StrongHorn)[0]);
		Seconds (4f);
		Assert.Equal ("400", scene.scoreText.text);
		// Only the 100 earned in Arena1 is saved as Arena1's best; the tutorial's 300 stays
		// unchanged.
		Assert.Equal (100, PlayerPrefs.GetInt ("HIGH_SCORE_LEVEL_ARENA1"));
		Assert.Equal (300, PlayerPrefs.GetInt ("HIGH_SCORE_LEVEL_TUTORIALLEVEL"));
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void EndlessDeathBelowTheBestKeepsTheBestSurvivalScore ()
	{
		PlayerPrefs.SetInt ("BEST_SURVIVAL_SCORE", 5000);
		ArenaScene scene = ArenaScene.Load (Arena.EndlessModeLevel);
		scene.AddShot (Arena.EndlessModeLevel, Enemy.Howler, 3, true);
		scene.Play ();
		Seconds (20f);
		Assert.True (scene.player.IsDead ());
		// Dying below the stored 5000 leaves both the shown best and the saved best at 5000.
		Assert.Equal ("5,000", scene.bestSurvivalText.text);
		Assert.Equal (5000, PlayerPrefs.GetInt ("BEST_SURVIVAL_SCORE"));
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void StrikeBeforeThreeDashesSlowsTimeAndADashDodgesIt ()
	{
		ArenaScene scene = ArenaScene.Load (Arena.Arena1);
		scene.AddShot (Arena.Arena1, Enemy.Howler, 1, true);
		var hits = new List<int> ();
		Messenger<CombatEvents, BaseUnit, int>.addListener (CombatEvents.OnEnemyHitPlayer, (enemy, health) => hits.Add (health));
		scene.Play ();
		// DASH_PRIVILEGES is not preset here, so the first strike brings up the "DASH!!!" prompt.
		// The loop steps at most 600 frames waiting for it, and time runs at 0.05 while it shows.
		for (int i = 0; i < 600 && !scene.Popups ().Contains ("DASH!!!"); i++) Frames (1);
		Assert.Equal (0.05f, Time.timeScale);
		Engine.MouseMove (scene.ScreenPoint (Vector3.left * 5f));
		// A dash aimed away from the Howler dodges the strike. Time goes back to 1, privileges
		// become 1, and no hit is recorded.
		Engine.PressKey (KeyCode.Space);
		Assert.Contains ("DODGED with DASH!", scene.PopupsDuring (1f));
		Assert.Equal (1f, Time.timeScale);
		Assert.Equal (1, PlayerPrefs.GetInt ("DASH_PRIVILEGES"));
		Assert.Empty (hits);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void RightClickOnTheFloorDashesInsteadOfWalking ()
	{
		ArenaScene scene = ArenaScene.Load (Arena.Arena1);
		scene.Play ();
		scene.Click (new Vector3 (5f, 0f, 0f), 1);
		// A right click queues a single DashTarget instead of a walk.
		Assert.IsType<DashTarget> (Assert.Single (scene.player.movementStack));
		Seconds (0.5f);
		// After 0.5 s, more than the 0.4 s dash, the player is at (6, 0, 0), not at the clicked x
		// = 5.
		Assert.True ((scene.player.transform.position - new Vector3 (6f, 0f, 0f)).magnitude < 0.1f, scene.player.transform.position.ToString ());
		Assert.Empty (Engine.Exceptions);
	}
}
