/*
 * Starts the app from an AppStartup scene and runs ten frames, then checks that MainGame was
 * loaded exactly once, the models exist, STORY_LEVEL was saved and no exceptions were recorded.
 */
using UnityEngine;
using Xunit;

public class StartupTests : GameTest
{
	internal static void LoadFirstScene ()
	{
		Engine.RegisterScene ("AppStartup", () =>
		{
			var go = new GameObject ("AppStartup");
			go.AddComponent<AppStartupScene> ();
			go.AddComponent<ApplicationMain> ();
		});
		Engine.LoadScene ("AppStartup");
	}

	[Fact]
	public void J1_StartUpCreatesTheModelsAndLoadsMainGameOnce ()
	{
		int loads = 0;
		// MainGame must be registered before startup runs, because startup loads it during the
		// frames that follow.
		Engine.RegisterScene ("MainGame", () =>
		{
			loads++;
			var go = new GameObject ("MainGame");
			go.AddComponent<SoundEffects> ();
			go.AddComponent<MainGameScene> ().prefabEnemies = new BaseUnit[0];
		});
		LoadFirstScene ();
		Frames (10);

		Assert.Equal ("MainGame", Engine.LoadedSceneName);
		// Any count above one means startup loaded MainGame more than once.
		Assert.Equal (1, loads);
		Assert.NotNull (TextModel.Instance);
		Assert.NotNull (ProgressModel.Instance);
		Assert.NotNull (Object.FindObjectOfType (typeof (NetworkModel)));
		Assert.True (PlayerPrefs.HasKey ("STORY_LEVEL"));
		Assert.Empty (Engine.Exceptions);
	}
}
