/*
 * Picks its attack by the player's state. If the player is not frozen, it uses a freeze attack
 * with a wide damage volume, and it may only attack while the player is in front of it. If the
 * player is frozen, it uses the normal attack with a tight volume. When it reaches its flock slot,
 * it sweeps its flock to a random point and leaves the slot.
 */
using UnityEngine;

public class IceApe : BaseUnit
{
    public AnimationClip freezeAttack;
    public AnimationClip normalAttack;

    public DamagePayload freezeDamage;
    public DamagePayload normalDamage;
    public SphereCollider damageVolume;

    public float AfterFreezeAttackDuration = 2f;
    public float BeforeFreezeAttackDuration = 1.2f;
    public float IceAttackRadius = 2.5f;
    public float NormalAttackRadius = 0.5f;

    internal override void OnBeginAttacking()
    {
        // A frozen player gets the normal attack with the 0.5 radius and
        // AfterFreezeAttackDuration; otherwise the freeze attack uses the 2.5 radius and
        // BeforeFreezeAttackDuration.
        if (Player.player.IsFrozen())
        {
            AttackName = normalAttack.name;
            Damage = normalDamage;
            AttackDuration = AfterFreezeAttackDuration;
            damageVolume.radius = NormalAttackRadius;
        }
        else
        {
            AttackName = freezeAttack.name;
            Damage = freezeDamage;
            AttackDuration = BeforeFreezeAttackDuration;
            damageVolume.radius = IceAttackRadius;
        }
        base.OnBeginAttacking();
    }

    public override bool CanAttack()
    {
        if (Player.player.IsFrozen() == false)
        {
            // Compares the flat direction to the player with the flat facing; a negative dot
            // product means the player is more than 90 degrees off, behind the ape.
            float forw = Vector3.Dot(
                (Player.player.Model.transform.position - Model.transform.position).FlatY().normalized, 
                Model.transform.forward.FlatY().normalized);
            if (forw < 0)
            {
                return false;
            }
        }

        return base.CanAttack();
        
    }

    internal override void OnDied(DamagePayload damage)
    {
        float forw = Vector3.Dot(
            (Player.player.Model.transform.position - Model.transform.position).FlatY().normalized,
            Model.transform.forward.FlatY().normalized);
        if (forw < 0)
        {
            base.OnDied(damage);
        }
        else
        {
            base.OnDied(damage);
        }
    }

    internal override void OnReachedSlot()
    {
        if (FlockUnit != null && FlockUnit.MyFlock != null)
        {
            // Picks a random flat point 8 units away and sweeps the whole flock there, and the
            // unit then leaves its slot at once, so reaching a slot sets off the next move.
            Vector3 newLocation = FlockUnit.transform.position.FlatY() + Random.onUnitSphere.FlatY().normalized * 8f;
            FlockUnit.MyFlock.SweepReposition(newLocation, transform.rotation);
        }
        base.OnReachedSlot();
        OnLeftSlot();
    }
}
