/*
 * Decides when enemies attack the player. It keeps two lists: every spawned enemy that has not
 * died, and the enemies inside the player's attack range. Messenger events and enter/exit calls
 * keep both lists current. A single timer coroutine, PickNewAttacker, waits a delay scaled by wave
 * difficulty and combo. DoAttackSignalAny then signals one random ready enemy and restarts the
 * timer, so the loop runs until reset. Enemy attacks and knockbacks restart the timer, and some
 * flock attacks also schedule a nearby counterattack.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

[RequireComponent (typeof(FlockManager))]
public class AIAttackManager : MonoBehaviour {


    internal FlockManager flockMan;

    private BaseUnit currentAttacker;
    /// <summary>
    /// Enemies currently inside the player's attack range, each listed at most once; filled by
    /// OnEnemyEnter and emptied by OnEnemyExit or death.
    /// </summary>
    private List<BaseUnit> listOfNearbyEnemies = new List<BaseUnit>();
    /// <summary>
    /// Every spawned enemy not yet reported dead; the pool that periodic attack signals pick from.
    /// </summary>
    private List<BaseUnit> listOfActiveEnemies = new List<BaseUnit>();

    /// <summary>
    /// Maps the player's current chain to a multiplier on the attacking move's duration, giving the
    /// delay before a nearby counterattack.
    /// </summary>
    public AnimationCurve CounterAttackVsChain;


    /// <summary>
    /// Base seconds between periodic attack signals, before difficulty and combo scaling.
    /// </summary>
    public float TriggerPeriodicAttackOnEnemiesInRange = 2.0f;


    // Use this for initialization
    protected virtual void Start() {
        flockMan = GetComponent<FlockManager>();
        Messenger<HighLevelEvents>.addListener(HighLevelEvents.OnClearGameplayElements, OnReset);
        Messenger<EnemyEvents, BaseUnit>.addListener(EnemyEvents.OnEnemySpawned, OnEnemySpawned);
        Messenger<EnemyEvents, BaseUnit>.addListener(EnemyEvents.OnEnemyDied, OnEnemyDied);
        Messenger<EnemyEvents, BaseUnit>.addListener(EnemyEvents.OnEnemyBeginActiveAttack, OnEnemyBeginActiveAttack);
        Messenger<EnemyEvents, BaseUnit>.addListener(EnemyEvents.OnEnemyEndRecovery, OnEnemyEndRecovery);
        Messenger<CombatEvents, BaseMove>.addListener(CombatEvents.OnVerbStarted, OnVerbStarted);
        Messenger<EnemyEvents, int>.addListener(EnemyEvents.SignalStartWave, StartWave);
    }

    private void OnEnemyEnter(GameObject enemy){
        BaseUnit enemyUnit = enemy.GetComponent<BaseUnit>();
        // Dead units and duplicates are skipped, so a unit gets OnEnterPlayerAttackRange only once
        // per entry.
        if (enemyUnit != null && !enemyUnit.IsDead() && !listOfNearbyEnemies.Contains(enemyUnit)) {
            listOfNearbyEnemies.Add(enemyUnit);
            enemyUnit.OnEnterPlayerAttackRange();
        }
    }

    private void OnEnemyExit(GameObject enemy){
        BaseUnit enemyUnit = enemy.GetComponent<BaseUnit>();
        if (enemyUnit != null && listOfNearbyEnemies.Contains(enemyUnit)) {
            listOfNearbyEnemies.Remove(enemyUnit);
            enemyUnit.OnExitPlayerAttackRange();
        }
    }

    private void OnEnemySpawned(BaseUnit spawnedEnemy){
        listOfActiveEnemies.AddUnique(spawnedEnemy);
    }

    private void OnEnemyDied(BaseUnit deadFred){
        listOfActiveEnemies.RemoveUnique(deadFred);
        // Going through OnEnemyExit gives a dying unit that was in range its
        // OnExitPlayerAttackRange call.
        OnEnemyExit(deadFred.gameObject);
        listOfNearbyEnemies.RemoveUnique(deadFred);
    }



    private void OnEnemyBeginActiveAttack(BaseUnit attackingUnit){
        //Pick a new attacker to attack after the current one has started
        StopCoroutine("PickNewAttacker");
        // Stopping by name before starting keeps one pending countdown. The string overload of
        // StopCoroutine only stops coroutines started by name, so both calls must keep using the
        // string.
        StartCoroutine("PickNewAttacker");
    }

    private void OnEnemyEndRecovery(BaseUnit attackingUnit){
        //Attacker routine triggers only after the attacker has attacked, and not upon recovery

    }

    private IEnumerator PickNewAttacker() {
        float difficultyModulator = MobDirector.GetCurrentWave().GetDifficultyFraction();
        // A difficulty fraction of 0 keeps the full delay and 1 cuts it to a quarter. For example,
        // 0.5 gives 0.625, so with the default 2 seconds and a combo factor of 1 the wait is 1.25
        // seconds.
        difficultyModulator = Mathf.Lerp(1.0f, 0.25f , difficultyModulator);
        // Outside endless mode, difficulty scaling is dropped and only the combo factor changes
        // the base delay.
        if (ArenaController.Instance.CurrentLevel != ArenaController.ArenaNumber.EndlessModeLevel) difficultyModulator = 1.0f;
        yield return new WaitForSeconds(difficultyModulator*TriggerPeriodicAttackOnEnemiesInRange*Player.player.GetComboDiminishingReturns());
        DoAttackSignalAny();
    }

    private void DoAttackSignalAny(){

        if (Player.player.CanBeAttacked() && listOfActiveEnemies.Count > 0)
        {
            // Nulls, units that cannot attack and units that opt out of periodic attacks are
            // filtered out. The int overload of Random.Range excludes its upper bound, so every
            // ready unit is equally likely.
            var readyAttackers = new List<BaseUnit>(listOfActiveEnemies.Where(n => n != null && n.CanAttack() && !n.IgnorePeriodicAttacks()));
            if (readyAttackers.Count > 0)
            {
                int index = Random.Range(0, readyAttackers.Count);
                currentAttacker = readyAttackers[index];
                currentAttacker.SignalToAttack();
            }
        }
        // Restarting even when nobody was signalled keeps the periodic loop alive.
        StopCoroutine("PickNewAttacker");
        StartCoroutine("PickNewAttacker");
    }

    private void DoAttackSignalType(MobDirector.EnemyType enemyType){
        Debug.Log("Signalling any enemy to attack at" + Time.time);
        if (Player.player.CanBeAttacked() && listOfActiveEnemies.Count > 0)
        {
            var readyAttackers = new List<BaseUnit>(listOfActiveEnemies.Where(n => n != null && n.CanAttack() && !n.IgnorePeriodicAttacks() && n.GetEnemyType() == enemyType));
            if (readyAttackers.Count > 0)
            {
                int index = Random.Range(0, readyAttackers.Count);
                currentAttacker = readyAttackers[index];
                currentAttacker.SignalToAttack();
            }
        }
        StopCoroutine("PickNewAttacker");
        StartCoroutine("PickNewAttacker");
    }

    private void DoAttackSignalNearby(){
        if (Player.player.CanBeAttacked() && listOfNearbyEnemies.Count > 0)
        {

            // Draws only from the in-range list and also honours each unit's flock veto; it does
            // not restart the timer.
            var readyAttackers = new List<BaseUnit>(listOfNearbyEnemies.Where(n => n.CanAttack() && !n.IgnorePeriodicAttacks() && !n.FlockUnit.DisallowProximityAttack()));
            if (readyAttackers.Count > 0)
            {
                int index = Random.Range(0, readyAttackers.Count);
                currentAttacker = readyAttackers[index];
                currentAttacker.SignalToAttack();
            }
        }
    }

	void OnReset() {
        StopCoroutine("PickNewAttacker");
        listOfNearbyEnemies.Clear();
        listOfActiveEnemies.Clear();
        currentAttacker = null;
	}

    void OnShowStart(bool animate) {
        listOfNearbyEnemies.Clear();
        listOfActiveEnemies.Clear();
        currentAttacker = null;
    }

    private void StartWave(int level){
        StartCoroutine("PickNewAttacker");
    }

    internal bool ContainsEnemy(BaseUnit enemy) {
        return listOfNearbyEnemies.Contains(enemy);
    }

    private void OnVerbStarted(BaseMove movement){
        
        AttackTarget attackMove = movement as AttackTarget;
        if (attackMove != null && attackMove.target != null && attackMove.target.FlockUnit.MyFlock != null && attackMove.target.FlockUnit.MyFlock.SignalAttackWhenFlockMateAttacked) {
            float duration = attackMove.MoveDuration;
            // For example, a 0.4 second move with a curve value of 0.5 at the current chain
            // schedules the nearby attack 0.2 seconds later.
            duration = duration * CounterAttackVsChain.Evaluate(Player.player.GetCurrentChain());
            StopCoroutine("PickNewAttacker");
            StartCoroutine("PickNewAttacker");
            // Removing first means repeated attacks replace the pending nearby signal instead of
            // stacking several.
            InvokeManager.Remove(DoAttackSignalNearby);
            InvokeManager.Add(DoAttackSignalNearby, duration);
        }

        if (movement as KnockBackMove != null) {
            StopCoroutine("PickNewAttacker");
            StartCoroutine("PickNewAttacker");
        }
    }


}
