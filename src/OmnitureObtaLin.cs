/*
 * Reports game lifecycle events to the Omniture tracker and to GoogleAnalyticsHelper, and times
 * levels and player survival. Start creates the Omniture instance, loads or creates a persisted
 * visitor ID and subscribes the handlers to Messenger events. Every Track call depends on those
 * fields, so no handler should run before Start. Level time is kept as real-time segments:
 * _levelStartRealTime marks the open segment and _cumulativeLevelRealTimeStart sums the closed
 * ones. _startAliveTimeTracker is handed to ProgressModel on pause, quit, win and death.
 */
using System;
using UnityEngine;
using System.Collections;

public class OmnitureObtaLin : MonoBehaviour
{
    const string account = "YOUR_REPORT_SUITE_ID";
    const string propertyName = "obtalin";
    const string visitorNamespace = "examplebroadcaster";
    const string trackingServer = "webstat.tracker.example";
    const string category = "games";
    const string omnitureVisitorID = "Omniture Visitor ID";
		
	private static OmnitureObtaLin _omniSS;
	/// <summary>
	/// Falls back to a scene search until Start assigns the field. If no instance exists it returns
	/// null and searches again on the next access.
	/// </summary>
	public static OmnitureObtaLin Instance
	{
		get
		{
			if (_omniSS == null)
			{
				_omniSS = FindObjectOfType(typeof(OmnitureObtaLin)) as OmnitureObtaLin;
			}
			return _omniSS;
		}
	}
		
    public OmnitureObtaLin()
    {
        
    }

    private Omniture omniture;
    private float _levelStartRealTime;
    private float _cumulativeLevelRealTimeStart;
    private float _startAliveTimeTracker;
    string visitorID;

    void Start()
    {
        omniture = new Omniture(account, propertyName, visitorNamespace, trackingServer, category);
		_omniSS = this;
        // Reusing the stored ID keeps the same visitor across launches. The generator stores a new
        // ID under the same key.
        visitorID = PlayerPrefs.HasKey(omnitureVisitorID) ? PlayerPrefs.GetString(omnitureVisitorID) : GenerateOmnitureVisitorID();

        // ObtaLin has loaded
        omniture.Track(visitorID, new string[] { "event31" }, "game load");
        GoogleAnalyticsHelper.Log("game load");

        Messenger<HighLevelEvents>.addListener(HighLevelEvents.OnPauseGameplay, OnPauseGamePlay);
        Messenger<HighLevelEvents>.addListener(HighLevelEvents.OnUnpauseGameplay, OnUnpauseGameplay);
        Messenger<HighLevelEvents>.addListener(HighLevelEvents.OnPauseQuitGame, OnPauseQuitGame);
        Messenger<HighLevelEvents>.addListener(HighLevelEvents.OnEndArenaIntro, OnEndArenaIntro);
        Messenger<HighLevelEvents, BaseUnit>.addListener(HighLevelEvents.OnWinArenaByClearOut, OnWinArenaByClearOut);
        Messenger<HighLevelEvents>.addListener(HighLevelEvents.OnCompletedSinglePlayer, OnCompletedSinglePlayer);
        Messenger<HighLevelEvents, BaseUnit>.addListener(HighLevelEvents.OnPlayerDied, OnPlayerDied);
    }

    internal void TrackStartGame()
    {
        omniture.Track(visitorID, new string[] { "event31", "event10" }, "game starts");
        GoogleAnalyticsHelper.Log("game starts");
    }

    void OnPauseGamePlay()
    {
        // Closes the open segment: an intro ending at 10 s and a pause at 25 s add 15 s.
        _cumulativeLevelRealTimeStart += Time.realtimeSinceStartup - _levelStartRealTime;
         ProgressModel.Instance.IncrementPlayerAliveTime(_startAliveTimeTracker);
    }

    void OnUnpauseGameplay()
    {
        // Opens a new segment, so the paused span is not counted. Continuing the example,
        // unpausing at 40 s and winning at 50 s brings the level total to 25 s.
        _levelStartRealTime = Time.realtimeSinceStartup;
        _startAliveTimeTracker = Time.realtimeSinceStartup;
    }

    void OnPauseQuitGame()
    {
        ProgressModel.Instance.IncrementPlayerAliveTime(_startAliveTimeTracker);
    }

