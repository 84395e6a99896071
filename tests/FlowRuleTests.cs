// The rules the menu and arena jobs rest on: overlays open side by side, a screen request made while the screen hides,
// a request for the loaded scene, the object pool handing a returned object out again, and pooled effects returning
// after each playback.
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class FlowRuleTests : GameTest
{
	static void Post (OverlayMessage message, OverlayName name) { Messenger<OverlayMessage, OverlayName>.postMessage (message, name); }

	static bool Near (Transform a, Transform b) { return Vector3.Distance (a.position, b.position) < 0.5f; }

	[Fact]
	public void OverlaysOpenSideBySideAndClosingAClosedOneDoesNothing ()
	{
		MenuScene menu = MenuScene.Start ();
		var posted = new List<string> ();
		Messenger<OverlayMessage, OverlayName>.addListener (OverlayMessage.Open, n => posted.Add ("Open " + n));
		Messenger<OverlayMessage, OverlayName>.addListener (OverlayMessage.Close, n => posted.Add ("Close " + n));

		Post (OverlayMessage.RequestOpen, OverlayName.HelpMenu);
		Seconds (1.5f);
		Assert.True (MenuScene.IsOpen (menu.title));
		Assert.True (MenuScene.IsOpen (menu.help));
		Assert.True (Near (menu.world.screenCamera, menu.world.helpCameraPosition));

		// Opening the open title again still posts Open: the menu world turns its camera back to the title.
		Post (OverlayMessage.RequestOpen, OverlayName.TitleMenu);
		Seconds (1.5f);
		Assert.True (Near (menu.world.screenCamera, menu.world.titleCameraPosition));

		// Closing the closed story menu posts Close but does not hide it: its buttons stay where they are.
		Vector3 at = menu.story.continueButton.transform.localPosition;
		Post (OverlayMessage.RequestClose, OverlayName.StoryMenu);
		Seconds (1.5f);
		Assert.Equal (at, menu.story.continueButton.transform.localPosition);
		Assert.Equal (new[] { "Open HelpMenu", "Open TitleMenu", "Close StoryMenu" }, posted);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void ARequestWhileTheScreenHidesShowsOnlyTheLatestScreen ()
	{
		MenuScene menu = MenuScene.Start ();
		Camera score = null, firstTime = null;
		Engine.Compose (() =>
		{
			GameObject s = new GameObject ("ScoreWorld");
			s.AddComponent<EndlessModeScoreScreen> ().rotationHandle = new GameObject ("ScoreTurntable");
			(score = new GameObject ("ScoreCamera").AddComponent<Camera> ()).transform.parent = s.transform;
			GameObject f = new GameObject ("FirstTimeSurvivalWorld");
			f.AddComponent<FirstTimeSurvivalModeScreen> ().rotationHandle = new GameObject ("Turntable");
			(firstTime = new GameObject ("FirstTimeCamera").AddComponent<Camera> ()).transform.parent = f.transform;
		});

		Messenger<ScreenMessage, ScreenName>.postMessage (ScreenMessage.Request, ScreenName.ScoreWorld);
		Frames (5);
		// The menu world takes half a second to hide.
		Messenger<ScreenMessage, ScreenName>.postMessage (ScreenMessage.Request, ScreenName.FirstTimeSurvivalWorld);
		Seconds (1f);

		Assert.Equal (new[] { ScreenName.MenuWorld, ScreenName.FirstTimeSurvivalWorld }, menu.entered);
		Assert.True (firstTime.enabled);
		Assert.False (score.enabled);
		Assert.False (MenuScene.IsOpen (menu.world));
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void ARequestForTheLoadedSceneDoesNotReloadIt ()
	{
		MenuScene.Start ();
		MainGameScene scene = MainGameScene.instance;

		Messenger<SceneMessage, SceneName>.postMessage (SceneMessage.Request, SceneName.MainGame);
		Frames (5);
		Assert.True (scene);
		Assert.Same (scene, MainGameScene.instance);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void AReturnedObjectIsHandedOutAgainOnce ()
	{
		GameObject prefab = Engine.CreatePrefab ("Icon");
		ClearSightAvaillabilityIcon icon = prefab.AddComponent<ClearSightAvaillabilityIcon> ();
		icon.coin = icon.outline = prefab.AddComponent<MeshRenderer> ();
		GameObject first = ObjectPoolManager.createPooled (prefab);
		Frames (2);

		ObjectPoolManager.destroyPooled (first);
		ObjectPoolManager.destroyPooled (first);
		Assert.False (first.active);
		Assert.Equal (0, ObjectPoolManager.getNumActivePooledObjectsByPrefab (prefab));

		GameObject again = ObjectPoolManager.createPooled (prefab);
		GameObject other = ObjectPoolManager.createPooled (prefab);
		Assert.Same (first, again);
		Assert.NotSame (first, other);
		Assert.True (again.active);
		Assert.Equal (2, ObjectPoolManager.getNumActivePooledObjectsByPrefab (prefab));

		// OnSpawn reached the reused icon too: it listens again for the clear-out, which returns both icons.
		Frames (2);
		Messenger<HighLevelEvents>.postMessage (HighLevelEvents.OnClearGameplayElements);
		Assert.Equal (0, ObjectPoolManager.getNumActivePooledObjectsByPrefab (prefab));
		Assert.False (again.active || other.active);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void APooledEffectReturnsToThePoolAfterEveryPlaybackWhenItsFlagIsSet ()
	{
		GameObject pooled = Engine.CreatePrefab ("Puff"), kept = Engine.CreatePrefab ("Glow");
		foreach (GameObject prefab in new[] { pooled, kept })
		{
			prefab.AddComponent<Animation> ().clip = new AnimationClip { length = 1f };
			prefab.AddComponent<PlayAnimOnEnable> ().DestroyPooledAfterPlayBack = prefab == pooled;
		}
		GameObject puff = ObjectPoolManager.createPooled (pooled), glow = ObjectPoolManager.createPooled (kept);
		Seconds (1.5f);
		Assert.False (puff.active);
		Assert.True (glow.active);

		Assert.Same (puff, ObjectPoolManager.createPooled (pooled));
		Seconds (1.5f);
		Assert.False (puff.active);
		Assert.Empty (Engine.Exceptions);
	}
}
