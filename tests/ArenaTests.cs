// The arena jobs (J6-J12, J17): the GamePlay screen's intro and waves, moving, attacking and chaining, dashing, the
// combo, being hurt and dying, winning an arena and the best scores, driven through the frame loop and input.
using UnityEngine;
using Xunit;
using Arena = ArenaController.ArenaNumber;
using Enemy = MobDirector.EnemyType;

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
		Assert.Equal (2, ObjectPoolManager.getNumActivePooledObjectsByPrefab (scene.enemies[Enemy.StrongHorn].gameObject));
		Assert.Equal (2, scene.Active (Enemy.StrongHorn).Count);
		Assert.Equal (1, PlayerPrefs.GetInt ("MOB-INTRO-StrongHorn"));
		Assert.Contains ("Strong Horn", scene.Popups ());
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void J7_FloorClickWalksThePlayerThere ()
	{
		ArenaScene scene = ArenaScene.Load (Arena.Arena1);
		scene.Play ();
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
		var hits = new System.Collections.Generic.List<int> ();
		Messenger<CombatEvents, BaseUnit>.addListener (CombatEvents.OnPlayerHitEnemy, unit => hits.Add (unit.GetComponent<Health> ().GetHealth ()));
		scene.Click (horn.Model.transform.position);
		scene.Click (horn.Model.transform.position);
		Seconds (4f);
		Assert.Equal (new[] { 2, 1 }, hits);
		Assert.True (horn.IsDead ());
		Assert.Empty (scene.Active (Enemy.StrongHorn));
		Assert.Equal ("100", scene.scoreText.text);
		Assert.Empty (Engine.Exceptions);
	}
}
