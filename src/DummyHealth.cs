/*
 * A health variant whose hits take no health and only show effects and reactions; health is lost
 * instead when the combo count reaches the number of active enemies.
 */
using UnityEngine;

public class DummyHealth : Health
{

	// Use this for initialization
	override internal void Start ()
	{
		base.Start();
		Messenger<ScoreEvents, int, float>.addListener(ScoreEvents.OnComboUp, OnComboUp);
		Messenger<ScoreEvents>.addListener(ScoreEvents.OnComboDropped, OnComboDropped);
	}
	
	internal override void Hurt (DamagePayload damage)
	{
		if(CanBeHurt())
		{
			this.SpawnHitEffect(damage);
			
			// Health is never lowered here, so this branch runs only if health is already zero.
			if(health <= 0)
			{
				pawn.OnDied(damage);
			}
			else
			{
				if(RechargingHealth)
				{
					StopCoroutine("Recharge");
					StartCoroutine("Recharge");
				}
				pawn.OnHurt(damage);
			}
		}	
		UpdateHealthCoats();
	}

	private void	OnComboUp(int comboValue, float timeToEndOfCombo)
	{
		// base.Hurt uses this object's own DamagePayload, so the loss equals that payload's
		// damage.
		if(comboValue >= MobDirector.allActiveEnemies.Count)
		{
			base.Hurt(GetComponent<DamagePayload>());
		}
	}
	
	private void OnComboDropped()
	{
	}
}
