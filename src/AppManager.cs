using UnityEngine;

public class AppManager : MonoBehaviour
{
	private bool _startupComplete;

	
	public static AppManager Instance
	{
		get
		{
			if( !_instance )
			{
				_instance = FindObjectOfType(typeof(AppManager)) as AppManager;
				
				if ( !_instance ) 
				{
					GameObject manager = new GameObject("AppManager");
					_instance = manager.AddComponent<AppManager>();
					DontDestroyOnLoad(manager);
				}
			}
			return _instance;
		}
	}
	private static AppManager _instance;


	void Awake ()
	{
		// Caps the frame rate at 60 frames for the game. The actual frame rate can be less.
		Application.targetFrameRate = Config.FRAME_RATE;

		// This sets physics to update on the 60th second interval
		Time.fixedDeltaTime = 1.0f / Config.PHYSICS_FRAME_RATE;


		// Add singletons that don't exist in the scene yet
		new Cheats();

		if ( Config.IsMobile() )
		{
			gameObject.AddComponent<KeyboardManager>();
		}
		
		gameObject.AddComponent<TextModel>();
		gameObject.AddComponent<ProgressModel>();
		gameObject.AddComponent<NetworkModel>();
		gameObject.AddComponent<OmnitureObtaLin>();
	}
	

	public void Init ( AbstractScene scene )
	{
		if ( !_startupComplete )
		{
			_startupComplete = true;
			
			// Request the main game scene
			Messenger<SceneMessage, SceneName>.postMessage( SceneMessage.Request, SceneName.MainGame );
		}
	}
}
