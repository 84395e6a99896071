/*
 * A unit whose attack signal starts its attack at once through OnBeginAttacking.
 */
using UnityEngine;

public class FearLine : BaseUnit
{
    internal override void SignalToAttack()
    {
        OnBeginAttacking();
    }
}