    void OnEndArenaIntro()
    {
        _startAliveTimeTracker = Time.realtimeSinceStartup;
        _levelStartRealTime = Time.realtimeSinceStartup;
        // Every level start or restart begins with no accumulated time.
        _cumulativeLevelRealTimeStart = 0;
        
        // Level 1 begins (every time level starts/restarts)
        string levelNumber = ((int)ArenaController.Instance.CurrentLevel).ToString();
        // The level number is passed as interactionDetails, so it ends the c30 and v30 values.
        omniture.Track(visitorID, new string[] { "event31" }, "game level starts", levelNumber);
        GoogleAnalyticsHelper.Log(string.Format("game level starts levelNumber {0}", (int)ArenaController.Instance.CurrentLevel));
    }

    void OnWinArenaByClearOut(BaseUnit enemy)
    {
        _cumulativeLevelRealTimeStart += Time.realtimeSinceStartup - _levelStartRealTime;

        ProgressModel.Instance.IncrementStoryTime(_cumulativeLevelRealTimeStart);
        ProgressModel.Instance.IncrementPlayerAliveTime(_startAliveTimeTracker);

        // Level complete (e.g. context starts at level 1, completes it)
        string levelNumber = ((int)ArenaController.Instance.CurrentLevel).ToString();
        // Truncated to whole seconds. With only the level time non-zero, Track sends the event5
        // form of products.
        int timeSpentInLevel = (int)_cumulativeLevelRealTimeStart;
        omniture.Track(visitorID, new string[] { "event31", "event43", "event5" }, "game level complete", levelNumber, timeSpentInLevel, 0);
        GoogleAnalyticsHelper.Log(string.Format("game level complete levelNumber {0}", (int)ArenaController.Instance.CurrentLevel));
    }

    void OnApplicationQuit()
    {
        // When paused, the open segment was already closed by OnPauseGamePlay, so it is added here
        // only during unpaused gameplay.
        if (MainGameScene.isInGameplay && !MainGameScene.paused) {
            ProgressModel.Instance.IncrementPlayerAliveTime(_startAliveTimeTracker);

            _cumulativeLevelRealTimeStart += Time.realtimeSinceStartup - _levelStartRealTime;
            ProgressModel.Instance.IncrementStoryTime(_cumulativeLevelRealTimeStart);
        }

        // Seconds since startup, truncated and sent as the game time, so products carries only
        // event6.
        int totalTime = (int)(Time.realtimeSinceStartup);
        omniture.Track(visitorID, new string[] { "event31", "event63", "event6" }, "game stopped", string.Empty, 0, totalTime);
        GoogleAnalyticsHelper.Log("game stopped");
        GoogleAnalyticsPlugin.StopTracking();
    }

    void OnCompletedSinglePlayer()
    {
        // Reads the level total as the last segment update left it. Both times being non-zero
        // selects the products form with event6 and event5.
        int timeSpentInLevel = (int)_cumulativeLevelRealTimeStart;
        int storyTime = (int)ProgressModel.Instance.GetTotalStoryTime();
        omniture.Track(visitorID, new string[] { "event31", "event13", "event6", "event5", "event43" }, "game complete", string.Empty, timeSpentInLevel, storyTime);
        GoogleAnalyticsHelper.Log("game complete");

        // Reset only after the report has been built from the total.
        ProgressModel.Instance.ResetStoryTime();
    }

    void OnPlayerDied(BaseUnit enemy)
    {
        // Alive time is updated before it is read, and reset only after the report.
        ProgressModel.Instance.IncrementPlayerAliveTime(_startAliveTimeTracker);

        float playerTime = ProgressModel.Instance.GetTotalPlayerAliveTime();
        int playerTimeInt = (int)playerTime;
        omniture.Track(visitorID, new string[] { "event31", "event30", "event6" }, "game over", string.Empty, 0, playerTimeInt);
        GoogleAnalyticsHelper.Log(string.Format("game over levelNumber {0}", (int)ArenaController.Instance.CurrentLevel));
        ProgressModel.Instance.ResetPlayerAlivetime();
    }

    private string GenerateOmnitureVisitorID()
    {
        string guid = System.Guid.NewGuid().ToString();
        // A new GUID string has 36 characters, and removing its four hyphens leaves 32 hex digits.
        guid = guid.Replace("-", string.Empty);
        PlayerPrefs.SetString(omnitureVisitorID, guid);
        return guid;
    }


    /// <summary>
    /// Polls the request every half second of scaled game time until it finishes, then logs the
    /// URL.
    /// </summary>
    IEnumerator MobileGoogleLog(string log)
    {
        WWW w = new WWW(log);

        while (!w.isDone)
        {
            yield return new WaitForSeconds(0.5f);
        }

        Debug.Log("Mobile Google Analytics Logging Call: " + log);
    }


}
