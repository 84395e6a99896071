/*
 * End-of-arena message. Winning by clear-out or dying sets the text and arms allowShow; showing
 * the screen hides the renderer, and the next hide fades the text in over 1 s.
 */
using UnityEngine;

public class MessageText : MonoBehaviour {

	tk2dTextMesh textMesh;
	bool allowShow = false;
	
	void Start() {
		textMesh = GetComponent<tk2dTextMesh>();
		
		Messenger<HighLevelEvents, BaseUnit>.addListener(HighLevelEvents.OnWinArenaByClearOut, OnWinArena);
		Messenger<HighLevelEvents, BaseUnit>.addListener(HighLevelEvents.OnPlayerDied, OnPlayerDied);
	}
	
	void OnWinArena(BaseUnit b) {
		allowShow = true;
		textMesh.text = "Arena Cleared!";
	}
	
	void OnPlayerDied(BaseUnit killer) {
		allowShow = true;
		textMesh.text = "You Were Overwhelmed...";
	}
	
	internal void OnShowStart (bool animate) {
		renderer.enabled = false;
	}

	internal void OnHideStart(bool animate)
	{
		if(allowShow) {
			allowShow = false;
			
			// ValueTo calls OnUpdateColor with values from 0 to 1 over 1 s. allowShow is cleared
			// first, so each win or death plays the fade once.
			iTween.ValueTo(gameObject, iTween.Hash("from", 0f, "to", 1f, "time", 1, "onupdate","OnUpdateColor"));
		}
	}
	
	void OnUpdateColor(float amount) {
		// The renderer is re-enabled on the first update and alpha follows the tweened amount.
		renderer.enabled = true;
		textMesh.color = Color.white.Transparency(amount);
		textMesh.Commit();
	}
}
