/*
 * Holds the tuning for one attack: damage, knockback, slow-motion time, a hit sound and effect
 * prefabs. Health reads the damage, sound, hit effect and special effects when a hit lands.
 * Subclasses override the knockback direction, the hit effect or the special gameplay effects.
 */
using UnityEngine;
using System.Collections;

public class DamagePayload : MonoBehaviour
{
	public AudioClip playSoundOnDamageDone;
	public int Damage = 1;
	public float knockBackDistance = 4.0f;
	public float knockBackDuration = 0.8f;
	public float slowMoDuration = 0.25f;
	public GameObject hitEffectPrefab;
	public GameObject attackEffectPrefab;

	public int GetDamage(Health targetHealth)
	{
		return Damage;
	}

	virtual internal void DoSpecialGameplayEffects(Pawn target){}

	public virtual Vector3 GetKnockBackVector(Transform knockBackee)
	{
		// Points from the player to the target, flattened by FlatY before normalizing so the push
		// stays horizontal; a target at the player's position gives a zero vector.
		return (knockBackee.position - Player.player.transform.position).FlatY().normalized;
	}

	public virtual GameObject GetHitEffect()
	{
		return hitEffectPrefab;
	}

	public float GetSlowMoDuration()
	{
		return slowMoDuration;
	}

	public GameObject DoAttackStartEffect()
	{
		if(attackEffectPrefab != null)
		{
			GameObject effectObj = ObjectPoolManager.createPooled(attackEffectPrefab,transform.position,transform.rotation);
			ParticleSystem particles = effectObj.GetComponent<ParticleSystem>();
			if(particles != null)
			{
				particles.Play(true);
				particles.SetEmission(true);
				// The coroutine is started by name, so the pooled effect is stopped and handed
				// back after one particle duration.
				StartCoroutine("ShutDownParticlesAfterCreated",particles);
			}
			return effectObj;
		}
		return null;
	}

	private IEnumerator ShutDownParticlesAfterCreated(ParticleSystem particles)
	{
		// Waits one particle cycle, then turns emission off, stops the child systems and returns
		// the object to the pool.
		yield return new WaitForSeconds(particles.duration);
		particles.SetEmission(false);
		particles.Stop(true);
		ObjectPoolManager.destroyPooled(particles.gameObject);
	}
}
