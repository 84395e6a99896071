/*
 * Chooses a startup path by platform when the scene starts. The macOS standalone player only
 * switches to a 1280x720 windowed resolution, and every other platform sets up analytics. Pressing
 * S at any time saves a screenshot.
 */
using UnityEngine;

public class ApplicationMain : MonoBehaviour
{
	void Start ()
	{
		if ( Application.isEditor )
			StartApp();
		else if ( Application.platform == RuntimePlatform.OSXPlayer )
			StartStandaloneApp();
		else
			StartApp();
	}
	

	private void StartApp ()
	{
		SetupGoogleAnalytics();
	}


	private void StartStandaloneApp ()
	{
		Screen.SetResolution( 1280, 720, false, 60 );
	}
	
	
	private void SetupGoogleAnalytics ()
	{
		// Platforms not listed, such as the Windows standalone player, set up no analytics.
		switch ( Application.platform )
		{
		case RuntimePlatform.OSXEditor:
		case RuntimePlatform.OSXWebPlayer:
		case RuntimePlatform.WindowsWebPlayer:
		case RuntimePlatform.WindowsEditor:
			GoogleAnalyticsHelper.Init( Config.GOOGLE_SETTINGS_ID_WEB );
			break;
		
		case RuntimePlatform.IPhonePlayer:
			GoogleAnalyticsHelper.Init( Config.GOOGLE_SETTINGS_ID_IOS );
			break;
		
		case RuntimePlatform.Android:
			GoogleAnalyticsHelper.Init( Config.GOOGLE_SETTINGS_ID_ANDROID );
			break;
		}
	}


	void Update ()
	{
		// Capture the game world
		if ( Input.GetKeyDown(KeyCode.S) )
		{
			// The timestamp is whole seconds, so two presses within one second produce the same
			// file name.
			string path = Application.persistentDataPath + "/ObtaLinScreenShot" + ( (int)Time.realtimeSinceStartup ).ToString() + ".png";
			// A supersize factor of 2 writes the image at twice the screen resolution.
			Application.CaptureScreenshot( path, 2 );
			
			Debug.Log( "Screen capping:" + path );
		}
	}
}
