/*
 * Spreads a set of child slot positions around the player and assigns flock units to those slots.
 * Awake sizes the box collider from the slot layout. Units enter through JoinFlock, which takes
 * the nearest free slot. They exit through LeaveFlock, and when the last member leaves, the flock
 * unregisters from FlockManager and returns to the pool. FlockManager calls UpdateFlockPosition to
 * place the flock on a circle around the player, while UpdateFlockRotation turns it toward the
 * player every tick. OnEnable and OnDisable set up and clear the listeners and state for each
 * reuse from the pool.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
[RequireComponent(typeof(Rigidbody))]
public class Flock : MonoBehaviour 
{
	/// <summary>
	/// Maps each member to its slot; a slot is free exactly when it is not a value here.
	/// </summary>
	internal Dictionary<FlockUnit, FlockSlot> flockSlotAssignment;
    internal List<BaseUnit> flockMemberUnits;
	/// <summary>
	/// Collected once in Awake from child objects, so slots added later are never seen.
	/// </summary>
	protected FlockSlot[] flockSlots;

	public float masterRotateFlockSpeed;

    public bool SignalAttackOnceInFormation;
    public bool SignalAttackWhenFlockMateAttacked;
    public bool OnlyAllowAttackWhileInFormation;
    public bool attackInDirectionOfFlock;
    public bool DisablePlayerProximityAttack;

    public float BaseDistanceFromPlayer = 10f;
    public float DistanceToBeConsideredInFlock = 2f;
    public float MoveTowardFlockSpeed = 6f;
    public bool updateWhenPlayerMoves;
    public bool updateWhenPlayerAttacks;
    public bool updateWhenPlayerDashes;
    public bool updateWhenPlayerHurt;
    public bool ignorePeriodicAttacks;
    public bool updateWhenPlayerStops;
    public bool updateWhenPlayerEndsAttacks;
    public bool updateWhenPlayerEndsDashes;
    public bool updateWhenPlayerEndsHurt;
    public float updateEveryTimePeriod;
    protected Vector3 searchPos = Vector3.zero;
	public float flockRotateToFaceSpeed = 10f;

	public bool ConstantUpdate = true;
	public bool FlocksFacePlayer = true;

	// Use this for initialization
	protected virtual void Awake () 
	{
		this.flockSlotAssignment = new Dictionary<FlockUnit, FlockSlot>();
        this.flockMemberUnits = new List<BaseUnit>();
		this.flockSlots = this.transform.GetComponentsInChildren<FlockSlot>();

		var myCollider = this.GetComponent<BoxCollider>();
		// Starting with a unit box at the local origin keeps the origin inside the collider, even
		// with zero slots.
		var bounds = new Bounds(Vector3.zero, Vector3.one);
		for(int i=0; i<this.flockSlots.Length; i++)
		{
			var slot = this.flockSlots[i];
			// Each slot adds a 1-unit box at its local position; slots at x = ±3 give an x size of
			// 7 before padding.
			bounds.Encapsulate(new Bounds(slot.transform.localPosition, Vector3.one));
		}

		// Bounds.Expand adds the full amount to the size, half on each side.
		bounds.Expand(Vector3.one.FlatY()*2f);
		myCollider.size = bounds.size;
		// Raised by the full height, so the collider sits above the flock's pivot.
		myCollider.center = bounds.center + Vector3.up * bounds.size.y;

	}

	private void OnReset()
	{
		this.flockSlotAssignment.Clear();
		InvokeManager.Remove(this.UpdateFlockRotation);
		ObjectPoolManager.destroyPooled(this.gameObject);
	}

	protected virtual void OnEnable () 
	{
		Messenger<HighLevelEvents>.addListener(HighLevelEvents.OnClearGameplayElements,this.OnReset);
		// Removing first means the Add below is this flock's only rotation registration after a
		// pooled re-enable.
		InvokeManager.Remove(this.UpdateFlockRotation);
		InvokeManager.Add(this.UpdateFlockRotation, 0f, -1);

		if(this.updateEveryTimePeriod > 0)
		{
			// Scheduled by method name, so renaming UpdateFlockPositionOccasionally silently stops
			// it; the CancelInvoke in OnDisable uses the same string.
			this.InvokeRepeating("UpdateFlockPositionOccasionally",0, updateEveryTimePeriod);
		}

    }

    void UpdateFlockPositionOccasionally()
    {
        // Repositions every flock of this member's enemy type, not just this one.
        if(this.flockMemberUnits != null &&
            this.flockMemberUnits.Count > 0)
        FlockManager.UpdatePosForType(this.flockMemberUnits.PeekFront().GetEnemyType());
    }

	protected virtual void OnDisable ()
	{
		// Cleared so a pooled flock starts empty when reused.
		this.flockMemberUnits.Clear();
		this.flockSlotAssignment.Clear();
		Messenger<HighLevelEvents>.removeListener(HighLevelEvents.OnClearGameplayElements,this.OnReset);
		InvokeManager.Remove(this.UpdateFlockRotation);
		this.CancelInvoke("UpdateFlockPositionOccasionally");

	}

	internal void JoinFlock(FlockUnit newbie)
	{
		// With no free slot the unit is not added and stays without a flock.
		var freeSlot = this.GetClosestFreeSlot(newbie);
		if(freeSlot != null)
		{
			// Dictionary.Add throws if this unit is already assigned, so a unit must leave before
			// it joins again.
			this.flockSlotAssignment.Add(newbie, freeSlot);
            this.flockMemberUnits.AddUnique(newbie.unit);
		}
	}

    internal virtual void LeaveFlock(FlockUnit oldbie)
	{
		this.flockSlotAssignment.Remove(oldbie);
        this.flockMemberUnits.Remove(oldbie.unit);
        // The last member leaving ends the flock: rotation stops, the manager drops it, and it
        // goes back to the pool.
        if(this.flockMemberUnits.Count == 0)
        {
            InvokeManager.Remove(this.UpdateFlockRotation);
            FlockManager.RemoveFlock(oldbie.enemyType, this);
            ObjectPoolManager.destroyPooled(this.gameObject);
        }
	}

    internal FlockSlot GetFlockSlotFor(FlockUnit bird)
	{
        // Returns null for a unit with no slot in this flock.
        if (!this.flockSlotAssignment.ContainsKey(bird)) return null;
		return this.flockSlotAssignment[bird];
	}

	internal FlockSlot[] FreeSlots()
	{
		// ContainsValue scans the whole map, so this costs slots times members.
		return flockSlots.Where(n=>!this.flockSlotAssignment.ContainsValue(n)).ToArray();
	}

	internal virtual FlockSlot GetClosestFreeSlot(FlockUnit searchForUnit)
	{
		// Stored in a field because SortByDistance reads it; it must be set before the Sort call.
		this.searchPos = searchForUnit.transform.position;
		var slotList = this.FreeSlots().ToList();
		slotList.Sort(SortByDistance);
		// Null when every slot is taken.
		return slotList.FirstOrDefault();
	}

	protected int SortByDistance(FlockSlot a, FlockSlot b)
	{
		// Squared distances give the same order as real ones without a square root.
		var dist1 = (a.transform.position - this.searchPos).sqrMagnitude;
		var dist2 = (b.transform.position - this.searchPos).sqrMagnitude;
		
		return dist1.CompareTo(dist2);
	}

	internal virtual void UpdateFlockPosition(float masterAngle, int siblingNumber, int numSiblings)
	{
        // Sibling i of n gets i/n of a full turn; sibling 1 of 4 gives 0.25, which is 90 degrees.
        var circularDist = siblingNumber / (float)numSiblings;

        if (siblingNumber == numSiblings)
        {
			Debug.Log("Nope");
        }

		// A flock that spins on its own ignores the player-facing angle, so its angle is driven
		// only by time and its sibling share.
		if(this.masterRotateFlockSpeed != 0)
		{
			masterAngle = 0;
		}

		var masterDirection = Quaternion.Euler(0f, masterRotateFlockSpeed*Time.time + circularDist*360f + masterAngle, 0f) * Vector3.forward;
		// Negating puts the flock behind the rotated forward; at angle 0 with distance 10 the
		// offset is (0,0,-10).
		masterDirection*= -BaseDistanceFromPlayer;
		
		var targetPosition = masterDirection + Player.MonkeyOrPlayer.position.FlatY();
		
		//look toward the player by default, incase they have no members they face the player
		var targetRotation = this.transform.rotation;
		
		//0 flocks to face the player
		if(this.FlocksFacePlayer)
		{
			targetRotation = Quaternion.LookRotation((Player.MonkeyOrPlayer.position - targetPosition).FlatY(), Vector3.up);	
		}
		
		//1 flocks to face the direction of movement
		else if(this.flockMemberUnits != null && this.flockMemberUnits.Count > 0 && this.flockMemberUnits[0] != null)
		{
			var dir = (targetPosition - this.flockMemberUnits.First().transform.position).FlatY();
			if(dir.sqrMagnitude > .05f)
			targetRotation = Quaternion.LookRotation(dir, Vector3.up);
		}

		this.SweepReposition(targetPosition,targetRotation);
	}

	internal void SweepReposition(Vector3 targetPosition, Quaternion targetRotation)
	{
		// The body is placed at the world origin first, then rotated and moved toward the target
		// through MoveToClipped.
		this.rigidbody.position = Vector3.zero;
		this.rigidbody.MoveRotation(targetRotation);
		this.rigidbody.MoveToClipped(targetPosition);
		
	}

	protected virtual void UpdateFlockRotation()
	{
        var dirToTarget = (Player.MonkeyOrPlayer.position - this.transform.position).FlatY();
        // Skipped when the player is within 0.1 horizontal units, where LookRotation has no usable
        // direction.
        if (dirToTarget.magnitude > .1f)
		{
			var targetRotation = Quaternion.LookRotation(dirToTarget, Vector3.up);

			// A 0.2 degree dead zone stops tiny corrections every frame.
			if(Quaternion.Angle(targetRotation, this.transform.rotation) > .2f)
			{
				// The turn is capped at deltaTime times the speed in degrees; with a speed of 10
				// at 60 fps, that is about 0.17 degrees per frame.
				var updatedRotation = Quaternion.RotateTowards(this.transform.rotation, targetRotation, Time.deltaTime*flockRotateToFaceSpeed);
				this.rigidbody.MoveRotation(updatedRotation);
			}
		}
	}

    internal virtual bool IsInRangeOfFlockSlot(FlockUnit flocker)
    {
        // The indexer throws for a unit with no slot. Only horizontal distance counts, and it must
        // be strictly below the threshold.
        var distance = (this.flockSlotAssignment[flocker].transform.position - flocker.transform.position).FlatY().magnitude;
        return (this.DistanceToBeConsideredInFlock > distance);
    }

    internal bool AllMembersInFlockAreInRange()
    {
        bool allInRange = true;
        
        // Walks flockMemberUnits by the assignment count, so both collections must stay the same
        // size and in step. It also checks every member, without stopping at the first one out of
        // range.
        for(int i=0; i<this.flockSlotAssignment.Count;i++)
        {
            var flocker = this.flockMemberUnits[i].FlockUnit;
            if(!this.IsInRangeOfFlockSlot(flocker))
            {
                allInRange = false;
            }
        }

        return allInRange;
    }

    public virtual bool IgnorePeriodicAttacks()
    {
        return ignorePeriodicAttacks;
    }

    internal virtual bool CanBeNudgedByMoveBegin(BaseMove move)
    {
		// Constant-update flocks are repositioned each tick by
		// FlockManager.UpdateAllFlockPositions, so player moves never nudge them.
		if(ConstantUpdate) return false;
        if (move is MovementTarget && updateWhenPlayerMoves)
        {
            return true;
        }

        
        if (move is AttackTarget &&
            updateWhenPlayerAttacks)
        {
            return true;
        }

        if (move is DashTarget &&
            updateWhenPlayerDashes)
        {
            return true;
        }

        if (move is KnockBackMove &&
            updateWhenPlayerHurt)
        {
            return true;
        }

        return false;
    }

    internal virtual bool CanBeNudgedByMoveEnd(BaseMove move)
    {
		// Same rule as CanBeNudgedByMoveBegin, but matched against the end of each move.
		if(ConstantUpdate) return false;
        if (move is MovementTarget && updateWhenPlayerStops)
        {
            return true;
        }

        if (move is AttackTarget &&
            updateWhenPlayerEndsAttacks)
        {
            return true;
        }

        if (move is DashTarget &&
            updateWhenPlayerEndsDashes)
        {
            return true;
        }

        if (move is KnockBackMove &&
            updateWhenPlayerEndsHurt)
        {
            return true;
        }

        return false;
    }

    public bool AttackInDirectionOfFlock()
    {
        return this.attackInDirectionOfFlock;
    }

    public void SignalAllFlockMembersToAttackExcept(BaseUnit attackedUnit)
    {
        if (this.SignalAttackWhenFlockMateAttacked)
        {
            // The filter is materialized first, so the loop runs over a fixed snapshot of members.
            var units = new List<BaseUnit>(this.flockMemberUnits.Where(n => n.CanAttack() && n != attackedUnit));
            for (int i = 0; i < units.Count; i++)
            {
                var unit = units[i];
                unit.SignalToAttack();
            }
        }
    }

    private void OnDrawGizmos()
    {
        if(this.flockSlots != null)
        {
            var oldColor = Gizmos.color;
            
            Gizmos.color = Color.yellow;

		    for(int i=0; i<this.flockSlots.Length; i++)
		    {
			    var slot = this.flockSlots[i];
                // Each sphere's radius is the in-range threshold, showing how close a unit must
                // get to count as in formation.
                Gizmos.DrawSphere((slot.transform.position).FlatY(), this.DistanceToBeConsideredInFlock);
		    }

            Gizmos.color = oldColor;
        }
    }
}
