// Stand-in for the native Google Analytics plugin (global namespace): each call is recorded in GoogleAnalyticsPlugin.calls and logged.
using System.Collections.Generic;
using UnityEngine;

public static class GoogleAnalyticsPlugin
{
	public static readonly List<string> calls = new List<string>();

	static GoogleAnalyticsPlugin()
	{
		Engine.OnReset += () => calls.Clear();
	}

	static void Record(string call)
	{
		calls.Add(call);
		Debug.Log("GoogleAnalyticsPlugin." + call);
	}

	public static void StartGoogleTracker(string id)
	{
		Record("StartGoogleTracker(" + id + ")");
	}

	public static void GoogleLog(string page)
	{
		Record("GoogleLog(" + page + ")");
	}

	public static void StopTracking()
	{
		Record("StopTracking()");
	}
}
