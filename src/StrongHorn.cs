/*
 * Strong Horns attack as a group. SignalToAttack starts the attack for every flock mate only if
 * each one can attack or is the player's current target. CanAttack also requires a unit with a
 * flock to be in range of its flock slot.
 */
using UnityEngine;

public class StrongHorn : BaseUnit
{
    internal override void SignalToAttack()
    {
        BaseUnit[] mates = FlockUnit.GetFlockMates();

        int units = mates.Length;
        int unitsReady = 0;
        for (int i = 0; i < units; ++i)
        {
            if (mates[i].CanAttack() || Player.player.GetCurrentAttackTarget() == mates[i])
            {
                ++unitsReady;
            }
        }

        // One unready mate holds back the whole group.
        if (unitsReady == units)
        {
            for (int i = 0; i < units; ++i)
            {
                mates[i].OnBeginAttacking();
            }
        }
    }

    public override bool CanAttack()
    {
        return base.CanAttack() && (FlockUnit.MyFlock == null || (FlockUnit.MyFlock != null && FlockUnit.MyFlock.IsInRangeOfFlockSlot(FlockUnit)));
    }
}
