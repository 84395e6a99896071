/*
 * Tigger has a stunned state that is shared through Messenger events. When a hit would deal
 * exactly 1 damage while health is above 1, the unit takes no damage; it posts OnExitBastardMode
 * instead, which interrupts, freezes and flashes every listening Tigger. When a freeze ends, a
 * live and active Tigger with health above 1 posts OnEnterBastardMode. Listeners are added in
 * OnEnable and removed on death.
 */
using UnityEngine;

public class Tigger : BaseUnit
{
    public float TiggerStunnedDuration = 5f;

    protected override void OnEnable()
    {
        Messenger<EnemyEvents>.addListener(EnemyEvents.OnExitBastardMode, OnExitBastardMode);
        Messenger<EnemyEvents>.addListener(EnemyEvents.OnEnterBastardMode, OnEnterBastardMode);
        base.OnEnable();
    }

    internal override void OnHurt(DamagePayload damage)
    {
        // Such a hit is absorbed completely and triggers the shared stun instead.
        if (health.GetHealth() > 1 && damage.GetDamage(health) == 1)
        {
            Messenger<EnemyEvents>.postMessage(EnemyEvents.OnExitBastardMode);
            return;
        }

        base.OnHurt(damage);
    }

    internal override void OnDied(DamagePayload damage)
    {
        Messenger<EnemyEvents>.removeListener(EnemyEvents.OnExitBastardMode, OnExitBastardMode);
        Messenger<EnemyEvents>.removeListener(EnemyEvents.OnEnterBastardMode, OnEnterBastardMode);
        base.OnDied(damage);
    }

    public override void OnInputDown(InputVO e)
    {
        // Presses are ignored while health is exactly 2.
        if (health.GetHealth() == 2)
        {
            return;
        }

        base.OnInputDown(e);
    }

    void OnExitBastardMode()
    {
        InterruptAttack();
        // Every listening Tigger is frozen for TiggerStunnedDuration, including the one that was
        // hit.
        DoFreeze(TiggerStunnedDuration);
        DoSpawnInEffect();
    }

    protected override void Unfreeze()
    {
        if (!IsDead() && health.GetHealth() > 1 && gameObject.active == true)
        {
            // Posted before the base unfreeze, so every listener plays its spawn-in effect.
            Messenger<EnemyEvents>.postMessage(EnemyEvents.OnEnterBastardMode);
        }
        
        base.Unfreeze();
    }

    void OnEnterBastardMode()
    {
        DoSpawnInEffect();
    }
}
