/*
 * Gameplay scene root. It publishes itself as the static instance, initializes AppManager and
 * fills the object pool with enemy prefabs. Static flags track whether play is active and paused.
 * OnEndArenaIntro enters play and listens for pause; OnBeginArenaOutro leaves play and waits for
 * the next intro. The pause and unpause handlers swap listeners, so only one of them is registered
 * at a time. The pause key, losing focus and the application being paused all go through TryPause.
 */
using UnityEngine;

public class MainGameScene : AbstractScene 
{
	public MobDirector mobDirectorPrefab;
	
	public BaseUnit[] prefabEnemies;
	public static MainGameScene instance { get; private set; } // Leaving as a property in case I want to modify the getter logic in the future
	public static bool paused { get; private set; }
	public static bool pauseMenuCompleted { get; set; } // Settable because it is reset to false on pause and unpause
	public static bool isInGameplay { get; private set; }

	public KeyCode pauseButton = KeyCode.P;

	public override void Awake()
	{
		instance = this;
		AppManager.Instance.Init(this);
		SlowMo.StopSlow();
		base.Awake();

		PreloadEnemies();
	}

	public override void Start()
	{
		isInGameplay = false;
		paused = false; 
		pauseMenuCompleted = false;
		
		Messenger<HighLevelEvents>.addListener(HighLevelEvents.OnEndArenaIntro, OnEndArenaIntro);

		base.Start();
	}

	public void PreloadEnemies()
	{
		SoundEffects.Instance.Mute();
		// Mutes sound, then creates and destroys three pooled copies of each prefab that is not a
		// Tigger, so instances exist in the pool before play.
		for(int i = 0; i < prefabEnemies.Length; i++)
		{
			BaseUnit unit = prefabEnemies[i];
			if( !(unit is Tigger) )
			{
				// Instantiate the object and then destroy it
				for(int j = 0; j < 3; j++)
				{
					GameObject pooled = ObjectPoolManager.createPooled(unit.gameObject);
					ObjectPoolManager.destroyPooled(pooled, 0.01f);
				}
			}
		}
	}

	void OnEndArenaIntro()
	{
		// Registered once per arena: it removes itself here, and OnBeginArenaOutro adds it back.
		isInGameplay = true;
		Messenger<HighLevelEvents>.removeListener( HighLevelEvents.OnEndArenaIntro, OnEndArenaIntro);
		Messenger<HighLevelEvents>.addListener( HighLevelEvents.OnPauseGameplay, OnPauseGameplay);
		Messenger<HighLevelEvents>.addListener( HighLevelEvents.OnBeginArenaOutro, OnBeginArenaOutro);
	}
	void OnBeginArenaOutro()
	{
		isInGameplay = false;
		Messenger<HighLevelEvents>.removeListener( HighLevelEvents.OnBeginArenaOutro, OnBeginArenaOutro);
		Messenger<HighLevelEvents>.removeListener( HighLevelEvents.OnPauseGameplay, OnPauseGameplay);
		Messenger<HighLevelEvents>.removeListener( HighLevelEvents.OnUnpauseGameplay, OnUnpauseGameplay);

		Messenger<HighLevelEvents>.addListener( HighLevelEvents.OnEndArenaIntro, OnEndArenaIntro);
	}

	public void TryPause()
	{
		// Pausing needs active play, a time scale that is not already 0 and a living player; the
		// request itself is a posted event.
		if( isInGameplay && 
		   Time.timeScale != 0 && 
		   !Player.player.IsDead())
		{
			if( !paused )
			{
				Messenger<HighLevelEvents>.postMessage(HighLevelEvents.OnPauseGameplay);
			}
		}
	}

	public void TryUnpause()
	{
		// Unpausing also needs pauseMenuCompleted, which the handlers below reset and other code
		// sets.
		if( isInGameplay && paused && pauseMenuCompleted)
		{
			Messenger<HighLevelEvents>.postMessage(HighLevelEvents.OnUnpauseGameplay);
		}
	}

	void OnPauseGameplay()
	{
		pauseMenuCompleted = false;
		paused = true;
		// From here until unpause, OnPauseGameplay is not registered, so a second pause event does
		// nothing.
		Messenger<HighLevelEvents>.addListener( HighLevelEvents.OnUnpauseGameplay, OnUnpauseGameplay);
		Messenger<HighLevelEvents>.removeListener( HighLevelEvents.OnPauseGameplay, OnPauseGameplay);

		// Tell the overlay to open
		Messenger<OverlayMessage, OverlayName>.postMessage( OverlayMessage.RequestOpen, OverlayName.Pause);
		Time.timeScale = 0.0f;

		// Hackish way to get around pausing while in Slow Mo
		Time.fixedDeltaTime = 100f;
	}

	void OnUnpauseGameplay()
	{
		Messenger<HighLevelEvents>.removeListener( HighLevelEvents.OnUnpauseGameplay, OnUnpauseGameplay);
		Messenger<HighLevelEvents>.addListener( HighLevelEvents.OnPauseGameplay, OnPauseGameplay);

		// Don't set isInGameplay because the other Unpuase responders handle that
		pauseMenuCompleted = false;
		paused = false;
		
		SlowMo.StopSlow();
	}
	
	void OnApplicationPause(bool pause)
	{
		if( pause )
		{
			if( !paused && isInGameplay)
			{
				TryPause();
			}
		}
	}

	void OnApplicationFocus(bool focus)
	{
		if( !focus )
		{
			if( !paused && isInGameplay)
			{
				TryPause();
			}
		}
	}

	void OnGUI()
	{
		if( Event.current.type == EventType.KeyDown )
		{
			if( isInGameplay && Event.current.keyCode == pauseButton )
			{
				if( !paused )
				{
					instance.TryPause();
				}
				else
				{
					// When already paused, the pause key closes the help and pause overlays
					// instead of posting the unpause event.
					Messenger<OverlayMessage, OverlayName>.postMessage(OverlayMessage.RequestClose, OverlayName.HelpMenu);
					Messenger<OverlayMessage, OverlayName>.postMessage(OverlayMessage.RequestClose, OverlayName.Pause);
				}
			}
		}
	}
}
