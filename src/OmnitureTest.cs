/*
 * Holds a second set of tracker settings and a visitor ID generator matching OmnitureObtaLin's.
 * Start is empty, so nothing here runs on its own.
 */
using System;
using UnityEngine;

public class OmnitureTest : MonoBehaviour
{
	const string account = "YOUR_TEST_REPORT_SUITE_ID";
	const string propertyName = "obtalin";
	const string visitorNamespace = "examplebroadcaster";
	const string trackingServer = "webstat.tracker.example";
	const string category = "games";
	
	const string omnitureVisitorID = "Omniture Visitor ID";
	
	void Start () {
	}
	
	string GenerateOmnitureVisitorID(){
		string guid = System.Guid.NewGuid().ToString();
		guid = guid.Replace("-","");
		PlayerPrefs.SetString(omnitureVisitorID, guid);
		
		return guid;
	}
	
}
