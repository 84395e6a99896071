/*
 * Moves the player through a knock-back after a hit, split into an air arc, a skid and a small
 * get-up hop. SetDamageTakenFrom must run before BeginMove, because BeginMove reads the stored
 * payload's direction, distance and duration. The total duration is the payload's knock-back
 * duration divided by player mass, and the phase fractions split it; the tweens are chained by
 * giving each phase a delay equal to the phases before it. It may supersede any move except
 * another knock-back.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class KnockBackMove : BaseMove
{
    /// <summary>
    /// Set by SetDamageTakenFrom; BeginMove needs it to be non-null.
    /// </summary>
    protected DamagePayload damageFrom;
	public GameObject knockBackMarker;
    public float knockBackHeight = 2;

    public float skidBackDistanceFraction = 0.8f;
    public float getUpHeight = 1;
    /// <summary>
    /// The defaults 0.4, 0.3 and 0.3 add up to 1, so the three phases fill MoveDuration exactly.
    /// </summary>
    public float inAirFraction = 0.4f;
    public float skidFraction = 0.3f;
    public float getUpFraction = 0.3f;
    protected override void OnEnable()
    {
       
		base.OnEnable();
    }

    internal void SetDamageTakenFrom(DamagePayload enemyDamage)
    {
        
        damageFrom = enemyDamage;
        // Posts OnVerbQueued as soon as the hit source is known.
        Messenger<CombatEvents, BaseMove>.postMessage(CombatEvents.OnVerbQueued, this);
    }
		
	public override bool CanSupercede(BaseMove isThisJumpable)
	{
        if (isThisJumpable is KnockBackMove)
        {
            // A knock-back over another knock-back is logged, Debug.DebugBreak is called, and the
            // move is refused.
            Debug.Log("Trying to do two knockbacks at once!");
            Debug.DebugBreak();
            return false;
        }
        else
        {
            return true;
        }
	}

	
	public override  bool IsRemovedWhenSupercededBy(BaseMove interruptedBy)
	{
		return true;
	}

    public override void BeginMove(Player player)
    {
        base.BeginMove(player);
        float velocityFraction = 1f;

        Vector3 bulletForward = damageFrom.transform.forward;

        // For knockBackDistance 3, fraction 0.8 and mass 1, the skid ends 5.4 units along the hit
        // direction; with mass 2 it ends 2.7 units along.
        float skidBackDistance = (skidBackDistanceFraction * damageFrom.knockBackDistance + damageFrom.knockBackDistance) / player.rigidbody.mass;
        Vector3 getUpPosition = (player.rigidbody.position + bulletForward*skidBackDistance).FlatY();

        RaycastHit raycastHit;
        float skidBack = (getUpPosition - player.rigidbody.position).magnitude;
        // Sweeps the rigidbody along the skid; on a hit, velocityFraction is the share of the skid
        // travelled before contact, for example 2.7 of 5.4 gives 0.5.
        if (player.rigidbody.SweepTest(bulletForward, out raycastHit, skidBack))
        {
            velocityFraction = raycastHit.distance/ skidBack;
            Debug.Log("Knocked into wall: " + velocityFraction.ToString());
        }

        MoveDuration = damageFrom.knockBackDuration / player.rigidbody.mass;
        float inAirDuration = inAirFraction * MoveDuration;
        float skidDuration = skidFraction * MoveDuration;
        float getUpDuration = getUpFraction * MoveDuration;
        
        
        // Replaces any pending completion so CompletedMove fires once, after the new duration.
        InvokeManager.Remove(CompletedMove);
        InvokeManager.Add(CompletedMove, MoveDuration);


        float distance = damageFrom.knockBackDistance / player.rigidbody.mass;
        Vector3 hitPosition = (player.rigidbody.position + bulletForward*distance).FlatY();
        // The apex lies 60% of the way to the landing point and knockBackHeight above it.
        Vector3 inAirPosition = Vector3.Lerp(player.rigidbody.position, hitPosition, 0.6f)+Vector3.up * knockBackHeight;
        Vector3 getUpTakeoff = getUpPosition + Vector3.up * getUpHeight;


        // Turns to face the hit source within half the move or 0.35 s, whichever is shorter.
        player.gameObject.RotateTo(Quaternion.LookRotation(-bulletForward, Vector3.up).eulerAngles, Mathf.Min(MoveDuration * 0.5f, 0.35f), 0, iTween.EaseType.linear);
      
        Vector3[] onlyInAirPath = {
                                                      player.rigidbody.position.FlatY(),
                                                      inAirPosition, hitPosition
                                                  };
        player.rigidbody.MoveToClipped(onlyInAirPath, inAirDuration, 0, iTween.EaseType.easeOutCubic);
        player.Model.gameObject.RotateBy(Vector3.up + Vector3.right *3.25f, inAirDuration, 0, iTween.EaseType.easeOutCubic);
        // The skid is delayed by inAirDuration so it starts as the air phase lands.
        player.rigidbody.MoveToClipped(getUpPosition, skidDuration, inAirDuration, iTween.EaseType.linear);
        player.Model.gameObject.RotateBy(transform.right * -3.25f, skidDuration, inAirDuration, iTween.EaseType.easeOutCubic);

        Vector3[] onlyGetUpPath = {getUpPosition, getUpTakeoff, getUpPosition};

        // The get-up hop goes up getUpHeight and back down, starting after the air and skid
        // phases.
        player.rigidbody.MoveToClipped(onlyGetUpPath, getUpDuration, skidDuration + inAirDuration, iTween.EaseType.linear);
        player.Model.gameObject.RotateTo(Quaternion.LookRotation(-bulletForward, Vector3.up).eulerAngles, getUpDuration, skidDuration + inAirDuration, iTween.EaseType.easeInCubic);

		// Leaves this object at the final landing point.
		transform.position = getUpPosition;
    }
}
