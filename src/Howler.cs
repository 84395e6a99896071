/*
 * A Howler tires only near the player. When it is within BeginTireOutAtRadiusFromPlayer of the
 * player, a repeating tally adds up the flat distance it walks. Its flock speed eases from 1.5
 * times down to 1 times as that distance nears the snooze threshold. Past the threshold it
 * snoozes: it pauses forming-up movement, tilts and shows a recovery effect, and InvokeManager
 * schedules a warning flash and then a wakeup that restarts the tally. Being hurt, attacking,
 * death, reset and unspawn each cancel the pending snooze callbacks and the tally, and some of
 * them restart the tally after a delay.
 */
using UnityEngine;
using System.Collections;

public class Howler : BaseUnit
{
    /// <summary>
    /// The distance threshold for the next snooze, set by SetDynamicSnoozeDistance; float.MaxValue
    /// means the player is too far away for tiring to apply.
    /// </summary>
    float _slightlyRandomizedSnooze = 0;
    float _groundCovered = 0;
    public float SnoozeAfterDistance = 10f;
    public float BeginTireOutAtRadiusFromPlayer = 10f;
    public float SnoozeDuration = 5f;
    public float PreWakeupFlashDuration = 1.5f;
    Vector3 lastPos = Vector3.zero;
    public float TiredOutFraction()
    {
        // Walked distance over the threshold, reaching 1 when a snooze starts; it stays near 0
        // while the threshold is float.MaxValue.
        return _groundCovered / _slightlyRandomizedSnooze;
    }

    protected override void OnEnable()
    {
        _groundCovered = 0f;
        lastPos = transform.position.FlatY();
        // Cancelled first so that re-enabling does not stack a second repeating tally.
        CancelInvoke("TallyDistanceTravelled");
        SetDynamicSnoozeDistance();
        // The tally runs every five fixed timesteps, not every physics step.
        InvokeRepeating("TallyDistanceTravelled", 0f, Time.fixedDeltaTime * 5f);
        base.OnEnable();
    }

    internal override void OnDied(DamagePayload damage)
    {
        _groundCovered = 0f;
        CancelInvoke("TallyDistanceTravelled");
        InvokeManager.Remove(EndSnooze);
        InvokeManager.Remove(PreEndSnooze);
        base.OnDied(damage);
    }

    internal override void OnHurt(DamagePayload damage)
    {
        // A hit wakes a snoozing Howler at once and drops its pending wakeup; tallying resumes
        // with a fresh threshold only after the knockback ends.
        EndSnooze();
        InvokeManager.Remove(EndSnooze);
        InvokeManager.Remove(PreEndSnooze);
        CancelInvoke("TallyDistanceTravelled");
        base.OnHurt(damage);
        SetDynamicSnoozeDistance();
        _groundCovered = 0f;
        InvokeRepeating("TallyDistanceTravelled", damage.knockBackDuration, Time.fixedDeltaTime * 5f);
    }

    internal override void OnBeginAttacking()
    {
        InvokeManager.Remove(EndSnooze);
        InvokeManager.Remove(PreEndSnooze);
        CancelInvoke("TallyDistanceTravelled");
        // Tallying is held off for the attack's duration, so the attack run does not count toward
        // tiring.
        InvokeRepeating("TallyDistanceTravelled", GetDifficultyBlendedAttackDuration(), Time.fixedDeltaTime * 5f);
        base.OnBeginAttacking();
    }

    protected override IEnumerator HurtAnim(DamagePayload damage)
    {
        // Stops the tally for the hurt animation; OnHurt schedules the restart.
        CancelInvoke("TallyDistanceTravelled");
        return base.HurtAnim(damage);
    }

