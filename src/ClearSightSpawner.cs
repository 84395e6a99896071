/*
 * Decides, for each enemy, whether killing it now should drop a clear-sight pickup, and spawns
 * that pickup when the enemy dies. Awake picks the rule from the enemy's FlockUnit type. OnEnable,
 * event handlers, and internal hooks called from outside then toggle one flag through
 * OnClearSightBecomeAvailable and OnClearSightBecomeUnAvailable, which also show or fade an icon
 * over the enemy. The handlers swap subscriptions in pairs, so each state listens for the event
 * that ends it. On death, OnEnemyDied drops the type-specific listeners, and
 * TrySpawnClearSightPickup checks the flag and schedules the pickup after the death delay. Reset
 * and unspawn clear the icon and any pending spawn.
 */
using UnityEngine;
using System.Collections.Generic;

public class ClearSightSpawner : MonoBehaviour {

    public GameObject ClearSightPrefab;
    public ClearSightAvaillabilityIcon IconPrefab;
    /// <summary>
    /// Non-null only while an icon is showing; it is set back to null whenever the icon fades or is
    /// removed, so at most one icon exists per enemy.
    /// </summary>
    ClearSightAvaillabilityIcon _icon;

    /// <summary>
    /// Fixed in Awake; it selects which switch branch runs in OnEnable, ClearListeners,
    /// RewardConditionsMet and the formation and recovery hooks.
    /// </summary>
    MobDirector.EnemyType _rewardConditionStyle;
    BaseUnit _mob;
    /// <summary>
    /// True while the enemy currently qualifies for a drop; it is read at death time by
    /// TrySpawnClearSightPickup.
    /// </summary>
    bool _rewardConditionsMet;
    /// <summary>
    /// Stored by TrySpawnClearSightPickup and read by SpawnClearSight, because the scheduled
    /// callback takes no arguments.
    /// </summary>
    private Vector3 positionToSpawnAt = Vector3.zero;
    private Quaternion rotationToSpawnAt = Quaternion.identity;
    public FlagPickup FlagPickupPrefab;

    public bool NewStyleIceApes = true;

    #region START_UP
    void Awake()
    {
        _mob = GetComponent<BaseUnit>();
        _rewardConditionStyle = _mob.GetComponent<FlockUnit>().enemyType;
    }
    void OnEnable()
    {
        // Starts each life as unavailable; the branches below may turn it on at once.
        _rewardConditionsMet = false;
        switch (_rewardConditionStyle)
        {
            // A FearLine enemy qualifies unless bastard mode is active, and each state subscribes
            // to the event that flips it.
            case MobDirector.EnemyType.FearLine:
                if (!MobDirector.IsBastardMode())
                {
                    OnClearSightBecomeAvailable();
                    Messenger<EnemyEvents>.addListener(EnemyEvents.OnEnterBastardMode, OnEnterBastardMode);
                    Messenger<EnemyEvents>.removeListener(EnemyEvents.OnExitBastardMode, OnExitBastardMode);
                }
                else
                {
                    OnClearSightBecomeUnAvailable();
                    Messenger<EnemyEvents>.addListener(EnemyEvents.OnExitBastardMode, OnExitBastardMode);
                    Messenger<EnemyEvents>.removeListener(EnemyEvents.OnEnterBastardMode, OnEnterBastardMode);
                }
                break;

            case MobDirector.EnemyType.StrongHorn:
                // A StrongHorn enemy starts unavailable and has no listener here that turns it on.
                OnClearSightBecomeUnAvailable();
                break;

            // A Howler enemy is switched only by OnBeginRecovery and OnEndRecovery.
            case MobDirector.EnemyType.Howler:
                break;

            case MobDirector.EnemyType.IceApe:
                if (NewStyleIceApes)
                {
                    // In the event-driven style, an IceApe enemy qualifies while the player is
                    // frozen.
                    if (Player.player.IsFrozen())
                    {
                        OnClearSightBecomeAvailable();
                        Messenger<EnemyEvents>.addListener(EnemyEvents.OnUnFreezePlayer, OnUnFreezePlayer);
                        Messenger<EnemyEvents>.removeListener(EnemyEvents.OnFreezePlayer, OnFreezePlayer);
                    }
                    else
                    {
                        Messenger<EnemyEvents>.removeListener(EnemyEvents.OnUnFreezePlayer, OnUnFreezePlayer);
                        Messenger<EnemyEvents>.addListener(EnemyEvents.OnFreezePlayer, OnFreezePlayer);
                    }
                }
                else
                {
                    // The older style polls every five fixed steps instead; with a fixed step of
                    // 0.02 that is every 0.1 seconds.
                    InvokeRepeating("UpdateMonkeyCheck", 0, Time.fixedDeltaTime * 5);
                }
                break;

            // A Vermin enemy qualifies while the player is mid-dash. If the player is already
            // dodging at enable time, the drop starts available and waits for the dash to end.
            case MobDirector.EnemyType.Vermin:
                if (Player.player.IsDodging())
                {
                    OnClearSightBecomeAvailable();
                    Messenger<CombatEvents, BaseMove>.addListener(CombatEvents.OnVerbCompleted, OnVerbCompletedOrInterrupted);
                    Messenger<CombatEvents, BaseMove>.addListener(CombatEvents.OnVerbInterrupted, OnVerbCompletedOrInterrupted);
                }
                else
                {
                    Messenger<CombatEvents, BaseMove>.addListener(CombatEvents.OnVerbStarted, OnVerbStarted);
                }
                break;
            default:
                break;
        }

    }

