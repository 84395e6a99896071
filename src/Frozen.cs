/*
 * Applies a timed freeze to this object's rigidbody: raised mass slows it, an ice cube and
 * particles appear, and freeze and unfreeze events are posted. The timer, a queued dash, a
 * gameplay reset or ForceUnfreeze can each end it. The isFrozen guard lets only the first of these
 * act.
 */
using UnityEngine;
using System.Collections.Generic;

public class Frozen : MonoBehaviour
{

    private bool isFrozen;
    public float freezeSpeedSlowdownFactor = 3.0f;
    public AudioClip unfreezeSound;
    public Renderer iceCube;
    public ParticleSystem frozenParticleEffect;

    // Use this for initialization
    void Start ()
    {
        Messenger<HighLevelEvents>.addListener(HighLevelEvents.OnClearGameplayElements, OnReset);
        iceCube.enabled = false;
    }

    public void OnFreezeEffect(float freezeDuration)
    {
        if (frozenParticleEffect != null) {
            frozenParticleEffect.Play();
            frozenParticleEffect.SetEmission(true, true);
        }

		Messenger<CombatEvents, BaseMove>.removeListener(CombatEvents.OnVerbQueued, OnDash);
		// Removing before adding keeps a single dash listener even if a freeze is applied again.
		Messenger<CombatEvents, BaseMove>.addListener(CombatEvents.OnVerbQueued, OnDash);

        // With the default factor of 3, the same forces accelerate the body a third as much.
        rigidbody.mass = freezeSpeedSlowdownFactor;
        InvokeManager.Add(Unfreeze, freezeDuration);
        isFrozen = true;
        iceCube.enabled = true;
        Messenger<EnemyEvents>.postMessage(EnemyEvents.OnFreezePlayer);
    }

    void OnReset() {
        Unfreeze();
    }

    void Unfreeze() {
        if (isFrozen) {
            if (!Player.player.IsDead() && unfreezeSound != null) {
                SoundEffects.Instance.PlayFX(unfreezeSound, 1.0f, 2.0f);
            }
            if (frozenParticleEffect != null) {
                frozenParticleEffect.SetEmission(false, true);
                frozenParticleEffect.Stop(false);
            }

		
			Messenger<CombatEvents, BaseMove>.removeListener(CombatEvents.OnVerbQueued, OnDash);
			Messenger<EnemyEvents>.postMessage(EnemyEvents.OnUnFreezePlayer);
		
            // Mass goes back to 1, not to whatever value it held before freezing.
            rigidbody.mass = 1.0f;
            isFrozen = false;
            iceCube.enabled = false;
            InvokeManager.Remove(Unfreeze);
        }
    }

	void OnDash(BaseMove moveThing) {
        // Any DashTarget, derived types included, breaks the freeze.
        if (moveThing is DashTarget && isFrozen) {
            Unfreeze();
        }
    }

    public bool IsFrozen (){
        return isFrozen;
    }

    internal void ForceUnfreeze() {
        Unfreeze();
    }
}
