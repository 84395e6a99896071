/*
 * Holds build-wide constants and platform checks used across the game. The server URL is chosen by
 * matching the player's data path against known hosts, with an environment variable used when none
 * match. The camera helpers switch per-arena layers named WorldVis1 upward in a camera's culling
 * mask, and they use ArenaController's visualisation count as the number of arenas.
 */
using UnityEngine;

public static class Config
{
	//----------------------------------------------------------------------------------------------------------------
	// Public constants
	//----------------------------------------------------------------------------------------------------------------
	public const bool DEBUG = true;
	public const bool SOMETHIN_ELSE_BUILD = true;

	/// <summary>
	/// AppManager reads these at startup; 60 gives a physics step of 1/60, about 0.0167 seconds.
	/// </summary>
	public const int FRAME_RATE = 60;
	public const int PHYSICS_FRAME_RATE = 60;
	
	public const int CUTSCENE_PAGE_LENGTH = 4;
	public const int CUTSCENE_LINE_LENGTH = 55;

	public const int TUTORIAL_LINE_LENGTH = 50;
	public const int POWERS_LINE_LENGTH = 50;
	public const int FLAGS_MESSAGE_LINE_LENGTH = 50;


	public const string GOOGLE_SETTINGS_ID_WEB = "YOUR_GA_TRACKING_ID_WEB";
	public const string GOOGLE_SETTINGS_ID_IOS = "YOUR_GA_TRACKING_ID_IOS";
	public const string GOOGLE_SETTINGS_ID_ANDROID = "YOUR_GA_TRACKING_ID_ANDROID";


	public const string HOST_MOBILE = "mobile.app.";

	public const string HOST_LIVE = "www.game-live.example";
	public const string SERVER_URL_LIVE = "http://www.game-live.example/clearsight/backend/";

	public const string HOST_STAGE = "stage.studio.example";
	public const string SERVER_URL_STAGE = "http://stage.studio.example/game2/backend/";

	public const string HOST_LOCAL = "game2.frontend.example";
	public const string SERVER_URL_LOCAL = "http://game2.backend.example/";


	public const string APPLE_APPSTORE_URL = "http://itunes.apple.com/gb/app/linkem/id420380231?mt=8";
	public const string GOOGLE_PLAY_URL = "https://play.google.com/store/apps/details?id=air.obtalin";

	//----------------------------------------------------------------------------------------------------------------
	// Public properties
	//----------------------------------------------------------------------------------------------------------------
	public static string serverURL
	{
		get
		{
			// In web player builds the data path holds the hosting URL, so the first host it
			// contains decides the server; live is checked first, then stage, then local.
			string site = Application.dataPath;
			if ( site.Contains( HOST_LIVE ) ) return SERVER_URL_LIVE;
			if ( site.Contains( HOST_STAGE ) ) return SERVER_URL_STAGE;
			if ( site.Contains( HOST_LOCAL ) ) return SERVER_URL_LOCAL;
			// Returns null when no host matched and the variable is not set.
			return System.Environment.GetEnvironmentVariable( "GAME_SERVER_URL" );
		}
	}
	public static bool onSite { get; set; }


	public static bool IsMobile ()
	{
		return Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer;
	}


	public static bool IsDesktop ()
	{
		return Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.OSXPlayer;
	}


	public static bool IsMouseBasedPlatform ()
	{
		// Web players, editors and desktop standalone players count as mouse-based; mobile
		// platforms do not.
		return Application.platform == RuntimePlatform.OSXWebPlayer || Application.platform == RuntimePlatform.WindowsWebPlayer || Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.OSXPlayer;
	}


	public static string GetMobileDevice ()
	{
		if ( Application.platform == RuntimePlatform.Android ) return "android";
		else if ( Application.platform == RuntimePlatform.IPhonePlayer ) return "ios";

		// Every platform other than Android and iOS falls through to this value.
		return "unknown";
	}


	public static void SetWorldVisibleOnCamera ( ArenaController.ArenaNumber levelID, Camera cam )
	{
		// Layer names are 1-based and arena numbers are 0-based: arena 2 shows WorldVis3 and hides
		// every other WorldVis layer.
		for ( int i = 0; i < ArenaController.Instance.levelVisualizations.Length; ++i )
		{
			if ( i == (int)levelID )
				cam.cullingMask = ( (LayerMask)cam.cullingMask ).AddToMask( "WorldVis" + (i + 1).ToString() );
			else
				cam.cullingMask = ( (LayerMask)cam.cullingMask ).RemoveFromMask( "WorldVis" + (i + 1).ToString() );
		}
	}
	
	
	/// <summary>
	/// Removes every arena layer from the mask, so the camera shows no arena visuals.
	/// </summary>
	public static void SetAllWorldsInvisibleOnCamera ( Camera cam )
	{
		for ( int i = 0; i < ArenaController.Instance.levelVisualizations.Length; ++i )
		{
			cam.cullingMask = ( (LayerMask)cam.cullingMask ).RemoveFromMask( "WorldVis" + (i + 1).ToString() );
		}
	}
}
