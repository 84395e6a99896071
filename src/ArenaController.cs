/*
 * Runs the arena intro and outro sequences for the active level, driven by Messenger events that
 * Awake subscribes to. Awake gathers one FloorButton and one ArenaSettings per levelVisualizations
 * entry, indexed by the ArenaNumber cast to int, then hides every floor button. An intro shows the
 * current world, plays "<Level>_Intro" on IntroAnimations and schedules floor-button activation
 * and OnIntroAnimComplete, which posts OnEndArenaIntro. An outro picks the win or lose clip,
 * schedules a fade and then OnOutroAnimComplete, which posts OnEndArenaOutro. _pauseQuit is shared
 * between these handlers: OnPauseQuitGame sets it and each intro clears it.
 */
using System.Collections.Generic;
using UnityEngine;

public class ArenaController : MonoBehaviour
{
	/// <summary>
	/// Values double as array indexes into the per-level arrays, and their names build clip names,
	/// e.g. Arena2 becomes "Arena2_Intro", so order and spelling matter.
	/// </summary>
	public enum ArenaNumber
	{
		TutorialLevel,
		Arena1,
		Arena2,
		Arena3,
		Arena4,
		Arena5,
		EndlessModeLevel,
		Magazine01,
		Magazine02,
		Magazine03,
		Magazine04,
		Magazine05,
		Magazine06,
		Magazine07,
		Magazine08,
		Magazine09,
		Magazine10,
		Magazine11,
		Magazine12,
		Magazine13,
		Magazine14,
		Magazine15,
		Magazine16,
		Magazine17,
		Magazine18,
		Magazine19,
		Magazine20,
		Magazine21,
		Magazine22,
		Magazine23,
		Magazine24,
		Magazine25,
		Magazine26,
		Magazine27,
		Magazine28,
		Magazine29,
		Magazine30,
		MaxLevel,
	}

	public ArenaNumber CurrentLevel;
	public ArenaNumber PreviousLevel;

	/// <summary>
	/// Entries follow ArenaNumber order; each needs a FloorButton in its children and ArenaSettings
	/// on itself, because Awake and later methods dereference both.
	/// </summary>
	public GameObject[] levelVisualizations = new GameObject[6];

	public Animation IntroAnimations;
	public ParticleSystem ClearSightTeleporterEffect;

	private ArenaSettings[] arenaSettings;
	private FloorButton[] floorButtons;
	public GameObject IntroPlayerModel;

	/// <summary>
	/// Assigned in Awake, so the most recently awakened instance wins.
	/// </summary>
	public static ArenaController Instance { get; private set; }

	/// <summary>
	/// When true, the next outro counts as a loss even if the player is alive.
	/// </summary>
	bool _pauseQuit;
	public Transform AnimatedCameraBone;
	
	void Awake()
	{
		Instance = this;

		Messenger<HighLevelEvents>.addListener(HighLevelEvents.OnClearGameplayElements, OnReset);
		Messenger<HighLevelEvents>.addListener(HighLevelEvents.OnBeginArenaIntro, OnBeginArenaIntro);
		Messenger<HighLevelEvents>.addListener(HighLevelEvents.OnEndArenaIntro, OnEndArenaIntro);

		Messenger<HighLevelEvents>.addListener(HighLevelEvents.OnBeginArenaOutro, OnBeginArenaOutro);
		Messenger<HighLevelEvents>.addListener(HighLevelEvents.OnPauseQuitGame, OnPauseQuitGame);

		arenaSettings = new ArenaSettings[levelVisualizations.Length];

		floorButtons = new FloorButton[levelVisualizations.Length];

		for ( int i = 0; i < levelVisualizations.Length; i++)
		{
			floorButtons[i] = levelVisualizations[i].GetComponentInChildren<FloorButton>();
			arenaSettings[i] = levelVisualizations[i].GetComponent<ArenaSettings>();
		}


		for ( int i = 0; i < levelVisualizations.Length; i++)
		{
			floorButtons[i].gameObject.SetActiveRecursively(true);
		}


		DisableAllFloorPlates();
		SetOutroModels(false);
		ClearSightTeleporterEffect.SetEmission(false, true);
	}


