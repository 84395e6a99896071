/*
 * Heart health bar, built on TweenBar, whose fill tweens to health divided by StartHealth on
 * damage and on regen, with particles and a punch or shake. Damage and regen listeners are added
 * when the intro ends and removed at the outro, which also stops running bump coroutines. Both
 * handlers restore the Awake position and unit scale and stop the other effect before starting
 * their own, so repeated events don't accumulate offsets.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HeartBar : TweenBar
{
	public Vector3 _localPosOnAwake;
	public int particleAmount;
	private ParticleSystem particleEmitterSystem;

	
	void Awake(){
		// Snapshot of the resting position, used to undo shakes.
		_localPosOnAwake = transform.localPosition;
	}
	
	protected override void Start() {
		
		// Resolved in Start; both health handlers emit through it, so they require Start to have
		// run.
		particleEmitterSystem = transform.FindChild<ParticleSystem>("heart_fill_mask.ParticlesEmitter");
		
		Messenger<HighLevelEvents>.addListener(HighLevelEvents.OnEndArenaIntro,OnEndArenaIntro);
		Messenger<HighLevelEvents>.addListener(HighLevelEvents.OnBeginArenaOutro,OnBeginArenaOutro);
		base.Start();
	}
	
	void OnEndArenaIntro() {
		Messenger<CombatEvents, BaseUnit, int>.addListener(CombatEvents.OnEnemyHitPlayer, OnEnemyHitPlayer);
		Messenger<CombatEvents, int>.addListener(CombatEvents.OnHealthRegenABit, OnHealthRegenABit);
		
		// The bar refills to full at the start of each arena.
		barValue = 1f;
		UpdateBarValue();
	}
	
	void OnBeginArenaOutro() {
		
		StopCoroutine("ShakeAfter");
		StopCoroutine("RegenBump");

		Messenger<CombatEvents, BaseUnit, int>.removeListener(CombatEvents.OnEnemyHitPlayer, OnEnemyHitPlayer);
		Messenger<CombatEvents, int>.removeListener(CombatEvents.OnHealthRegenABit, OnHealthRegenABit);
	}
	
	void OnEnemyHitPlayer(BaseUnit enemy, int health) {
		iTween.Stop(gameObject);

		Debug.Log("OnEnemyHitPlayer: Health Bar");
		
		// Example: 3 health of a StartHealth of 5 gives 0.6. The float cast keeps integer division
		// from truncating the value to 0.
		float toBar = health / (float)Player.player.health.StartHealth;
		
		TweenBarToValue(toBar);
		particleEmitterSystem.Emit(particleAmount);
		transform.localPosition = _localPosOnAwake;
		transform.localScale = Vector3.one;
		
		// Stops both effects so only the damage shake runs.
		StopCoroutine("ShakeAfter");
		StopCoroutine("RegenBump");
		
		StartCoroutine("ShakeAfter");
	}
	
	IEnumerator ShakeAfter() {
		// Waits until the end of the frame, resets scale and rotation, then punches the scale by
		// 10 over 0.75 s.
		yield return new WaitForEndOfFrame();
		transform.localScale = Vector3.one;
		transform.localRotation = Quaternion.identity;

		gameObject.PunchScale( Vector3.one * 10f, 0.75f, 0f);
		if(Player.player.health.GetHealth() > 0 && ArenaController.Instance.CurrentLevel != ArenaController.ArenaNumber.EndlessModeLevel) {
		}
	}


	void OnHealthRegenABit(int health) {
		
		float toBar = health / (float)Player.player.health.StartHealth;

		TweenBarToValue(toBar);
		particleEmitterSystem.Emit(particleAmount);
		iTween.Stop(gameObject);
		
		transform.localPosition = _localPosOnAwake;
		transform.localScale = Vector3.one;

		StopCoroutine("ShakeAfter");
		StopCoroutine("RegenBump");
		
		StartCoroutine("RegenBump");
	}

	IEnumerator RegenBump() {
		yield return new WaitForEndOfFrame();
		Debug.Log("Regen Bump: Health Bar");

		// If gameplay ended during the wait, the bump is skipped.
		if(!MainGameScene.isInGameplay) {
			StopCoroutine("ShakeAfter");
			StopCoroutine("RegenBump");
		} else {
			transform.localScale = Vector3.one; //-- reset to potential end regular heart beat bump while regening

			gameObject.PunchScale( Vector3.one * 3f, 0.5f, 0f);
			gameObject.ShakePosition( Vector3.up * 0.25f, 0.25f, 0f);
		}
	}
}