    /// <summary>
    /// Listeners are dropped first so that no late event can change the flag between the death and
    /// the spawn check.
    /// </summary>
    internal void OnEnemyDied(Vector3 targetDeathPos, float deathDuration)
    {
        ClearListeners();
        TrySpawnClearSightPickup(targetDeathPos, deathDuration);
    }
    void OnSpawn()
    {
        Messenger<HighLevelEvents>.addListener(HighLevelEvents.OnClearGameplayElements, OnReset);
        Messenger<EnemyEvents>.addListener(EnemyEvents.OnEnemyWipeOut, OnEnemyWipeOut);
    }

    void OnUnSpawn()
    {
        Messenger<HighLevelEvents>.removeListener(HighLevelEvents.OnClearGameplayElements, OnReset);
        Messenger<EnemyEvents>.removeListener(EnemyEvents.OnEnemyWipeOut, OnEnemyWipeOut);
        ClearListeners();
        OnClearSightBecomeUnAvailable();
        OnClearSightIconInstantRemove();
        // Cancels a scheduled spawn so a recycled enemy does not drop a pickup from its previous
        // life.
        InvokeManager.Remove(SpawnClearSight);
    }

    void OnReset()
    {
        ClearListeners();
        OnClearSightBecomeUnAvailable();
        OnClearSightIconInstantRemove();
        InvokeManager.Remove(SpawnClearSight);
    }

    /// <summary>
    /// Mirrors the subscriptions OnEnable can make for each type. Removing a listener that was
    /// never added is done freely here and in the other handlers.
    /// </summary>
    void ClearListeners()
    {
        switch (_rewardConditionStyle)
        {
            case MobDirector.EnemyType.FearLine:
                Messenger<EnemyEvents>.removeListener(EnemyEvents.OnExitBastardMode, OnExitBastardMode);
                Messenger<EnemyEvents>.removeListener(EnemyEvents.OnEnterBastardMode, OnEnterBastardMode);
                break;

            case MobDirector.EnemyType.StrongHorn:
                break;

            case MobDirector.EnemyType.Howler:
                break;

            case MobDirector.EnemyType.IceApe:
                if (NewStyleIceApes)
                {
                    Messenger<EnemyEvents>.removeListener(EnemyEvents.OnFreezePlayer, OnFreezePlayer);
                    Messenger<EnemyEvents>.removeListener(EnemyEvents.OnUnFreezePlayer, OnUnFreezePlayer);
                }
                else
                {
                    CancelInvoke("UpdateMonkeyCheck");
                }
                break;

            case MobDirector.EnemyType.Vermin:
                Messenger<CombatEvents, BaseMove>.removeListener(CombatEvents.OnVerbCompleted, OnVerbCompletedOrInterrupted);
                Messenger<CombatEvents, BaseMove>.removeListener(CombatEvents.OnVerbInterrupted, OnVerbCompletedOrInterrupted);
                Messenger<CombatEvents, BaseMove>.removeListener(CombatEvents.OnVerbStarted, OnVerbStarted);
                break;

            default:
                break;
        }
    }




    void OnExitBastardMode()
    {
        OnClearSightBecomeAvailable();
        Messenger<EnemyEvents>.removeListener(EnemyEvents.OnExitBastardMode, OnExitBastardMode);
        Messenger<EnemyEvents>.addListener(EnemyEvents.OnEnterBastardMode, OnEnterBastardMode);
    }
    void OnEnterBastardMode()
    {
        OnClearSightBecomeUnAvailable();
        Messenger<EnemyEvents>.addListener(EnemyEvents.OnExitBastardMode, OnExitBastardMode);
        Messenger<EnemyEvents>.removeListener(EnemyEvents.OnEnterBastardMode, OnEnterBastardMode);
    }
    #endregion
    #region MONO_BEHAVIOUR_FUNCTIONS

