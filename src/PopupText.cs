/*
 * Pooled popup text. On spawn it plays its clip at normal speed and returns itself to the pool
 * when the clip completes. While spawned, it listens for its dismiss button, which doubles
 * playback speed and ends slow motion unless the game is paused. The listener is added in OnSpawn
 * and removed in OnUnSpawn.
 */
using UnityEngine;
using System;

public class PopupText : MonoBehaviour {
	
	public PopupText popupPrefab;

	Animation anim;
	tk2dTextMesh[] texts;

	public Button dismissButton;

	void Awake() {
		anim = animation;
		// Cached once, because pooled instances are reused across spawns.
		texts = GetComponentsInChildren<tk2dTextMesh>();
	}
	
	void OnSpawn(){
		// Resets the speed, since a dismissal on a previous use may have doubled it.
		anim[anim.clip.name].speed = 1f;
		StartCoroutine(anim.Play(anim.clip.name, false, OnAnimationComplete));

		Messenger<InputMessage, Button>.addListener(InputMessage.ButtonReleasedInsideClickedButton, OnButtonClicked);
	}
	
	void OnAnimationComplete() {
		anim.Stop();
		// Rewinds so the next spawn starts from the first frame.
		anim.Rewind();
		
		ObjectPoolManager.destroyPooled(gameObject);
	}
	
	internal void SetText (string textToDisplay) {
		foreach(tk2dTextMesh textMesh in texts) {
			
			// The child holding this fixed label keeps it; every other text mesh gets the new
			// string.
			if(textMesh.text == "ClearSight " + System.Environment.NewLine + "Bonus:") {
				continue;
			}
			
			textMesh.text = textToDisplay;
			textMesh.Commit();
		}
	}
		
	public void DoSlowMoForAnimDuration(float slowFactor) {
		
		// The slow lasts one clip length.
		SlowMo.Slow(slowFactor, anim.clip.length, true);

	}
	
	private void OnButtonClicked(Button b) {

		if(b == dismissButton) {
			
			// Slow motion is left alone while the game is paused; the popup only speeds up.
			if(!MainGameScene.paused) {
				SlowMo.StopSlow();
			}
			
			anim[anim.clip.name].speed = 2f;
		
		}
	}
	
	void OnUnSpawn() {
		Messenger<InputMessage, Button>.removeListener(InputMessage.ButtonReleasedInsideClickedButton, OnButtonClicked);
	}
}
