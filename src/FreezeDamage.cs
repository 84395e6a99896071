/*
 * Adds a freeze to a hit: a Player or BaseUnit target is frozen for freezeDuration seconds, then
 * the base special effects run.
 */
using UnityEngine;

public class FreezeDamage : DamagePayload
{
	public float freezeDuration = 6.0f;

	internal override void DoSpecialGameplayEffects (Pawn target)
	{
		if(target is Player)
		{
			(target as Player).DoFreeze(freezeDuration);
		}
		if(target is BaseUnit)
		{
			(target as BaseUnit).DoFreeze(freezeDuration);
		}
		base.DoSpecialGameplayEffects (target);
	}
}
