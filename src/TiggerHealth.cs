/*
 * Health for a unit whose hit points follow whether FearLine enemies are around: while any are
 * active or still due before the next hold-up, health is set to 3, otherwise a delayed coroutine
 * resets it to 1. Hurt lets damage through only at health 1 or 3, and caps hits of 2 at 1. Init
 * subscribes and then posts OnEnterBastardMode at once, so every subscribed instance checks again;
 * OnDisable removes both listeners.
 */
using UnityEngine;
using System.Collections;

public class TiggerHealth : Health
{
	private bool wasDazed = false;
	public override void Init()
	{
		wasDazed = false;
		base.Init();
		Messenger<EnemyEvents>.addListener(EnemyEvents.OnEnterBastardMode, this.OnEnterBastardMode);
		Messenger<EnemyEvents>.postMessage(EnemyEvents.OnEnterBastardMode);
		Messenger<EnemyEvents, BaseUnit>.addListener(EnemyEvents.OnEnemyDied, this.OnEnemyDied);

	}

	void OnEnterBastardMode()
	{
		if (MobDirector.GetNumberOfActive(MobDirector.EnemyType.FearLine) > 0 ||
			MobDirector.GetCurrentWave().HasTypeLeftToSpawnBeforeNextHoldUp(MobDirector.EnemyType.FearLine))
		{
			health = 3;
			UpdateHealthCoats();
		}
		else
		{
			if(this.gameObject.active)
			{
				StartCoroutine("NormalifyTheTigger");
			}
			else
			{
				Debug.Log("Tried to make an inactive tigger normal. Some listener left dangling?");
			}

		}
	
	}
	
	internal override void Hurt (DamagePayload damage)
	{
		// The reset to 1 is checked a frame later, after this hit has been applied.
		StartCoroutine("NormalifyTheTigger");
		if (damage.Damage == -1)
		{
			// A -1 payload reaches base.Hurt unless health is 2; there its damage is clamped to
			// zero, so only effects and reactions happen.
			if (health != 2) base.Hurt(damage);
		}
		else
		{
			int tmpDamage = damage.Damage; 
			// The payload is set to 1 for this hit and restored below, so a 2-damage hit takes at
			// most one point.
			if (damage.Damage == 2) damage.Damage = 1;
			// At health 3 the hit goes through and marks the unit dazed; at 2 it is ignored; at 1
			// it can kill.
			switch (health) 
			{
				case 1:
					base.Hurt(damage);
					break;
				case 2:
					break;
				case 3:
					base.Hurt(damage);
					wasDazed = true;
					break;
				default:
					break;
			}
			UpdateHealthCoats();
			damage.Damage = tmpDamage;
		}

		if (health == 0)
		{
			Messenger<EnemyEvents, BaseUnit>.removeListener(EnemyEvents.OnEnemyDied, this.OnEnemyDied);
		}
	}
	
	private void OnDisable()
	{
		Messenger<EnemyEvents, BaseUnit>.removeListener(EnemyEvents.OnEnemyDied, this.OnEnemyDied);
		Messenger<EnemyEvents>.removeListener(EnemyEvents.OnEnterBastardMode, this.OnEnterBastardMode);
	}

	void	OnEnemyDied(BaseUnit enemy)
	{
		// Its own death only unsubscribes; the death of another FearLine checks the reset again.
		if(enemy == GetComponent<BaseUnit>())
		{
			Messenger<EnemyEvents, BaseUnit>.removeListener(EnemyEvents.OnEnemyDied, this.OnEnemyDied);
		}
		else if(enemy is FearLine && health != 0) //allow healing if other enemies but itself die
		{
			StartCoroutine("NormalifyTheTigger");
		}
	}

	void OnEnemySpawned(BaseUnit enemy)
	{
	}
	
	IEnumerator NormalifyTheTigger()
	{
		yield return null;
		if (health != 0)
		{
			if (MobDirector.GetNumberOfActive(MobDirector.EnemyType.FearLine) > 0) yield break;
			if (MobDirector.GetCurrentWave().HasTypeLeftToSpawnBeforeNextHoldUp(MobDirector.EnemyType.FearLine)) yield break;
			// With no FearLine left, health returns to 1, and a unit that was dazed triggers its
			// ClearSightSpawner.
			health = 1;
			UpdateHealthCoats();
			if (wasDazed) this.GetComponent<ClearSightSpawner>().OnClearSightBecomeAvailable();
		}
	}
}