	void Start()
	{
	}

	public bool IsCurrentLevelActive()
	{
		// True only after ActivateCurrentLevelFloorButtons has run for this level, since every
		// other path turns the buttons off.
		return floorButtons[(int)CurrentLevel].gameObject.active;
	}
	

	public void GotoLevel(ArenaNumber level)
	{
		PreviousLevel = CurrentLevel;
		CurrentLevel = level;
	}

	void OnShowStart(bool animate)
	{
	}

	void OnHideComplete()
	{
		DisableAllFloorPlates();

		// Cancels pending callbacks so a hidden arena does not later fade or end its intro.
		InvokeManager.Remove(StartFade);
		InvokeManager.Remove(OnIntroAnimComplete);

		HideAllWorlds();
	}

	void OnBeginArenaIntro()
	{
		ShowCurrentWorld();
		ClearSightTeleporterEffect.SetEmission(false, true);




		SetOutroModels(true);

		_pauseQuit = false;


		if (IntroAnimations != null)
		
		{
			// Undoes the repositioning a losing outro applies to this transform.
			IntroAnimations.transform.ResetToParent ();
			string animName = CurrentLevel.ToString() + "_Intro";

			if (IntroAnimations[animName] != null)
			{
				IntroAnimations.Rewind(animName);
				IntroAnimations.Play(animName);
				
				// Removing first keeps a restarted intro from ending twice.
				InvokeManager.Remove(OnIntroAnimComplete);
				InvokeManager.Add(OnIntroAnimComplete, IntroAnimations[animName].length); 
				// For a 5 s clip, buttons turn on at 4 s and the intro ends at 5 s.
				InvokeManager.Add(ActivateCurrentLevelFloorButtons, IntroAnimations[animName].length - 1f);
			}
			else
			{
				Debug.Log("Missing anim on World: " + animName);
				
				InvokeManager.Remove(OnIntroAnimComplete);
				InvokeManager.Add(OnIntroAnimComplete, 3f); 
			}
		}
		else
		{
			ActivateCurrentLevelFloorButtons();
		}
	}

	void OnIntroAnimComplete()
	{
		IntroAnimations.Stop(CurrentLevel.ToString() + "_Intro");
		IntroAnimations.Rewind(CurrentLevel.ToString() + "_Intro");
		Messenger<HighLevelEvents>.postMessage(HighLevelEvents.OnEndArenaIntro);

		SetOutroModels(false);
	}


	void SetOutroModels(bool enable)
	{
		// Renderers on objects carrying a Skybox are left as they are.
		foreach (Renderer rend in AnimatedCameraBone.gameObject.GetComponentsInChildren<Renderer>())
		{
			if (rend.gameObject.GetComponent<Skybox>() == null)
			{
				rend.enabled = enable;
			}
		}
		
		foreach (Renderer rend in IntroPlayerModel.gameObject.GetComponentsInChildren<Renderer>())
		{
			rend.enabled = enable;
		}
	}

	void OnPauseQuitGame()
	{
		_pauseQuit = true;
	}

	void OnBeginArenaOutro()
	{
		// A win needs the player alive and no pause-quit during this arena.
		bool winning = !Player.player.IsDead() && !_pauseQuit;

		if (winning)
		{
			SetOutroModels(true);
			if (IntroAnimations != null)
				IntroAnimations.transform.ResetToParent();
			ClearSightTeleporterEffect.SetEmission(true, true);
			ClearSightTeleporterEffect.Play();
		}
		else if (IntroAnimations != null)
		{
			// On a loss, the animation root moves to the player's position, passed through FlatY,
			// with its rotation cleared.
			IntroAnimations.transform.position = Player.player.transform.position.FlatY();
			IntroAnimations.transform.localRotation = Quaternion.identity;
		}

		if (IntroAnimations != null)
		{
			string outroSuffix  = winning ? "_Outro_Win" : "_Outro_Lose";

			// Outro clip names always use the Arena1 prefix, whatever the current level.
			string animName = ArenaNumber.Arena1.ToString() + outroSuffix;

			if (IntroAnimations[animName] != null)
			{
				IntroAnimations.Rewind(animName);
				IntroAnimations.Play(animName);
			
				// Starts the fade FadeOverlay.showTimeLength before the clip ends; e.g. a 6 s clip
				// with a 1 s show time fades at 5 s.
				InvokeManager.Add(StartFade, IntroAnimations[animName].length - FadeOverlay.showTimeLength);
				
				InvokeManager.Add(OnOutroAnimComplete, IntroAnimations[animName].length);
			}
			else
			{
				Debug.LogWarning("Missing anim on World: " + animName);
				InvokeManager.Add(StartFade, 3f - FadeOverlay.showTimeLength);
				
				InvokeManager.Remove(OnOutroAnimComplete);
				InvokeManager.Add(OnOutroAnimComplete, 3f);
			}
		}
		else
		{
			StartFade();
			InvokeManager.Remove(OnOutroAnimComplete);
			// Without animations, the fade starts at once and the outro ends half a second after
			// the fade's show time.
			InvokeManager.Add(OnOutroAnimComplete, FadeOverlay.showTimeLength + 0.5f);
		}
	}

