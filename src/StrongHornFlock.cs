/*
 * Extends the slot-range check so that a Strong Horn standing close enough to another member also
 * counts as in range.
 */
using UnityEngine;

public class StrongHornFlock : Flock
{
    public float DistanceToBeConsideredNearFlockMate = 2.5f;
    internal override bool IsInRangeOfFlockSlot(FlockUnit flocker)
    {
        bool nearFlockMate = false;
        // A flock with one member or none is never in range.
        if (flockMemberUnits.Count > 1)
        {
            for (int i = 0; i < flockMemberUnits.Count; ++i)
            {
                BaseUnit unit = flockMemberUnits[i];
                if (flocker != unit.FlockUnit)
                {
                    float dist = (flocker.unit.Model.transform.position.FlatY() - unit.Model.transform.position.FlatY()).magnitude;
                    // Flat distance between models; the loop stops at the first mate closer than
                    // the threshold.
                    nearFlockMate = dist < DistanceToBeConsideredNearFlockMate;
                    if (nearFlockMate) //!Allows one Strong Horn to attack if close to another strong horn
                    {
                        break;
                    }
                }
            }
        }
        else
        {
            return false;
        }
        return base.IsInRangeOfFlockSlot(flocker) || nearFlockMate;
    }
}
