/*
 * Tracks a pawn's hit points, applies damage payloads and tells the pawn it was hurt or died. Hurt
 * clamps the payload's damage, plays any hit sound and effect, then calls pawn.OnHurt or
 * pawn.OnDied. With RechargingHealth set, each non-fatal hit restarts a delay, after which one
 * point comes back every RechargeTimePerHealth seconds. Init runs on enable, resets health to
 * StartHealth and subscribes to reset events that stop recharging; OnUnSpawn removes those
 * listeners. The HealthModels renderers show how much health remains.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(Health))]
public class Health : MonoBehaviour
{
	public int StartHealth = 6;

	public bool RechargingHealth = false;

	public float StartRechargingAfter = 2f;

	public float RechargeTimePerHealth = 0.5f;

	public Renderer[] HealthModels;

	internal int health;

	protected Pawn pawn;

	public AudioClip RechargedChunkSound;
	public AudioClip RechargeCompleteSound;

	

	internal Renderer[] GetHealthModels()
	{
		return HealthModels;
	}

	virtual internal void Awake()
	{
		pawn = GetComponent<Pawn>();
	}

	virtual internal void Start()
	{
	}

	protected virtual void OnEnable()
	{
		Init();
	}
	
	private void OnDisable()
	{
		if(RechargingHealth)
		{
			StopCoroutine("Recharge");
			StopCoroutine("NowRecharging");
		}
		
	}
	private void OnReset()
	{	

		if(RechargingHealth)
		{
			StopCoroutine("Recharge");
			StopCoroutine("NowRecharging");
		}
		
	}






	public virtual void Init()
	{
		Messenger<HighLevelEvents>.addListener(HighLevelEvents.OnClearGameplayElements, OnReset);
		Messenger<HighLevelEvents>.addListener (HighLevelEvents.OnBeginArenaOutro, OnReset);
		if(RechargingHealth)
		{
			StopCoroutine("Recharge");
			StopCoroutine("NowRecharging");
		}
		
		health = StartHealth;
		
		UpdateHealthCoats();
	}

	



	
	public virtual void OnUnSpawn()
	{
		Messenger<HighLevelEvents>.removeListener(HighLevelEvents.OnClearGameplayElements, OnReset);
		Messenger<HighLevelEvents>.removeListener (HighLevelEvents.OnBeginArenaOutro, OnReset);

	}

	protected void UpdateHealthCoats()
	{
		if(HealthModels != null)
		{
			for (int i = 0; i < HealthModels.Length; i++) 
			{
				// Renderer i is visible while i + 1 is below health: with health 3 and four
				// models, models 0 and 1 show and 2 and 3 are hidden.
				HealthModels[i].enabled = i + 1 < health;
			}
		}
	}

	protected void SpawnHitEffect(DamagePayload damage)
	{
		GameObject hitEffectObject = damage.GetHitEffect();
		if(damage.playSoundOnDamageDone != null)
		{
			SoundEffects.Instance.PlayFX(damage.playSoundOnDamageDone, 0.9f, Random.Range(0.8f, 1.2f));
		}
		
		// No effect is spawned once six or more copies of that prefab are active in the pool.
		if(hitEffectObject != null && ObjectPoolManager.getNumActivePooledObjectsByPrefab(hitEffectObject) < 6)
		{
			Vector3 pos;
			Quaternion rot;
			BaseUnit enemyPawn = GetComponent<BaseUnit>();
			// For an enemy the effect sits on its model, facing away from the player; otherwise it
			// is placed on the player model, facing away from the damage source.
			if(enemyPawn != null)
			{
				pos = enemyPawn.Model.transform.position;
				rot = Quaternion.LookRotation((enemyPawn.Model.transform.position - Player.player.Model.transform.position).FlatY(),Vector3.up);
			}
			else
			{
				pos = Player.player.Model.transform.position;
				rot = Quaternion.LookRotation((transform.position - damage.transform.position).FlatY(),Vector3.up);
			}
			GameObject fx = ObjectPoolManager.createPooled(hitEffectObject,pos,rot * hitEffectObject.transform.localRotation);
			fx.GetComponent<ParticleSystem>().Stop(true);
			fx.GetComponent<ParticleSystem>().Play(true);
			// The effect is pooled again after twice its particle duration.
			ObjectPoolManager.destroyPooled(fx,fx.GetComponent<ParticleSystem>().duration * 2);
		}
	}
	
	internal virtual void Hurt (DamagePayload damage)
	{
		if(CanBeHurt())
		{
		
			// Special effects such as freezing run before damage is applied, even when the payload
			// deals nothing.
			damage.DoSpecialGameplayEffects(pawn);
			
			int damageForReal = damage.GetDamage(this);
			
			// Damage is clamped between zero and the remaining health: a negative value never
			// heals, and health 2 with damage 5 takes 2.
			damageForReal = Mathf.Max(damageForReal,0);
			damageForReal = Mathf.Min(health,damageForReal);
			
			health -= damageForReal;
			
			SpawnHitEffect(damage);
			
			if(health <= 0)
			{
				if(RechargingHealth)
				{
					StopCoroutine("Recharge");
					StopCoroutine("NowRecharging");
				}	
				pawn.OnDied(damage);
			}
			else
			{
				if(RechargingHealth)
				{
					StopCoroutine("Recharge");
					StopCoroutine("NowRecharging");
					// Restarting on every non-fatal hit means regeneration starts only
					// StartRechargingAfter seconds after the last hit.
					StartCoroutine("Recharge");
				}
				pawn.OnHurt(damage);
			}
		}	
		UpdateHealthCoats();
	}

	public bool CanBeHurt()
	{
		// An attacking IceApe can't be hurt unless the player is frozen.
		if(pawn is IceApe && (pawn as IceApe).IsAttacking() && !Player.player.IsFrozen())
		{
			return false;
		}
		// Also false at zero health, so a dead pawn is not passed to OnDied again.
		return MainGameScene.isInGameplay && gameObject.active && health > 0;
	}
	
	public int GetHealth()
	{
		return health;
	}
	
	virtual protected IEnumerator Recharge()
	{
		yield return new WaitForSeconds(StartRechargingAfter);
		DoRecharge();
	}

	internal void DoRecharge()
	{
		StopCoroutine("Recharge");
		StopCoroutine("NowRecharging");
		StartCoroutine("NowRecharging");
	}

	IEnumerator NowRecharging()
	{
		if(RechargedChunkSound != null)
		{
			SoundEffects.Instance.PlayFX(RechargedChunkSound, 1.0f,Random.Range(0.8f,1.2f));
		}
		// Adds one point per step up to StartHealth; the chunk sound plays at the start and on
		// each step but the last, its pitch rising with health.
		while(health < StartHealth)
		{
			health++;
			if(health != StartHealth && RechargedChunkSound != null)
			{
				SoundEffects.Instance.PlayFX(RechargedChunkSound, 1.0f,Mathf.Lerp(0.8f,1.5f,GetHealthFraction()));
				
			}
			UpdateHealthCoats();
			// Only the player's own Health posts the regen event.
			if(Player.player.health == this)
			{
				Messenger<CombatEvents, int>.postMessage(CombatEvents.OnHealthRegenABit, health);	
			}
			yield return new WaitForSeconds(RechargeTimePerHealth);
		}
		if(RechargeCompleteSound != null)
		{
			SoundEffects.Instance.PlayFX(RechargeCompleteSound,1,1.0f);
		}
	}

	float GetHealthFraction()
	{
		// Clamped to 0..1; with StartHealth 6 and health 3 it is 0.5, which gives a pitch of 1.15.
		return Mathf.Clamp01(((float)health / (float)StartHealth));
	}
	internal void SetHealth(int forcedHealth)
	{
		// Sets health with no clamping and no events; only the coats are refreshed.
		health = forcedHealth;
		UpdateHealthCoats();
	}

	internal virtual void OnFinishedKnockBack()
	{
		
	}
}
