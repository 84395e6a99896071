/*
 * Builds Google Analytics style __utma and __utmz cookie strings from visit data kept in
 * PlayerPrefs, then starts the native tracker. Init must run first and in a set order. It stores
 * the account, referrer and search-engine table, then builds __utma, which loads or creates the
 * stored visitor ids and bumps the visit count. After that it builds __utmz, which reuses those
 * ids and that count to sort the visit into direct, search or referral. Log only forwards a page
 * name to the plugin.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public static class GoogleAnalyticsHelper
{
	/// <summary>
	/// Marks "no referrer"; SetCookieUTMZ treats a referrer equal to this as a direct visit.
	/// </summary>
	private const string EMPTY_VALUE = "-";
	static Dictionary<string, string> _searchEngines;
	
	private static bool _initialised = false;
	private static string _accountID;
	private static string _utmhidRandom;
	private static int _utVisits;
	private static string _utCookie;
	private static string _utRandom;
	private static string _utFirst;
	private static string _utPrevious;
	private static string _utToday;
	private static string _utma;
	private static string _utmz;
	private static string _utReferrer;
 	
    public static void Init(string accountID)
    {
		Debug.Log ("Init Google Analytics using" + accountID);
		_initialised = true;
		_utReferrer = EMPTY_VALUE;
		_accountID = accountID;
		_utmhidRandom = UnityEngine.Random.Range(1000000000, 2000000000).ToString();
		InitSearchSources();
		
		SetCookieUTMA();
		SetCookieUTMZ();

		//Application Names (mobile)
		GoogleAnalyticsPlugin.StartGoogleTracker(accountID);
	}
	
	public static void Log(string page)
	{
		GoogleAnalyticsPlugin.GoogleLog(page);
	}
	
	/// <summary>
	/// Counts whole seconds from 1 Jan 1970 to local now, with the fraction dropped. For example, 1
	/// day 2 h 3 min 4 s gives ((24+2)*60+3)*60+4 = 93784.
	/// </summary>
	private static long GetEpochTime()
	{
		DateTime dtNow = DateTime.Now;
		DateTime dtStart = Convert.ToDateTime("1/1/1970 0:00:00 AM");
		TimeSpan s = dtNow.Subtract(dtStart);
		long timeStamp = ((s.Days*24+s.Hours)*60+s.Minutes)*60+s.Seconds;

		return timeStamp;
	}
	
	private static void SetCookieUTMA()
	{
		// The presence of the cookie key decides whether this is a returning device whose stored
		// ids are reused or a first run that creates and saves new ones.
		if(PlayerPrefs.HasKey("GA-Cookie"))
		{
			_utCookie = PlayerPrefs.GetString("GA-Cookie");
			_utRandom = PlayerPrefs.GetString("GA-Random");
			_utFirst = PlayerPrefs.GetString("GA-First");
			_utPrevious = PlayerPrefs.GetString("GA-Previous");
			_utVisits = PlayerPrefs.GetInt("GA-Visits");
		}
		else
		{
			_utCookie = UnityEngine.Random.Range(10000000, 99999999).ToString();
			_utRandom = UnityEngine.Random.Range(1000000000, 2000000000).ToString();	
			// On a first run the first-visit and previous-visit times are the same, and the count
			// starts at 0 so the increment below makes it 1.
			_utFirst = _utPrevious = GetEpochTime().ToString();
			_utVisits = 0;
			
			try
			{
				PlayerPrefs.SetString("GA-Cookie", _utCookie);
				PlayerPrefs.SetString("GA-Random", _utRandom);				
				PlayerPrefs.SetString("GA-First", _utFirst);
			}
			catch(PlayerPrefsException ppe)
			{
				Debug.Log (ppe);
			}
		}
		
		// Today's time is saved as GA-Previous, so the next launch reads it back as the previous
		// visit.
		_utToday = GetEpochTime().ToString();
		_utVisits++;	
		
		try
		{
			PlayerPrefs.SetString("GA-Previous", _utToday);
			PlayerPrefs.SetInt("GA-Visits", _utVisits);
		}
		catch(PlayerPrefsException ppe)
		{
			Debug.Log (ppe);
		}
        
		// With cookie 12345678, random 1500000000, times F, P, T and 3 visits, this gives
		// "__utma=12345678.1500000000.F.P.T.3;".
		_utma = "__utma=" + _utCookie + "." + _utRandom + "." + _utFirst + "." + _utPrevious + "." + _utToday + "." + _utVisits  + ";";
	}
	
	private static void SetCookieUTMZ()
	{			
		string campaign = string.Empty;
		string utmcct = "/";
		string visitLabel = "GA-Visits-Direct";
		int visitCount = 0;

		// Init sets the referrer to "-" just before this runs, so the direct branch is the one
		// taken.
		string source = _utReferrer;
		source = source.Replace("http://", string.Empty);
		source = source.Replace("https://", string.Empty);
		
		if(source.Contains("/"))
		{
			utmcct = source.Substring(source.IndexOf('/'));
			source = source.Substring(0, source.IndexOf('/'));
		}
			
		if(_utReferrer == EMPTY_VALUE)
		{
			campaign = "utmcsr=(direct)|utmccn=(direct)|utmcmd=(none);";
			visitLabel = "GA-Visits-Direct";
		}
		else
		{
			if(IsSearchSource(source))
			{
				string utmcsr = GetSearchSource(source).Key;
				// The query is cut from the engine's parameter to the next '&'. For example,
				// "q=cats&x=1" leaves "cats".
				string query = utmcct.Substring(utmcct.IndexOf(GetSearchSource(source).Value + "="));
				
				if(query.Contains("="))
				{
					query = query.Substring(query.IndexOf('=') + 1);
				}
				
				if(query.Contains("&"))
				{
					query = query.Substring(0, query.IndexOf('&'));
				}
				
				campaign = "utmcsr=" + utmcsr + "|utmccn=(organic)|utmcmd=organic|utmctr=" + query + ";";
				visitLabel = "GA-Visits-Search";
			}
			else
			{
				if(utmcct.Contains("?"))
				{
					utmcct = utmcct.Substring(0, utmcct.IndexOf('?'));
				}
				campaign = "utmcsr=" + source + "|utmccn=(referral)|utmcmd=referral|utmcct=" + utmcct + ";";
				visitLabel = "GA-Visits-Referral";
			}
		}
		
		// Each kind of visit has its own stored counter, separate from the overall GA-Visits
		// count.
		visitCount = PlayerPrefs.GetInt(visitLabel, 0);
		visitCount++;
		
		try
		{
			PlayerPrefs.SetInt(visitLabel, visitCount);
		}
		catch(PlayerPrefsException ppe)
		{
			Debug.Log (ppe);
		}
		
        // The fields are the visitor cookie, the current time, the overall visit number, the count
        // for this kind of visit, and the campaign text.
        _utmz = "__utmz=" + _utCookie + "." + GetEpochTime() + "." + _utVisits + "." + visitCount + "." + campaign;
        Debug.Log(_utmz);
    }
	
	/// <summary>
	/// True when the string contains an engine's name and also that engine's query parameter
	/// followed by "=".
	/// </summary>
	private static bool IsSearchSource(string source)
	{
		foreach(KeyValuePair<string,string> searchEngine in _searchEngines)
		{
			if(source.Contains(searchEngine.Key) && source.Contains(searchEngine.Value + "="))
			{
				return true;
			}
		}
		
		return false;
	}
	
	private static KeyValuePair<string,string> GetSearchSource(string source)
	{
		foreach(KeyValuePair<string,string> searchEngine in _searchEngines)
		{
			if(source.Contains(searchEngine.Key) && source.Contains(searchEngine.Value + "="))
			{
				return searchEngine;
			}
		}
		// When nothing matches, the pair has null Key and Value.
		return new KeyValuePair<string, string>();
	}

	private static void InitSearchSources()
	{
		_searchEngines = new Dictionary<string, string>();
		
		_searchEngines.Add("google", "q");
		_searchEngines.Add("yahoo", "p");
		_searchEngines.Add("bing", "q");		
	}
}
