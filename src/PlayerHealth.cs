/*
 * Player health that queues a knockback move after the normal damage handling unless one is
 * already running, and switches regeneration off in endless mode at each arena intro.
 */
using UnityEngine;

public class PlayerHealth : Health
{		

	public KnockBackMove KnockBackPrefab;
	public DeathMove DeathKnockBackPrefab;

	// Use this for initialization
	override internal void Start()
	{	
		Messenger<HighLevelEvents>.addListener(HighLevelEvents.OnBeginArenaIntro, SetupRechargingHealth ); 

		base.Start();
	}

	internal override void Hurt (DamagePayload damage)
	{
		base.Hurt(damage);
		// Runs even when base.Hurt refused the hit because CanBeHurt was false.
		if(!Player.player.IsKnockedBack())
		{
			KnockBackMove prefab = KnockBackPrefab;
			// A hit that leaves zero health uses the death prefab, which the assignment shows is
			// also a KnockBackMove.
			if(health == 0)
			{
				prefab = DeathKnockBackPrefab;
			}
			KnockBackMove knockBackAction = ObjectPoolManager.createPooled(prefab.gameObject,transform.position,transform.rotation).GetComponent<KnockBackMove>();
			
			knockBackAction.SetDamageTakenFrom(damage);
			Messenger<CombatEvents, BaseMove>.postMessage(CombatEvents.OnVerbQueued, knockBackAction);
		}
	}

	void SetupRechargingHealth()
	{
		// Recharging is on for every level except the endless mode one.
		RechargingHealth = !(ArenaController.Instance.CurrentLevel == ArenaController.ArenaNumber.EndlessModeLevel);
	}
}
