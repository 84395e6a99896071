/*
 * Drives the in-arena HUD. It slides the heart, score, chain and pause elements between cached
 * on-screen and off-screen local positions, fades a time-freeze backdrop during specials and last
 * chain hits, and spawns pooled popup texts. Awake caches the positions, snaps everything to
 * hidden and waits for the arena intro to end. From then on, OnEndArenaIntro and OnBeginArenaOutro
 * swap each other's listeners, so the HUD alternates between a waiting state and a shown state.
 * Popup spawning is gated by a lockout flag that a timed callback clears, and the static entry
 * points all go through the instance set in Awake.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GamePlayUI : MonoBehaviour {

	/// <summary>
	/// Assigned in Awake. Every static Popup* method and LockoutPopupsFor dereference it, so they
	/// require a GamePlayUI to have awakened first.
	/// </summary>
	public static GamePlayUI instance;

	public PopupText popUpPrefab;
	public PopupText popUpPrefabSmall;
	public PopupText popUpPrefabSmallBackground;
	public PopupText popUpPrefabClearSightBonus;

	public Transform heart;
	public Transform score;
	public Transform chain;
	public Transform pause;

	public Color chainBackgroundFadeColor;
	public Color specialBackgroundFadeColor;

	public Renderer timeFreezeBackDrop;
	public TutorialBox tutorialBox;

	/// <summary>
	/// On-screen local positions captured in Awake and keyed by the four HUD transforms; ShowUI,
	/// WaitThenHide and ShowTutorialUI tween back to these.
	/// </summary>
	private Dictionary<Transform, Vector3> defaultPositions = new Dictionary<Transform, Vector3>();
	/// <summary>
	/// Off-screen targets one local unit away: heart up-left, score up, pause up-right. The chain's
	/// entry equals its default position, so hiding never moves it.
	/// </summary>
	private Dictionary<Transform, Vector3> hidePositions = new Dictionary<Transform, Vector3>();

	private ArenaController.ArenaNumber currentLevel;

	/// <summary>
	/// While true, each static Popup* method returns without spawning. lockoutPopupsFor sets it;
	/// UnlockPopups, OnShowStart, ShowUI and OnEndArenaIntro clear it.
	/// </summary>
	private bool _popupLockOut;
	
	void Awake() {
  
		instance = this;
		
		//-- Cache positions
		defaultPositions.Add(heart, heart.localPosition);
		defaultPositions.Add(score, score.localPosition);
		defaultPositions.Add(chain, chain.localPosition);
		defaultPositions.Add(pause, pause.localPosition);
		
		// Example: a heart at local (2, 3, 0) hides at (1, 4, 0).
		hidePositions.Add(heart, heart.localPosition + (Vector3.up + Vector3.left));
		hidePositions.Add(score, score.localPosition + Vector3.up);
		hidePositions.Add(chain, chain.localPosition);
		hidePositions.Add(pause, pause.localPosition + (Vector3.up + Vector3.right));
		
		// The first slide-in is triggered by the intro ending, not by Awake.
		Messenger<HighLevelEvents>.addListener(HighLevelEvents.OnEndArenaIntro, OnEndArenaIntro);

		// The backdrop is optional and the special listeners are only registered when it exists;
		// OnSpecialStarted and OnPlayerHitEnemy use it without a null check.
		if(timeFreezeBackDrop != null) {
			timeFreezeBackDrop.enabled = false;
			
			Messenger<CombatEvents, StylesUnlocks>.addListener(CombatEvents.OnSpecialStarted, OnSpecialStarted);
			Messenger<CombatEvents, StylesUnlocks>.addListener(CombatEvents.OnSpecialFinishedActive, OnSpecialFinishedActive);
		}
		
		// Snaps every element to its hide position with no tween, and hides the tutorial box, so
		// the HUD starts off-screen.
		OnHideStart(false);
	}

	void OnSpecialStarted(StylesUnlocks style) {
		
		timeFreezeBackDrop.enabled = true;

		float toOpacity = 0.5f;

		// Tints the backdrop with the special colour and fades it to half opacity over 0.125 s.
		timeFreezeBackDrop.material.color = specialBackgroundFadeColor;
		timeFreezeBackDrop.gameObject.FadeTo(toOpacity, 0.125f, 0f, true);

	}


	void OnSpecialFinishedActive(StylesUnlocks style) {

		// Passing null takes the unconditional branch of OnVerbInterrupted, so the end of a
		// special always fades the backdrop out.
		OnVerbInterrupted(null);

	}

	void OnPlayerHitEnemy(BaseUnit enemy) {

		// Only the last hit of a chain darkens the screen; any other hit clears the effect.
		if(Player.player.IsLastHitInChain()) {

			timeFreezeBackDrop.enabled = true;

			// Opacity grows with chain length: chain 0 gives 0.2, chain 5 gives 0.35, and chain 10
			// or more gives 0.5, since Mathf.Lerp clamps t to 0..1.
			float toOpacity = Mathf.Lerp(0.2f, 0.5f, Player.player.GetCurrentChain()/10f);
		
			timeFreezeBackDrop.material.color = chainBackgroundFadeColor;
			timeFreezeBackDrop.gameObject.FadeTo(toOpacity, 0.125f, 0f, true);
			
			// Both verb events route to OnVerbInterrupted, which removes these three listeners
			// again once the freeze ends.
			Messenger<CombatEvents, BaseMove>.addListener(CombatEvents.OnVerbInterrupted, OnVerbInterrupted);
			Messenger<CombatEvents, BaseMove>.addListener(CombatEvents.OnVerbCompleted, OnVerbInterrupted);
			
			Messenger<CombatEvents, BaseUnit, int>.addListener(CombatEvents.OnEnemyHitPlayer, OnEnemyHitPlayer);
		} else {
			OnVerbInterrupted(null);
		}
	}

	void OnVerbInterrupted(BaseMove move) {
		
		// Only a forced call (null) or an AttackRecoveryTarget move ends the freeze. Any other
		// verb leaves the backdrop and the listeners in place.
		if(move == null || move is AttackRecoveryTarget) {

			if(timeFreezeBackDrop != null) {
				// Stops a running fade-in first so it cannot fight the fade-out.
				iTween.Stop(timeFreezeBackDrop.gameObject);

				StartCoroutine("FadeTimeFreezeOut");
			}
			
  			// The listeners are removed even when there is no backdrop.
  			Messenger<CombatEvents, BaseMove>.removeListener(CombatEvents.OnVerbInterrupted, OnVerbInterrupted);
			Messenger<CombatEvents, BaseMove>.removeListener(CombatEvents.OnVerbCompleted, OnVerbInterrupted);
			
			Messenger<CombatEvents, BaseUnit, int>.removeListener(CombatEvents.OnEnemyHitPlayer, OnEnemyHitPlayer);
		}	
	}

	IEnumerator FadeTimeFreezeOut() {
		yield return null; //-- in case it was this verb that got interrupted (like finishing a dash)

		timeFreezeBackDrop.gameObject.FadeTo(0f, 0.125f, 0f, true);
		
		// Waits out the 0.125 s fade before disabling the renderer, so the fade is visible to its
		// end.
		yield return new WaitForSeconds(0.125f);

		timeFreezeBackDrop.enabled = false;
	}


	/// <summary>
	/// Drops only the verb-end listeners. OnEnemyHitPlayer stays subscribed and the backdrop stays
	/// up.
	/// </summary>
	void OnPlayerQuickChained() {

		Messenger<CombatEvents, BaseMove>.removeListener(CombatEvents.OnVerbInterrupted, OnVerbInterrupted);
		Messenger<CombatEvents, BaseMove>.removeListener(CombatEvents.OnVerbCompleted, OnVerbInterrupted);
	}
	
	
	void OnEnemyHitPlayer(BaseUnit enemy, int health) {

		OnVerbInterrupted(null);
	}

	void OnPauseGameplay() {
	}
	
	void OnUnpauseGameplay() {
	}
		
	internal void OnShowStart(bool animate)
	{
	
		// The level is read by ShowUI to choose between the tutorial layout and the gameplay
		// layout.
		currentLevel = ArenaController.Instance.CurrentLevel;

		UnlockPopups();
		
	}
	
	
	/// <summary>
	/// Builds two lines from the level enum: for example, a member with value 2 gives "Chapter 2",
	/// a line break, then the member's name.
	/// </summary>
	string GetTitleText() {

		string result = "Chapter "+((int)currentLevel)+System.Environment.NewLine;
		string second = currentLevel.ToString();
		
		return result + second;
	}
	
	void ShowUI() {

		UnlockPopups();
		
		float tweenTime = 0.5f;
		float tweenDelay = 0f;
		
		// The pause button always slides in; the other elements depend on the level.
		iTween.MoveTo(pause.gameObject, iTween.Hash("time", tweenTime, "delay", tweenDelay, "isLocal", true, "position", defaultPositions[pause], "easeType" , iTween.EaseType.easeInOutCubic));

		// The tutorial level brings in only the chain and the tutorial box, so heart and score
		// stay hidden.
		if(currentLevel == ArenaController.ArenaNumber.TutorialLevel) {
			ShowTutorialUI();
		} else {
			ShowGameplayUI();
		}
	}

	void ShowGameplayUI() {
		
		// Stops any tweens still running on these elements, such as an animated hide, and the
		// heart bar's coroutines before they are slid back in.
		iTween.Stop(heart.gameObject);
		heart.GetComponent<HeartBar>().StopAllCoroutines();
		
		iTween.Stop(score.gameObject);
		iTween.Stop(chain.gameObject);
		
		StartCoroutine("WaitThenHide");
	}
	
	//-- Want to not animate until the first frame is rendered
	IEnumerator WaitThenHide() {
		yield return new WaitForEndOfFrame();
		
		// Staggered entrance, each lasting 0.5 s: heart after 0.2 s, score after 0.4 s, chain
		// after 0.6 s.
		float tweenDelay = 0.4f;
		
		iTween.MoveTo(heart.gameObject, iTween.Hash("time", 0.5f, "delay", tweenDelay *0.5f, "isLocal", true, "position", defaultPositions[heart], "easeType" , iTween.EaseType.easeOutBack));
		iTween.MoveTo(score.gameObject, iTween.Hash("time", 0.5f, "delay", tweenDelay *1f, "isLocal", true, "position", defaultPositions[score], "easeType" , iTween.EaseType.easeInOutCubic));
		iTween.MoveTo(chain.gameObject, iTween.Hash("time", 0.5f, "delay", tweenDelay * 1.5f, "isLocal", true, "position", defaultPositions[chain], "easeType" , iTween.EaseType.easeOutBack));
	}
	
	/// <summary>
	/// Swaps listener sets: the intro listener is dropped and the pause, unpause and outro
	/// listeners are added. OnBeginArenaOutro does the reverse, so only one set is active at a
	/// time.
	/// </summary>
	void OnEndArenaIntro() {
		Messenger<HighLevelEvents>.removeListener(HighLevelEvents.OnEndArenaIntro, OnEndArenaIntro);
		
		Messenger<HighLevelEvents>.addListener(HighLevelEvents.OnPauseGameplay, OnPauseGameplay);
		Messenger<HighLevelEvents>.addListener(HighLevelEvents.OnUnpauseGameplay, OnUnpauseGameplay);
		Messenger<HighLevelEvents>.addListener(HighLevelEvents.OnBeginArenaOutro, OnBeginArenaOutro);
		
		_popupLockOut = false;
		
		ShowUI();
	}
	
	void OnBeginArenaOutro() {
		
		// Forces the backdrop fade and drops the combat listeners before the outro.
		OnVerbInterrupted(null);
		
		Messenger<HighLevelEvents>.removeListener(HighLevelEvents.OnPauseGameplay, OnPauseGameplay);
		Messenger<HighLevelEvents>.removeListener(HighLevelEvents.OnUnpauseGameplay, OnUnpauseGameplay);
		Messenger<HighLevelEvents>.removeListener(HighLevelEvents.OnBeginArenaOutro, OnBeginArenaOutro);
		
		// Re-arms the intro listener so the next arena shows the HUD again.
		Messenger<HighLevelEvents>.addListener(HighLevelEvents.OnEndArenaIntro, OnEndArenaIntro);
		
	}

	void ShowTutorialUI() {
		float tweenDelay = 0.4f;
		// The chain slides in after a 0.4 s delay.
		iTween.MoveTo(chain.gameObject, iTween.Hash("time", 0.5f, "delay", tweenDelay, "isLocal", true, "position", defaultPositions[chain], "easeType" , iTween.EaseType.easeOutBack));
	
		tutorialBox.ShowTutorial();
	}

	/// <summary>
	/// With animate false, all four elements snap to hidePositions at once. With true, heart, score
	/// and chain ease out after 0.2 s while pause leaves immediately.
	/// </summary>
	internal void OnHideStart(bool animate)
	{
		tutorialBox.HideTutorial(animate);
		
		if(animate) {

			float tweenDelay = 0.2f;
			
			iTween.MoveTo(heart.gameObject, iTween.Hash("time", 0.5f, "delay", tweenDelay, "isLocal", true, "position", hidePositions[heart], "easeType" , iTween.EaseType.easeInQuad));
			iTween.MoveTo(score.gameObject, iTween.Hash("time", 0.5f, "delay", tweenDelay, "isLocal", true, "position", hidePositions[score], "easeType" , iTween.EaseType.easeInQuad));
			iTween.MoveTo(chain.gameObject, iTween.Hash("time", 0.5f, "delay", tweenDelay, "isLocal", true, "position", hidePositions[chain], "easeType" , iTween.EaseType.easeInQuad));
			
			iTween.MoveTo(pause.gameObject, iTween.Hash("time", 0.5f, "delay", 0f, "isLocal", true, "position", hidePositions[pause], "easeType" , iTween.EaseType.easeInQuad));
		} else {

			foreach(Transform t in hidePositions.Keys) {
				t.localPosition = hidePositions[t];
			}

		}

	}
	
	public bool IsPopupLockedOut() {
		return _popupLockOut;
	}
	
	/// <summary>
	/// Each Popup* variant takes an instance of its own prefab from the pool at the HUD's position
	/// and rotation. While locked out, the text is dropped silently.
	/// </summary>
	public static void PopupTextSmall(string textToDisplay) {
		
		if(instance._popupLockOut) {
			return;
		}
		
		PopupText newPopUp = ObjectPoolManager.createPooled(instance.popUpPrefabSmall.gameObject, instance.transform.position, instance.transform.rotation).GetComponent<PopupText>();
		newPopUp.SetText(textToDisplay);
	}
	
	public static void PopupText(string textToDisplay) {
		
		if(instance._popupLockOut) {
			return;
		}
		
		PopupText newPopUp = ObjectPoolManager.createPooled(instance.popUpPrefab.gameObject, instance.transform.position, instance.transform.rotation).GetComponent<PopupText>();
		newPopUp.SetText(textToDisplay);
	}
	
	public static void PopupTextCenterWithBackground(string textToDisplay) {
		
		if(instance._popupLockOut) {
			return;
		}
			
		PopupText newPopUp = ObjectPoolManager.createPooled(instance.popUpPrefabSmallBackground.gameObject, instance.transform.position, instance.transform.rotation).GetComponent<PopupText>();
		newPopUp.SetText(textToDisplay);
		
		// Asks SlowMo for a factor of 0 lasting as long as the popup's animation clip.
		newPopUp.DoSlowMoForAnimDuration(0f);
	}

	public static void PopupTextClearSightBonus(string textToDisplay) {
		
		if(instance._popupLockOut) {
			return;
		}
			
		PopupText newPopUp = ObjectPoolManager.createPooled(instance.popUpPrefabClearSightBonus.gameObject, instance.transform.position, instance.transform.rotation).GetComponent<PopupText>();
		newPopUp.SetText(textToDisplay);
	}

	
	/// <summary>
	/// Static wrapper so callers need no instance reference.
	/// </summary>
	public static void LockoutPopupsFor(float duration) {
		instance.lockoutPopupsFor(duration);
	}
	
	void lockoutPopupsFor(float duration) {
		_popupLockOut = true;
		
		// The pending unlock is removed before a new one is added, so the most recent call's
		// duration decides when popups return.
		InvokeManager.Remove(UnlockPopups);
		InvokeManager.Add(UnlockPopups, duration);
	}
	
	void UnlockPopups()
	{
		_popupLockOut = false;
	}
}
