/*
 * Helper label that prompts the player to press a newly unlocked ability. After an ability intro
 * completes, it reparents under the matching AbilityButton, waits 5 s, then bobs and tilts in
 * view. It stays until that style's special is started or gameplay elements are cleared; either
 * one hides it and drops its listeners. The text is chosen per platform in Awake.
 */
using UnityEngine;
using System.Collections;

public class PressMeHelperText : MonoBehaviour {

	public string textForDesktop = "Click Me!";
	public string textForMobile = "Tap Me!";
	
	tk2dTextMesh text;
	AbilityButton[] allAbilitybuttons;
	Vector3 _localPositionAtStart;
	/// <summary>
	/// Set by AttachToStyle and compared in OnSpecialStarted.
	/// </summary>
	StylesUnlocks styleAssociated;
	
	void Awake() {
		text = GetComponent<tk2dTextMesh>();
		if(text != null) {
			if(Config.IsMobile()) {
				text.text = textForMobile;
			} else {
				text.text = textForDesktop;
			}
		}
		
		_localPositionAtStart = transform.localPosition;
	}
	
	void Start() {
		// Searches the grandparent's children once, at Start, so buttons added later are not
		// found.
		allAbilitybuttons = transform.parent.parent.GetComponentsInChildren<AbilityButton>();
		
		Messenger<HighLevelEvents>.addListener(HighLevelEvents.OnEndArenaIntro, OnEndArenaIntro);
		
		renderer.enabled = false;
	}

	void OnReset() {
		
		renderer.enabled = false;
		iTween.Stop(gameObject);

		// Removes the listeners added by OnEndArenaIntro and AttachToStyle. The intro listener
		// stays, so the next arena re-adds them.
		Messenger<HighLevelEvents>.removeListener(HighLevelEvents.OnClearGameplayElements, OnReset);
		
		Messenger<HighLevelEvents, StylesUnlocks>.removeListener(HighLevelEvents.OnAbilityIntroComplete, OnAbilityIntroComplete);
		Messenger<CombatEvents, StylesUnlocks>.removeListener(CombatEvents.OnSpecialStarted, OnSpecialStarted);
		
	}


	void OnEndArenaIntro() {

		Messenger<HighLevelEvents>.addListener(HighLevelEvents.OnClearGameplayElements, OnReset);

		Messenger<HighLevelEvents, StylesUnlocks>.addListener(HighLevelEvents.OnAbilityIntroComplete, OnAbilityIntroComplete);
	}

	void OnAbilityIntroComplete(StylesUnlocks styleUnlocked) {
		
		renderer.enabled = false;

		// Started by name so OnSpecialStarted can stop it by name.
		StartCoroutine("AttachToStyle", styleUnlocked);
	}

	IEnumerator AttachToStyle(StylesUnlocks styleUnlocked) {

		Messenger<CombatEvents, StylesUnlocks>.addListener(CombatEvents.OnSpecialStarted, OnSpecialStarted);

		styleAssociated = styleUnlocked;

		// Uses the first matching button; if none matches, the label keeps its current parent.
		for(int i = 0; i < allAbilitybuttons.Length; i++) {
			var button = allAbilitybuttons[i];
			
			if(button.styleAssociated == styleAssociated) {

				transform.parent = button.transform;
				// Reapplies the original local offset relative to the new parent.
				transform.localPosition = _localPositionAtStart;
				
				break;
			}
		}
		
		// If the special is used within these 5 s, the coroutine is stopped and the label never
		// appears.
		yield return new WaitForSeconds(5f);

		// Bobs 0.05 up in a ping-pong loop, starts tilted -18 degrees on z, and ping-pongs a
		// rotation tween.
		gameObject.MoveBy(Vector3.up * 0.05f, 0.25f, 0f, EaseType.easeOutCubic, LoopType.pingPong);
		transform.rotation = Quaternion.Euler(0f, 0f, -18f);
		gameObject.RotateTo(Vector3.forward * 0.1f, 0.5f, 0f, EaseType.easeOutBack, LoopType.pingPong);

		renderer.enabled = true;
	}
	
	void OnSpecialStarted(StylesUnlocks style) {
		
		if(style == styleAssociated) {
			StopCoroutine("AttachToStyle");
			OnReset();
		}
	}

}