    void TallyDistanceTravelled()
    {
        if (FlockUnit.MyFlock != null)
        {
            // Resets speed to the flock's base each tick, so the boost below applies to a fixed
            // base and does not build on itself.
            FlockUnit.speed = FlockUnit.MyFlock.MoveTowardFlockSpeed;
        }

        if (IsAttacking() == true)
        {
            // Distance walked while attacking never counts; the count restarts from zero.
            _groundCovered = 0;
        }

        // While the player is out of range, the range is checked again each tick and nothing
        // builds up; on entering range the count starts from zero.
        if (_slightlyRandomizedSnooze == float.MaxValue)
        {
            SetDynamicSnoozeDistance();
            if (_slightlyRandomizedSnooze == float.MaxValue)
            {
                _groundCovered = 0;
                return;
            }
            else
            {
                _groundCovered = 0;
            }
        }

        _groundCovered += (transform.position.FlatY() - lastPos).magnitude;
        // Fraction 0 gives 1.5 times the base speed, 0.5 gives 1.25 times and 1 gives the base
        // speed.
        FlockUnit.speed = Mathf.Lerp(FlockUnit.speed * 1.5f, FlockUnit.speed,  TiredOutFraction());
        lastPos = transform.position.FlatY();
        // Example: the player is 4 away, the radius is 10 and SnoozeAfterDistance is 10, so the
        // threshold is 14 and a snooze starts once 14 units have been walked.
        if (_groundCovered > _slightlyRandomizedSnooze)
        {
            _groundCovered = 0f;
            CancelInvoke("TallyDistanceTravelled");
            BeginSnooze();
        }
    }

    void BeginSnooze()
    {
        FlockUnit.PauseFormingUpMovement();
        // Tilts the model forward; PreEndSnooze tilts it back by the same amount.
        Model.RotateBy(Vector3.right * 0.23f, 0.9f, 0, EaseType.easeOutBounce);
        StartRecoveryEffect();
        InvokeManager.Remove(PreEndSnooze);
        InvokeManager.Remove(EndSnooze);
        // With the defaults, the flash starts at 3.5 s and the wakeup comes at 5 s.
        InvokeManager.Add(PreEndSnooze, SnoozeDuration - PreWakeupFlashDuration);
        InvokeManager.Add(EndSnooze, SnoozeDuration);
    }
    
    void PreEndSnooze()
    {
        hurtFlash.FlashFor(PreWakeupFlashDuration);
        Model.RotateBy(Vector3.right * -0.23f, PreWakeupFlashDuration, 0, EaseType.easeInBounce);
    }

    void EndSnooze()
    {
        CancelInvoke("TallyDistanceTravelled");
        SetDynamicSnoozeDistance();
        InvokeRepeating("TallyDistanceTravelled", 0f, Time.fixedDeltaTime * 5f);
        // Sets the rotation back directly rather than relying on the reverse tilt ending exactly
        // level.
        Model.transform.localRotation = Quaternion.identity;
        FlockUnit.PlayFormingUpMovement();
        EndRecoveryEffect();
    }

    void SetDynamicSnoozeDistance()
    {
        // Flat distance to the player, ignoring height.
        float dist = (Player.player.transform.position - transform.position).FlatY().magnitude;
        if (BeginTireOutAtRadiusFromPlayer > dist)
        {
            _slightlyRandomizedSnooze = dist + SnoozeAfterDistance;
            // Floors the threshold at half the radius; with a radius of 10 it is never below 5.
            _slightlyRandomizedSnooze = Mathf.Max(BeginTireOutAtRadiusFromPlayer * 0.5f, _slightlyRandomizedSnooze);
        }
        else
        {
            _slightlyRandomizedSnooze = float.MaxValue;
        }
        // Resetting lastPos stops movement made before this call from counting in the next tally.
        lastPos = transform.position.FlatY();
    }

    protected override void OnReset()
    {
        _groundCovered = 0;
        InvokeManager.Remove(EndSnooze);
        InvokeManager.Remove(PreEndSnooze);
        CancelInvoke("TallyDistanceTravelled");
        base.OnReset();
    }

    protected override void OnUnSpawn()
    {
        _groundCovered = 0;
        CancelInvoke("TallyDistanceTravelled");
        InvokeManager.Remove(EndSnooze);
        InvokeManager.Remove(PreEndSnooze);
        base.OnUnSpawn();
    }
}
