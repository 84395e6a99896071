/*
 * Flock for Ice Apes. Its distance from the player changes with the freeze state, and it
 * recalculates positions when the player is frozen or unfrozen. When the player is not frozen,
 * each sibling's distance swings on a phase-shifted sine wave. When the player is frozen, the
 * flock takes part in periodic attacks.
 */
using UnityEngine;

public class IceApeFlock : Flock
{
    float normalDistance;
    protected override void Awake()
    {
        // Stores the authored distance before UpdateFlockPosition starts overwriting
        // BaseDistanceFromPlayer on every call.
        normalDistance = BaseDistanceFromPlayer;
        base.Awake();
    }
    protected override void OnEnable()
    {
        // Both events share one handler, so positions are recalculated on entering and on leaving
        // the freeze; OnDisable removes the listeners.
        Messenger<EnemyEvents>.addListener(EnemyEvents.OnFreezePlayer, OnFreezePlayer);
        Messenger<EnemyEvents>.addListener(EnemyEvents.OnUnFreezePlayer, OnFreezePlayer);
        base.OnEnable();
    }
    protected override void OnDisable()
    {
        Messenger<EnemyEvents>.removeListener(EnemyEvents.OnFreezePlayer, OnFreezePlayer);
        Messenger<EnemyEvents>.removeListener(EnemyEvents.OnUnFreezePlayer, OnFreezePlayer);
        base.OnDisable();
    }

    void OnFreezePlayer()
    {
        FlockManager.UpdatePosForType(MobDirector.EnemyType.IceApe);
    }

    internal override void UpdateFlockPosition(float masterAngle, int siblingNumber, int numSiblings)
    {
        // While the player is frozen, the flock ends up at the authored distance.
        if (Player.player.IsFrozen() == true)
        {
            float offsetPercentage = siblingNumber / (float)numSiblings;
            float sin = Mathf.Sin((Time.time * 2.5f) + (offsetPercentage * 2f * Mathf.PI));
            sin = (sin + 1f) / 2f;
            BaseDistanceFromPlayer = Mathf.Lerp(normalDistance * 0.5f, normalDistance, sin);

            BaseDistanceFromPlayer = normalDistance;
        }
        else
        {
            float offsetPercentage = siblingNumber / (float)numSiblings;
            float sin = Mathf.Sin((Time.time * 1.75f) + (offsetPercentage * 2f * Mathf.PI));
            sin = (sin + 1f) / 2f;
            // The sine period is about 3.6 s, and the phase is spread by sibling; with a normal
            // distance of 4 it swings between 1.8 and 16.
            BaseDistanceFromPlayer = Mathf.Lerp(normalDistance * 0.45f, normalDistance * 4f, sin);
        }
    	base.UpdateFlockPosition(masterAngle, siblingNumber, numSiblings);
    }

    public override bool IgnorePeriodicAttacks()
    {
        // A frozen player is never ignored for periodic attacks.
        if (Player.player.IsFrozen() == true)
        {
            return false;
        }
        return base.IgnorePeriodicAttacks();
    }
}