    /// <summary>
    /// A FearLine enemy that reaches formation no longer qualifies, whether it is alive or dead.
    /// </summary>
    internal void OnEnemyReachedFormation()
    {
        switch (_rewardConditionStyle)
        {
            case MobDirector.EnemyType.FearLine:
                if (_mob.IsDead())
                {
                    OnClearSightBecomeUnAvailable();
                }
                else
                {
                    OnClearSightBecomeUnAvailable();
                }
                break;
        }
    }
    /// <summary>
    /// A FearLine enemy that breaks formation qualifies only while it is still alive.
    /// </summary>
    internal void OnEnemyLeftFormation()
    {
        switch (_rewardConditionStyle)
        {
            case MobDirector.EnemyType.FearLine:
                if (_mob.IsDead())
                {
                    OnClearSightBecomeUnAvailable();
                }
                else
                {
                    OnClearSightBecomeAvailable();
                }
                break;
        }
    }
    /// <summary>
    /// A living Howler qualifies for the length of its recovery window, from OnBeginRecovery until
    /// OnEndRecovery.
    /// </summary>
    internal void OnBeginRecovery()
    {
        if (!_mob.IsDead())
        {
            switch (_rewardConditionStyle)
            {
                case MobDirector.EnemyType.Howler:
                    OnClearSightBecomeAvailable();
                    break;
            }
        }
    }
    internal void OnEndRecovery()
    {
        if (!_mob.IsDead())
        {
            switch (_rewardConditionStyle)
            {
                case MobDirector.EnemyType.Howler:
                    OnClearSightBecomeUnAvailable();
                    break;
            }
        }
    }

    /// <summary>
    /// Once the dash (DashTarget) that made the drop available finishes or is interrupted, the drop
    /// is withdrawn and the handler goes back to waiting for the next dash to start. If the enemy
    /// is already dead, it only unsubscribes.
    /// </summary>
    void OnVerbCompletedOrInterrupted(BaseMove move)
    {
        if (_mob.IsDead())
        {
            Messenger<CombatEvents, BaseMove>.removeListener(CombatEvents.OnVerbCompleted, OnVerbCompletedOrInterrupted);
            Messenger<CombatEvents, BaseMove>.removeListener(CombatEvents.OnVerbInterrupted, OnVerbCompletedOrInterrupted);
            Messenger<CombatEvents, BaseMove>.removeListener(CombatEvents.OnVerbStarted, OnVerbStarted);
            return;
        }

        if (move as DashTarget != null)
        {
            OnClearSightBecomeUnAvailable();
            Messenger<CombatEvents, BaseMove>.removeListener(CombatEvents.OnVerbCompleted, OnVerbCompletedOrInterrupted);
            Messenger<CombatEvents, BaseMove>.removeListener(CombatEvents.OnVerbInterrupted, OnVerbCompletedOrInterrupted);
            Messenger<CombatEvents, BaseMove>.addListener(CombatEvents.OnVerbStarted, OnVerbStarted);
        }
    }
    /// <summary>
    /// Mirror of the handler above: the start of a dash makes the drop available and switches to
    /// listening for its end. Any other move is ignored.
    /// </summary>
    void OnVerbStarted(BaseMove move)
    {
        if (_mob.IsDead())
        {
            Messenger<CombatEvents, BaseMove>.removeListener(CombatEvents.OnVerbCompleted, OnVerbCompletedOrInterrupted);
            Messenger<CombatEvents, BaseMove>.removeListener(CombatEvents.OnVerbInterrupted, OnVerbCompletedOrInterrupted);
            Messenger<CombatEvents, BaseMove>.removeListener(CombatEvents.OnVerbStarted, OnVerbStarted);
            OnClearSightBecomeUnAvailable();
            return;
        }

        if (move as DashTarget != null)
        {
            OnClearSightBecomeAvailable();
            Messenger<CombatEvents, BaseMove>.removeListener(CombatEvents.OnVerbStarted, OnVerbStarted);
            Messenger<CombatEvents, BaseMove>.addListener(CombatEvents.OnVerbCompleted, OnVerbCompletedOrInterrupted);
            Messenger<CombatEvents, BaseMove>.addListener(CombatEvents.OnVerbInterrupted, OnVerbCompletedOrInterrupted);
        }

    }
    #endregion

    internal void TrySpawnClearSightPickup(float waitForDuration) 
    {
        TrySpawnClearSightPickup(transform.position, waitForDuration);
    }

    /// <summary>
    /// When the conditions fail, the icon is removed at once instead of faded. The Remove-then-Add
    /// pair keeps only one spawn pending, at the latest position.
    /// </summary>
    internal void TrySpawnClearSightPickup(Vector3 position, float waitForDuration)
    {
        if (RewardConditionsMet())
        {
            if (ClearSightPrefab != null)
            {
                positionToSpawnAt = position;
                rotationToSpawnAt = transform.rotation;
                InvokeManager.Remove(SpawnClearSight);
                InvokeManager.Add(SpawnClearSight, waitForDuration);
            }
        }
        else
        {
            OnClearSightIconInstantRemove();
        }
    }
    /// <summary>
    /// Clears the icon at the moment the pickup appears, so the pickup replaces it on screen.
    /// </summary>
    void SpawnClearSight()
    {
        OnClearSightIconInstantRemove();
        ObjectPoolManager.createPooled(ClearSightPrefab, positionToSpawnAt, rotationToSpawnAt);
    }

