/*
 * Score readout that counts from the displayed value to the player's current score over 0.5 s. The
 * count restarts whenever the score is incremented or an arena intro begins. The main text shows
 * the grouped number, and childText shows the same number left-padded from the "000,000"
 * placeholder.
 */
using UnityEngine;
using System.Collections;

public class ScoreText : MonoBehaviour {


	tk2dTextMesh text;
	public tk2dTextMesh childText;
	
	int currentValue;
	int targetValue;
	float endCountUpTime;
	
	/// <summary>
	/// Length of each count in seconds.
	/// </summary>
	float countUpTime = 0.5f;

	void Awake() {
		text = GetComponent<tk2dTextMesh>();
	}

	void Start () {
		
		Messenger<HighLevelEvents>.addListener(HighLevelEvents.OnBeginArenaIntro, OnBeginArenaIntro);
		Messenger<ScoreEvents, int>.addListener(ScoreEvents.OnScoreIncremented, OnScoreIncremented);
		
		OnScoreChanged();
	}
	
	void OnBeginArenaIntro() {
		OnScoreChanged();
	}
	
	void OnScoreIncremented(int enemyScore) {
		OnScoreChanged();
	}
	
	void OnScoreChanged() {
		targetValue = Player.player.score.GetScore();

		text.color = Color.white;
		
		StopCoroutine("CountTo");
		StartCoroutine("CountTo");
	}
	
	IEnumerator CountTo() {
		// Starts from whatever is currently shown, so an interrupted count resumes without a jump.
		int startScore = currentValue;

		endCountUpTime = countUpTime+Time.time;
		
		string emptyText = "000,000";
		
		Color startColor = Color.white;
		// A falling score starts red and fades to white.
		if(currentValue > targetValue) {
			startColor = Color.red;
		}
		
		while(endCountUpTime > Time.time) {
			
			float toLerpBy = Mathf.Clamp01((endCountUpTime - Time.time) / countUpTime);
			
			// Ease-out, where t = 1 − r² and r is the remaining fraction. Halfway through, r = 0.5
			// gives t = 0.75, so a count from 0 to 1000 shows 750.
			toLerpBy = 1f - (toLerpBy * toLerpBy);
			
			int scoreNow = (int)Mathf.Lerp(startScore, targetValue, toLerpBy);

			text.color = Color.Lerp(startColor, Color.white, toLerpBy);
			
			// N0 inserts group separators, for example 12345 becomes "12,345" under a culture
			// using commas. The width of 11 pads on the left and Trim removes that padding.
			string numericString = string.Format("{0,11:N0}",scoreNow);
			numericString = numericString.Trim();
				
			text.text = numericString;			
			text.Commit();
			
			// "12,345" is 6 characters, so one placeholder character is prepended: "012,345".
			// Longer numbers get no padding because of Mathf.Max(0, …).
			childText.text = emptyText.Substring(0, Mathf.Max(0, emptyText.Length - numericString.Length)) + numericString;
			childText.Commit();
			
			currentValue = scoreNow;
			
			yield return null;
		}
		
		// After the loop, the exact target is written, since the last lerped frame can fall short
		// of it.
		yield return null;
		currentValue = targetValue;

		text.color = Color.white;

		string finalNumericString = string.Format("{0,11:N0}",currentValue);
		finalNumericString = finalNumericString.Trim();
			
		childText.text = emptyText.Substring(0, Mathf.Max(0, emptyText.Length - finalNumericString.Length)) + finalNumericString;
		childText.Commit();
		
		text.text = finalNumericString;
		text.Commit();
	}
}
