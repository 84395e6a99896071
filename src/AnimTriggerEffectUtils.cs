/*
 * Receives animation event calls that spawn pooled particle effects at named positions, play
 * sounds and post cutscene messages. The puff position transforms double as markers. Their
 * renderers are hidden when a cutscene begins and switched on when their effect plays. Effects
 * spawn only in play mode.
 */
using UnityEngine;

public class AnimTriggerEffectUtils : MonoBehaviour {

	public ParticleSystem eyesGlowPrefab;
	public Transform eyesGlowPosition;
	public ParticleSystem smokePuffPrefab;
	public Transform FearLinePosition;
	public Transform StrongHornPosition;
	public Transform HowlerPosition;
	public Transform IceApePosition;
	public Transform VerminPosition;
	public ParticleSystem FireWorksPrefab;
	public Transform FireWorksPosition;


	void Start()
	{
		Messenger<HighLevelEvents, CutSceneStyles>.addListener(HighLevelEvents.OnBeginCutScene, OnBeginCutScene);
	}
	
	private void OnBeginCutScene(CutSceneStyles style)
	{
		// The fireworks and eye-glow positions are not hidden here.
		FearLinePosition.renderer.enabled = false;
		StrongHornPosition.renderer.enabled = false;
		HowlerPosition.renderer.enabled = false;
		IceApePosition.renderer.enabled = false;
		VerminPosition.renderer.enabled = false;
	}
	
	//called from anim curve
	void GlowEyes()
	{
		TriggerEffect(eyesGlowPrefab, eyesGlowPosition, false);
	}
	
	void TriggerFearLinePuff()
	{
		TriggerEffect(smokePuffPrefab, FearLinePosition, true);
	}
	
	void TriggerStrongHornPuff()
	{
		TriggerEffect(smokePuffPrefab, StrongHornPosition, true);
	}
	
	void TriggerHowlerPuff()
	{
		TriggerEffect(smokePuffPrefab, HowlerPosition, true);
	}
	
	void TriggerIceApePuff()
	{
		TriggerEffect(smokePuffPrefab, IceApePosition, true);
	}
	
	void TriggerVerminPuff()
	{
		TriggerEffect(smokePuffPrefab, VerminPosition, true);
	}
	
	void TriggerFireWorks()
	{
		TriggerEffect(FireWorksPrefab, FireWorksPosition, true);
	}
	
	//FX
	void TriggerEffect(ParticleSystem particlePrefab, Transform targetOrientation, bool usePrefabsRotation)
	{
		// The log runs even outside play mode, because the play-mode check comes after it.
		Debug.Log("Triggering effect for end game animation:" + (particlePrefab != null ? particlePrefab.name : "null"));
		if(Application.isPlaying)
		{
			// A missing prefab or position skips the effect and leaves the marker's renderer as it
			// was.
			if(particlePrefab == null || targetOrientation == null)
			{
				return;
			}
			// With the prefab's rotation, the effect is parented to the position and follows it.
			// Otherwise it takes the position's rotation and stays where it spawned.
			if(usePrefabsRotation)
			{
				ParticleSystem particle = ObjectPoolManager.createPooled(particlePrefab.gameObject, targetOrientation.position, particlePrefab.transform.rotation).GetComponent<ParticleSystem>();
				particle.PlayAndRemovePooledEffect();
				particle.transform.parent = targetOrientation;
			}
			else
			{
				ParticleSystem particle = ObjectPoolManager.createPooled(particlePrefab.gameObject, targetOrientation.position, targetOrientation.rotation).GetComponent<ParticleSystem>();
				particle.PlayAndRemovePooledEffect();
			}
			
			// Reveals the marker that OnBeginCutScene hid.
			targetOrientation.renderer.enabled = true;
		}
	}


	//Sound
	void TriggerSound(AudioClip effect)
	{
		if(Application.isPlaying)
		{
			if(effect != null)
			{
				SoundEffects.Instance.PlayFX(effect);
			}
		}
	}
	
	void HoldUp()
	{
		// Posted at HoldUp events; AnimationEventsData looks up the times of events with this
		// name.
		Messenger<AnimationEvents>.postMessage(AnimationEvents.OnAnimReachedCutscenePause);
	}
	
	void ShowConversationBox()
	{
		Messenger<AnimationEvents>.postMessage(AnimationEvents.OnShowConversationBox);
	}
	
	void HideConversationBox()
	{
		Messenger<AnimationEvents>.postMessage(AnimationEvents.OnHideConversationBox);
	}
}