	void StartFade()
	{
		if (CurrentLevel == ArenaNumber.EndlessModeLevel)
		{
			Messenger<OverlayMessage, OverlayName>.postMessage(OverlayMessage.RequestOpen, OverlayName.Fade);
		}
		else
		{
			Messenger<OverlayMessage, OverlayName>.postMessage(OverlayMessage.RequestOpen, OverlayName.Fade);
		}
	}
	void OnOutroAnimComplete()
	{
		// Recomputed here so the clip stopped matches the one OnBeginArenaOutro chose, as long as
		// the player state and _pauseQuit have not changed in between.
		bool winning = !Player.player.IsDead() && !_pauseQuit;

		string outroSuffix  = winning ? "_Outro_Win" : "_Outro_Lose";

		string animName = ArenaNumber.Arena1.ToString() + outroSuffix;


		if (IntroAnimations != null && IntroAnimations[animName] != null)
		{
			IntroAnimations.Stop(animName);
			IntroAnimations.Rewind(animName);
		}
		else if (IntroAnimations != null)
		{
			// Without a named clip, stops and rewinds every clip instead.
			IntroAnimations.Stop();
			IntroAnimations.Rewind();
		}
		Messenger<HighLevelEvents>.postMessage(HighLevelEvents.OnEndArenaOutro);

		ClearSightTeleporterEffect.SetEmission(false, true);

		if (IntroAnimations != null)
			IntroAnimations.transform.ResetToParent ();

		SetOutroModels(false);
	}

	public Transform GetAnimatedBone()
	{
		return AnimatedCameraBone;
	}

	void OnEndArenaIntro()
	{
	}

	void ActivateCurrentLevelFloorButtons()
	{
		// Turns on only the current level's button and switches all others off.
		int i = (int) CurrentLevel;
		for ( int j = 0; j < levelVisualizations.Length; j++)
		{
			floorButtons[j].gameObject.SetActiveRecursively(j == i);
		}
	}

	void ShowCurrentWorld()
	{
		int i = (int) CurrentLevel;
		for ( int j = 0; j < arenaSettings.Length; j++)
		{
			// Same rule for worlds: only the current level's ArenaSettings object stays active.
			arenaSettings[j].gameObject.SetActiveRecursively( j == i );
		}
	}
	
	void HideAllWorlds()
	{
		for ( int j = 0; j < arenaSettings.Length; j++)
		{
			arenaSettings[j].gameObject.SetActiveRecursively(false);
		}
	}

	void OnReset()
	{
		DisableAllFloorPlates();
	}


	void DisableAllFloorPlates()
	{
		for ( int j = 0; j < levelVisualizations.Length; j++)
		{
			floorButtons[j].gameObject.SetActiveRecursively(false);
		}
	}

	internal Transform GetBeautyCamera()
	{
		// CurrentLevel must be below levelVisualizations.Length here and wherever it indexes these
		// arrays.
		return arenaSettings[(int)CurrentLevel].arenaBeautyCamera;
	}

	internal Color GetCameraColor()
	{
		return arenaSettings[(int)CurrentLevel].cameraColor;
	}
}
