/*
 * Builds analytics hit URLs and fires them from the hosting web page. The constructor stores the
 * account, server and naming fields. Each Track call rebuilds the base URL through
 * InitialiseRequestURL. That method puts the server, the account and a cache-bust timestamp in the
 * path and adds fixed parameters. Track then appends the event parameters it gathers in a
 * dictionary, and CreateQueryString turns both dictionaries into key=value pairs.
 * SendOmnitureRequest passes the finished URL to the page, which sends it only when running in the
 * web player.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Omniture
{
	
	private String account;
	private String propertyName;
	private String visitorNamespace;
	private String trackingServer;
	private string category;
	/// <summary>
	/// Rewritten at the start of every Track call, so it holds the base for the request currently
	/// being built.
	/// </summary>
	string requestBaseURL;

	
	
	
	
	public Omniture (String account,String propertyName,String visitorNamespace,string trackingServer,string category){
		this.account = account;
		this.propertyName = propertyName;
		this.visitorNamespace = visitorNamespace;
		this.trackingServer = trackingServer;
		this.category = category;


	}
	
	
	public void Track(string visitorID, string[] eventIDs, string interactionName, string interactionDetails = "", int levelTimeSeconds = 0, int gameTimeSeconds = 0) {
		// Rebuilding here gives each hit a fresh timestamp and a fresh cache-bust path segment.
		requestBaseURL = InitialiseRequestURL();
		
		string queryString = string.Empty;
		
		//Convert the event name to lowercase
		interactionName = interactionName.ToLower();
		
		// Each key is added once per call, and Dictionary.Add throws on a repeated key, so a new
		// parameter must not reuse one of these names.
		var requestParams = new Dictionary<string, string>();
		requestParams.Add("pageName", Uri.EscapeDataString(interactionName));
		requestParams.Add("vid", Uri.EscapeDataString(visitorID));
		requestParams.Add("events", Uri.EscapeDataString(String.Join(",", eventIDs)));
		requestParams.Add("c26", Uri.EscapeDataString(interactionName));
		requestParams.Add("v26", Uri.EscapeDataString("s.prop26"));
		requestParams.Add("c46", Uri.EscapeDataString(category + "|" + propertyName));
		requestParams.Add("v46", Uri.EscapeDataString(category + "|" + propertyName));
		requestParams.Add("c31", Uri.EscapeDataString(interactionName + "_" + propertyName));
		requestParams.Add("v31", Uri.EscapeDataString(interactionName + "_" + propertyName));
		
		// A null interactionDetails would throw here. The empty default selects the shorter
		// c30/v30 value, which has no trailing details part.
		if (interactionDetails.Length > 0) {
			requestParams.Add("c30", Uri.EscapeDataString(interactionName + "_" + propertyName + "_" + interactionDetails));
			requestParams.Add("v30", Uri.EscapeDataString(interactionName + "_" + propertyName + "_" + interactionDetails));
		}
		else {
			requestParams.Add("c30", Uri.EscapeDataString(interactionName + "_" + propertyName));
			requestParams.Add("v30", Uri.EscapeDataString(interactionName + "_" + propertyName));
		}
				
		// Zero means a time was not supplied, and the branches pick the products value by which
		// times are non-zero. With category games, property obtalin and only levelTimeSeconds 42,
		// the value before escaping is games;obtalin;;;event5=42; and with no times it is
		// games;obtalin;;;;.
		if( levelTimeSeconds != 0 && gameTimeSeconds != 0){
			requestParams.Add("products", Uri.EscapeDataString(category+";"+propertyName+";;;event6="+gameTimeSeconds+"|event5="+levelTimeSeconds+";;"));
		}
		else if (levelTimeSeconds != 0) {
			requestParams.Add("products", Uri.EscapeDataString(category+";"+propertyName+";;;event5="+levelTimeSeconds+";"));
		}
		else if (gameTimeSeconds != 0) {
			requestParams.Add("products", Uri.EscapeDataString(category+";"+propertyName+";;;event6="+gameTimeSeconds+";"));
		}
		else {
			requestParams.Add("products", Uri.EscapeDataString(category+";"+propertyName+";;;;"));
		}
		
		requestParams.Add("pev2", Uri.EscapeDataString(interactionName.ToLower()));
		requestParams.Add("pe", Uri.EscapeDataString("lnk_o"));

		// The base URL already ends with its own parameters after the question mark, so the event
		// parameters are joined to it with an ampersand.
		queryString = requestBaseURL + "&" + CreateQueryString(requestParams);

		//Debug Output of queryString
		if (UnityEngine.Application.isEditor)
			UnityEngine.Debug.Log(queryString);
		
		SendOmnitureRequest(queryString);
		
	}
	
	void SendOmnitureRequest(string requestURL)
	{
		
		// Outside the web player this does nothing, so no hit is sent on other platforms.
		if (Application.isWebPlayer)
		{
			
			// The script run in the page creates an image whose source is the URL plus the page
			// hostname (as c1 and v1) and AQE=1, so the browser issues the request as an image
			// load.
			Application.ExternalEval("new Image().src='"+requestURL+"&c1='+window.location.hostname+'&v1='+window.location.hostname+'&AQE=1';");
		}

	}
	
	/*
	 * Builds the base requestURL 
	 * Contains Mandatory Variables
	 * */
	string InitialiseRequestURL() {
		// The cache-bust segment is whole Unix seconds, so the path changes from one second to the
		// next.
		string requestURL = "http://" + this.trackingServer + "/b/ss/" + this.account + "/1/H.23.4/" + this.CreateCacheBustTimestamp() + "?";
		
		var requestParams = new Dictionary<string, string>();
		requestParams.Add("AQB", "1");
		requestParams.Add("ndh", "1");
		// The timestamp contains spaces, slashes and colons, so it is escaped. The other values
		// are passed as they are, with visitorNamespace used for both ns and server.
		requestParams.Add("t", Uri.EscapeDataString(DateTimeToOmnitureFormattedTimestamp(DateTime.UtcNow)));
		requestParams.Add("ce", "UTF-8");
		requestParams.Add("ns", this.visitorNamespace);
		requestParams.Add("cc", "GBP");
		requestParams.Add("ch", "Home");
		requestParams.Add("server", this.visitorNamespace);
		requestParams.Add("v", "N");
		requestParams.Add("k", "N");
		
		requestURL += CreateQueryString(requestParams);
		
		return requestURL;
	}
	
	string CreateCacheBustTimestamp() {
		return DateTimeToUnixTimestamp(DateTime.UtcNow).ToString();
	}
	
	/// <summary>
	/// Date and time to Unix timestamp conversion.
	/// </summary>
	double DateTimeToUnixTimestamp(DateTime dateTime)
	{
		// Rounds the seconds since the Unix epoch to a whole number. The caller passes
		// DateTime.UtcNow, so the local time zone does not shift the result.
		return Math.Round((dateTime - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds);
    }
	
	string DateTimeToOmnitureFormattedTimestamp(DateTime dateTime) {
		// The string is built from the local clock read at call time. serverOffset is UTC minus
		// local time, so a clock one hour ahead of UTC gives -60 minutes, prefix + and a suffix of
		// +60. Rounding to whole minutes absorbs the small gap between the separate clock reads.
		DateTime localMachineDateTime = DateTime.Now;
		DateTime serverDateTime = DateTime.Now.ToUniversalTime();
		DateTime timeNow = System.DateTime.Now;
        TimeSpan serverOffset = serverDateTime - timeNow;
		string prefix = serverOffset <= TimeSpan.Zero ? "+" : "-";
	    string finalOffsetDifference = prefix + Math.Round(Math.Abs(serverOffset.TotalMinutes));
		
	    // Space-separated parts: day/month/year without leading zeros on day and month, then
	    // 24-hour time, the 1-to-7 weekday from GetDayOfWeek, and the signed offset in minutes.
	    return localMachineDateTime.ToString("d/M/yyyy H:mm:ss") + " " + GetDayOfWeek(localMachineDateTime) + " " + finalOffsetDifference;
	}
	
	// for some reason, the omniture server expects a different param for dateTime.DayOfWeek
	int GetDayOfWeek(DateTime dt){
		if (dt.DayOfWeek == DayOfWeek.Sunday)
		{
			// Monday to Saturday keep their enum values 1 to 6, so the result ranges from 1 to 7.
			return 7;
		}
		return (int)dt.DayOfWeek;
	}
	
	string CreateQueryString(Dictionary<string, string> requestParams){
		
		ArrayList formattedRequestParams = new ArrayList();
		
		foreach (KeyValuePair<string, string> requestParam in requestParams){
			// Values are written unchanged, so callers must escape any that need it. An empty
			// dictionary yields an empty string.
			formattedRequestParams.Add(requestParam.Key + "=" + requestParam.Value);
			
			
			
		}
		
		
		return string.Join("&", (string[])formattedRequestParams.ToArray(typeof(string)));
	    
	}
}
