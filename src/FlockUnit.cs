/*
 * Moves an enemy unit into an assigned formation slot and reports when it arrives or drifts out.
 * JoinAFlock asks FlockManager for a flock and slot, registers MoveTowardTarget with InvokeManager
 * to steer toward the slot each tick, and starts a repeating UpdateInAFlockCheck poll. That poll
 * compares the stored isConsideredInFlock flag with the flock's range test and calls OnReachedSlot
 * or OnLeftSlot only when the two differ. Those callbacks notify the unit and post formation
 * events. LeaveAFlock, OnDisable and the clear-gameplay reset stop the movement, and LeaveAFlock
 * also cancels the poll.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class FlockUnit : MonoBehaviour
{
    public MobDirector.EnemyType enemyType;
    private Flock myFlock;

    public FlockSlot flockSlotTarget;

    internal BaseUnit unit;

    /// <summary>
    /// Last distance to the slot as a multiple of the flock's in-range distance; reset to
    /// float.MaxValue when not tracking, and it drives the facing blend in MoveTowardTarget.
    /// </summary>
    private float distFrac;

    public float speed;

    public float SpinOverTime;

    /// <summary>
    /// Running total of distance stepped, used as the phase of the model's wobble.
    /// </summary>
    private float distanceCovered;
    private bool updatingMovement;
    /// <summary>
    /// Edge flag for UpdateInAFlockCheck, so the reach and leave callbacks fire once per
    /// transition.
    /// </summary>
    private bool isConsideredInFlock = false;

    internal Flock MyFlock
    {
        get
        {
            return myFlock;
        }
    }

    void Awake()
    {
        unit = GetComponent<BaseUnit>();
    }

    /// <summary>
    /// Handler for OnClearGameplayElements: drops the flock and slot references and stops movement;
    /// the poll stays scheduled but does nothing while myFlock is null.
    /// </summary>
    void OnReset()
    {
        isConsideredInFlock = false;
        distFrac = float.MaxValue;
        myFlock = null;
        flockSlotTarget = null;
        PauseFormingUpMovement();
    }


    void OnEnable()
    {
        Messenger<HighLevelEvents>.addListener(HighLevelEvents.OnClearGameplayElements,OnReset);
        isConsideredInFlock = false;
        distFrac = float.MaxValue;
    }

    void OnDisable()
    {
        Messenger<HighLevelEvents>.removeListener(HighLevelEvents.OnClearGameplayElements, OnReset);
        isConsideredInFlock = false;
        distFrac = float.MaxValue;
        PauseFormingUpMovement();
    }



    internal void JoinAFlock()
    {
        // An attacking unit is left out and stays flockless.
        if (unit.IsAttacking())
        {
            return;
        }

        // Already in a flock, the call does nothing, so the current slot and speed are kept.
        if (myFlock == null)
        {
            myFlock = FlockManager.GetFlockFor(this);
            myFlock.JoinFlock(this);

            flockSlotTarget = myFlock.GetFlockSlotFor(this);
            speed = myFlock.MoveTowardFlockSpeed;
            PlayFormingUpMovement();

            // CancelInvoke first so a rejoin never leaves two repeating polls; the poll runs every
            // five physics steps, e.g. every 0.1s at a 0.02 fixed step.
            CancelInvoke("UpdateInAFlockCheck");
            InvokeRepeating("UpdateInAFlockCheck", 0, Time.fixedDeltaTime * 5);

        }


    }

    void UpdateInAFlockCheck()
    {
        if (myFlock != null)
        {
            if (isConsideredInFlock == false)
            {
                if (ConsideredInFlock())
                {
                    OnReachedSlot();
                }
            }
            else
            {
                if (!ConsideredInFlock())
                {
                    OnLeftSlot();
                }
            }
        }
    }

    bool ConsideredInFlock()
    {
        return MyFlock.IsInRangeOfFlockSlot(this);
    }

    /// <summary>
    /// OnLeftSlot fires even if the unit never reached its slot, so listeners can see a leave with
    /// no prior reach.
    /// </summary>
    internal void LeaveAFlock()
    {
        PauseFormingUpMovement();

        if (myFlock != null)
        {
            myFlock.LeaveFlock(this);
            myFlock = null;
            flockSlotTarget = null;

            OnLeftSlot();
            CancelInvoke("UpdateInAFlockCheck");

        }
        
    }

    /// <summary>
    /// Outside a flock the unit counts as its own single-member group.
    /// </summary>
    public BaseUnit[] GetFlockMates()
    {      
        if (myFlock != null)
        {
            return myFlock.flockMemberUnits.ToArray();
        }

        return new BaseUnit[] { unit };
    }

    public void PauseFormingUpMovement()
    {
        updatingMovement = false;


        InvokeManager.Remove(MoveTowardTarget);
    }

    /// <summary>
    /// Removing before adding keeps repeated calls from registering MoveTowardTarget twice.
    /// </summary>
    public void PlayFormingUpMovement()
    {
        updatingMovement = true;

        InvokeManager.Remove(MoveTowardTarget);
        InvokeManager.Add(MoveTowardTarget, 0f, -1);
    }

    internal void MoveTowardTarget()
    {
        if (MainGameScene.paused)
        {
            return;
        }

        if (flockSlotTarget == null)
        {
            return;
        }

        Vector3 toSlot = (flockSlotTarget.transform.position - transform.position).FlatY();
        Vector3 lateralSlot = Vector3.Cross(toSlot, Vector3.up);


        Vector3 playerToEnemy = (Player.MonkeyOrPlayer.position - transform.position).FlatY();
        Vector3 playerToFlockSlot = (flockSlotTarget.transform.position - Player.MonkeyOrPlayer.position).FlatY();

        // dotToSlot near 1 means the slot lies beyond the player, so the direct path runs through
        // them.
        float dotToSlot =  Vector3.Dot(toSlot.normalized, playerToEnemy.normalized);
        float dotLateralSlot = Vector3.Dot(lateralSlot.normalized, playerToEnemy.normalized);


        // Maps the dot from -1..1 to 0..1: 1 when heading straight at the player, 0 when heading
        // away.
        float zeroDegreesInterp = Mathf.Clamp01((dotToSlot + 1f) / 2f);

        //how efficient is it to approach the slot directly from the player
        float lateralMent = Mathf.SmoothStep(1f, 0f, Mathf.Clamp01(playerToEnemy.magnitude / playerToFlockSlot.magnitude));

        // Bends the heading toward the perpendicular on the side away from the player. Example:
        // player directly between unit and slot gives 1, unit 2 from the player with the slot 4
        // beyond gives SmoothStep(1,0,0.5)=0.5, so t=1*0.5*2=1 and the unit moves fully sideways;
        // Lerp clamps t above 1.
        toSlot = Vector3.Lerp(toSlot, -lateralSlot * Mathf.Sign(dotLateralSlot), zeroDegreesInterp * lateralMent * 2f);

        // Uses the bent heading, so distFrac can differ from the straight distance to the slot.
        distFrac = toSlot.magnitude / myFlock.DistanceToBeConsideredInFlock;

        float move = Time.deltaTime * (MainGameScene.paused ? 0f : speed);
        // Capping at the remaining distance keeps the unit from overshooting the slot.
        float stepDistance = Mathf.Min(move, toSlot.magnitude);

        Debug.DrawLine(transform.position, transform.position + toSlot, Color.red);

        distanceCovered += stepDistance;
        if (unit.Model.renderer.isVisible && !unit.IsDead() && !unit.IsAttacking() && !unit.IsInKnockBack())
        {
            // Higher health slows the wobble: health 1 divides by 1, health 3 by 4.
            float dT = distanceCovered / Mathf.Pow(2, (unit.health.GetHealth() - 1));

            float localX = Mathf.Sin(dT) * 35f;
            float localY = Mathf.Cos(dT) * 40f;

            // The clamps flatten the sine peaks, so each axis holds at its limit for part of the
            // cycle.
            unit.Model.transform.localRotation = Quaternion.Euler(
                Mathf.Clamp(localY, -20f, 20f),
                Mathf.Clamp(localX, -25f, 25f),
                Mathf.Clamp(localX, -15f, 15f)
            );
        }


        Vector3 dest = (transform.position + (toSlot.normalized * stepDistance)).FlatY();
        rigidbody.MovePosition(dest);

        // Within the in-range distance (distFrac at most 1) the slot's rotation is used, at
        // distFrac 2 or more the travel direction; under 0.1 units away the slot rotation is used
        // outright.
        Quaternion rotationTo = toSlot.magnitude > 0.1f ? Quaternion.Slerp(flockSlotTarget.transform.rotation, Quaternion.LookRotation(toSlot.FlatY(), Vector3.up), Mathf.Clamp01(distFrac - 1f))
            : flockSlotTarget.transform.rotation;

        // Turning is capped at RotateToFaceSpeed degrees per second.
        transform.rotation = Quaternion.RotateTowards(transform.rotation, rotationTo, unit.RotateToFaceSpeed * Time.deltaTime);
    }




    void OnReachedSlot()
    {
        isConsideredInFlock = true;

        unit.OnReachedSlot();

        // Some flocks order an attack as soon as a member settles.
        if (myFlock.SignalAttackOnceInFormation)
        {
            unit.SignalToAttack();
        }

        Messenger<EnemyEvents, BaseUnit>.postMessage(EnemyEvents.OnEnemyReachedFormation, unit);
    }

    void OnLeftSlot()
    {
        isConsideredInFlock = false;


        unit.OnLeftSlot();
        Messenger<EnemyEvents, BaseUnit>.postMessage(EnemyEvents.OnEnemyLeftFormation, unit);
    }

    public bool IsInAFlock()
    {
        return myFlock != null;
    }

    public bool IsUpdatingMovement()
    {
        return updatingMovement;
    }

    public bool IsInRangeOfFlock()
    {
        return ConsideredInFlock();
    }

    public bool DisallowProximityAttack()
    {
        return myFlock != null && myFlock.DisablePlayerProximityAttack;
    }

    public bool OnlyAttackWhenInFormation()
    {
        return FlockManager.OnlyAllowAttackWhileInFormation(this);
    }

    public bool IgnorePeriodocAttacks()
    {
        return FlockManager.IgnorePeriodocAttacks(this);
    }

}