    #region MONKEY_ONLY_STUFF
    internal void OnUnFreezePlayer()
    {
        // The type check makes these freeze hooks do nothing on any enemy that is not an
        // event-driven IceApe.
        if (_rewardConditionStyle == MobDirector.EnemyType.IceApe && NewStyleIceApes)
        {
            Messenger<EnemyEvents>.removeListener(EnemyEvents.OnUnFreezePlayer, OnUnFreezePlayer);
            Messenger<EnemyEvents>.addListener(EnemyEvents.OnFreezePlayer, OnFreezePlayer);
            OnClearSightBecomeUnAvailable();
        }
    }

    internal void OnFreezePlayer()
    {
        if (_rewardConditionStyle == MobDirector.EnemyType.IceApe && NewStyleIceApes)
        {
            Messenger<EnemyEvents>.addListener(EnemyEvents.OnUnFreezePlayer, OnUnFreezePlayer);
            Messenger<EnemyEvents>.removeListener(EnemyEvents.OnFreezePlayer, OnFreezePlayer);
            OnClearSightBecomeAvailable();
        }
    }
     #endregion

    /// <summary>
    /// For Vermin the answer is recomputed from the player's live dodge state at call time. Every
    /// other type returns the stored flag.
    /// </summary>
    internal bool RewardConditionsMet()
    {
        switch (_rewardConditionStyle)
        {
            case MobDirector.EnemyType.FearLine: break;
            case MobDirector.EnemyType.Howler: break;
            case MobDirector.EnemyType.StrongHorn: break;
            case MobDirector.EnemyType.IceApe: break;
            case MobDirector.EnemyType.Vermin: _rewardConditionsMet=Player.player.IsDodging(); break;
        }
        return _rewardConditionsMet;
    }
    /// <summary>
    /// Acts only when the polled result differs from the flag, so the flash and the icon do not
    /// repeat on every poll.
    /// </summary>
    void UpdateMonkeyCheck()
    {
        bool backstabbingMonkey = IsPlayerBackStabbingMonkey();

        if (_rewardConditionsMet != backstabbingMonkey)
        {
            if (backstabbingMonkey)
            {
                OnClearSightBecomeAvailable();
            }
            else
            {
                OnClearSightBecomeUnAvailable();
            }
        }
    }
    /// <summary>
    /// A negative dot product means the player stands more than 90 degrees off the monkey's level
    /// facing. Example: monkey facing +z, player directly behind at -z, dot is -1, so the result is
    /// true.
    /// </summary>
    bool IsPlayerBackStabbingMonkey()
    {
        Vector3 directionToPlayer = (Player.player.Model.transform.position - _mob.Model.transform.position).FlatY().normalized;
        float value = Vector3.Dot(_mob.Model.transform.forward.FlatY().normalized, directionToPlayer);
        return value < 0;
    }


    /// <summary>
    /// Flashes the enemy on every call. A new icon is made only if none exists and the player is
    /// alive, and it then follows the enemy's model.
    /// </summary>
    internal void OnClearSightBecomeAvailable()
    {

       _mob.hurtFlash.FlashFor(0.05f);
        
        _rewardConditionsMet = true;
        if (_icon == null && !Player.player.IsDead())
        {
            _icon = ObjectPoolManager.createPooled(IconPrefab.gameObject, _mob.Model.transform.position, Quaternion.identity).GetComponent<ClearSightAvaillabilityIcon>();
            _icon.SetTargetTransform(_mob.Model.transform);
        }
    }
    /// <summary>
    /// Fades the icon out through Disappear, whereas OnClearSightIconInstantRemove removes it at
    /// once; both reset the flag.
    /// </summary>
    void OnClearSightBecomeUnAvailable()
    {
        _rewardConditionsMet = false;
        if (_icon != null)
        {
            _icon.Disappear();
            _icon = null;
        }
    }
    void OnClearSightIconInstantRemove()
    {
        _rewardConditionsMet = false;
        if (_icon != null)
        {
            _icon.ImmediateRemove();
            _icon = null;
        }
    }

    void OnEnemyWipeOut()
    {
    }

    /// <summary>
    /// Returns the stored flag without the Vermin recheck that RewardConditionsMet does.
    /// </summary>
    internal bool IsRewardConditionMet()
    {
        return _rewardConditionsMet;
    }
}
