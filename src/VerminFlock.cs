/*
 * Vermin flock slot handling. Free slots are ranked by distance from the flock's own position, and
 * whenever a member leaves, every remaining member is given a new slot.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class VerminFlock : Flock
{
    internal override FlockSlot GetClosestFreeSlot(FlockUnit searchForUnit)
    {
        List<FlockSlot> slotList = FreeSlots().ToList();
        // Distance is measured from the flock, not from searchForUnit, so every unit asking gets
        // the same nearest free slot; with no free slots the result is null.
        searchPos = transform.position;
        slotList.Sort(SortByDistance);

        return slotList.FirstOrDefault();
    }

    internal override void LeaveFlock(FlockUnit oldbie)
    {
        base.LeaveFlock(oldbie);
        // An emptied flock has nothing to reassign.
        if (flockMemberUnits.Count == 0)
        {
            return;
        }

        List<FlockUnit> mates = flockSlotAssignment.Keys.ToList();
        // Assignments and members are cleared, then each former member is reassigned in turn to
        // the closest slot still free, so the slots fill starting nearest the flock.
        flockSlotAssignment.Clear();
        flockMemberUnits.Clear();
        for (int i = 0; i < mates.Count; ++i)
        {
            FlockUnit mate = mates[i];
            FlockSlot mySlot = GetClosestFreeSlot(mate);
            if (mySlot != null)
            {
                mate.flockSlotTarget = mySlot;
                flockSlotAssignment.Add(mate, mySlot);
                flockMemberUnits.AddUnique(mate.unit);
            }
            else
            {
                Debug.LogWarning("We have problems with vermin flock resetting");
            }
        }
    }
}
