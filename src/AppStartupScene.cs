/*
 * Once the scene has finished showing, starts the app through AppManager.Instance.Init, first
 * setting up analytics with a per-platform tracking ID, except on mobile builds outside the
 * editor.
 */
using UnityEngine;

public class AppStartupScene : AbstractScene
{
	protected override void OnSceneShowComplete ()
	{
		base.OnSceneShowComplete ();
		
		if(Application.isEditor) {
			StartApp ();
		} else {
			if(Config.IsMobile())
			{
				StartMobileApp();	
			}
			else
			{
				StartApp ();	
			}
		}		
	}
	
	private void StartApp() {
		SetupGoogleAnalytics();
		AppManager.Instance.Init (this);
	}
	
	private void StartMobileApp()
	{
		AppManager.Instance.Init (this);
	}
	
	private void SetupGoogleAnalytics() {
		Debug.Log("Application Startup Scene starting Google Analytics");
		// Only web player, iPhone and Android get a tracking ID; other platforms, the editor
		// included, make no Init call.
		switch (Application.platform) {
			case RuntimePlatform.OSXWebPlayer:
			case RuntimePlatform.WindowsWebPlayer:
				GoogleAnalyticsHelper.Init ("UA-XXXXXXXX-6");
				break;
			case RuntimePlatform.IPhonePlayer:
				GoogleAnalyticsHelper.Init ("UA-XXXXXXXX-7");
				break;
			case RuntimePlatform.Android:
				GoogleAnalyticsHelper.Init ("UA-XXXXXXXX-8");
				break;
		}
	}
	
}
