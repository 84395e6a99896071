/*
 * Brings the burrowed player back up at this object's position and strikes nearby enemies.
 * BeginMove holds the player underground for the burrow fraction of MoveDuration, then arcs them
 * up. KnockBackBaddies waits that same time, arms the attack, and schedules a hit on each living
 * enemy that OnEnemyEnter has gathered, ordered by distance. HurtEnemyAfterShockWave delays each
 * hit by distance so damage spreads outward, and enemies entering after arming are hurt on
 * contact.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
public class VerminEmergeMove : BaseMove {


    #region Engine

    private DamagePayload damage;
    private float _radius;
    private bool _isAttackActive;
    /// <summary>
    /// Filled by OnEnemyEnter without duplicates and emptied on unspawn, so a pooled instance does
    /// not carry old targets.
    /// </summary>
    List<BaseUnit> enemiesInDashSpace = new List<BaseUnit>();
    public float burrowFraction = 0.25f;

    public VerminEmergeMove()
    {

    }

    protected override void Awake()
    {
        damage = GetComponent<DamagePayload>();
        _radius = GetComponentInChildren<SphereCollider>().radius;
        base.Awake();
    }


    protected void OnSpawn()
    {
        // Resets the arming flag so a reused instance does no contact damage before its burrow
        // ends.
        _isAttackActive = false;
		Messenger<CombatEvents,BaseMove>.postMessage(CombatEvents.OnVerbQueued,this);
        Debug.Log("Vermin Emerge created");
    }

	protected override void OnUnSpawn ()
	{
        _isAttackActive = false;
        Debug.Log("Cleared enemies in dash space");
        enemiesInDashSpace.Clear();
        base.OnUnSpawn();
    }

    public override bool CanSupercede(BaseMove isThisJumpable)
    {
        if(isThisJumpable as MovementTarget != null 
            || isThisJumpable as AttackTarget != null 
            || isThisJumpable as AttackRecoveryTarget != null
            || isThisJumpable as AttackToken != null
            || isThisJumpable as DashTarget != null
            || isThisJumpable as VerminAttackMove != null)
        {
            return true;
        }
        return base.CanSupercede(isThisJumpable);
    }

    public override void BeginMove(Player player)
    {
        transform.position = transform.position.FlatY();
        // Ends any slow-mo left over from the burrow before the emerge plays.
        SlowMo.StopSlow();
        base.BeginMove(player);
        var burrowTime = burrowFraction*MoveDuration;
        StartCoroutine("KnockBackBaddies");
        player.Model.transform.localRotation = Quaternion.identity;
        player.transform.position = player.transform.position.FlatY()+Vector3.down*3;
        player.gameObject.MoveTo(transform.position.FlatY()+Vector3.down*3,burrowTime*0.5f,0.0f,EaseType.linear);
        var pathToCover = new Vector3[2]{transform.position.FlatY()+Vector3.up*4,transform.position.FlatY()};
        player.gameObject.MoveTo(pathToCover,MoveDuration-burrowTime,burrowTime,EaseType.linear);
        player.Model.RotateBy(Vector3.up*-6,MoveDuration-burrowTime,burrowTime,EaseType.easeOutCubic);
    }

    private void OnEnemyEnter(GameObject enemy)
    {
        var enemyEngine = enemy.GetComponent<BaseUnit>();
        if(enemyEngine!=null)
        {
            if(_isAttackActive)
                enemyEngine.health.Hurt(damage);
            enemiesInDashSpace.AddUnique(enemyEngine);
        }
    }

    private void OnEnemyExit(GameObject enemy)
    {

    }

        internal IEnumerator KnockBackBaddies()
        {
            var burrowDuration = burrowFraction*MoveDuration;
            yield return new WaitForSeconds(burrowDuration);
            // Waiting one physics step lets pending trigger entries reach the list before it is
            // read.
            yield return new WaitForFixedUpdate();
            _isAttackActive = true;
            var allowedSlashEnemies =
            new List<BaseUnit>(from n in enemiesInDashSpace
                              where n.IsDead() == false
                              select n);
            var slashEnemies =
                new List<BaseUnit>(from n in allowedSlashEnemies
                                 orderby (n.transform.position - transform.position).sqrMagnitude
                                 select n);
            for (int i = 0; i < slashEnemies.Count; ++i)
            {
                StartCoroutine("HurtEnemyAfterShockWave", slashEnemies[i]);
            }
            // Keeps the routine alive for the rest of the move; nothing follows it.
            yield return new WaitForSeconds((1.0f-burrowFraction)*MoveDuration);
        }

    private IEnumerator HurtEnemyAfterShockWave(BaseUnit enemy)
    {
        // With radius 4, enemy radius 1 and distance 5, the fraction is 1, halved to 0.5. With
        // MoveDuration 2 and burrowFraction 0.25, the hit then waits 0.5*1.5 = 0.75 seconds.
        var distanceFraction = Mathf.Clamp01((enemy.transform.position - transform.position).FlatY().magnitude / (_radius + enemy.GetRadius()));
        distanceFraction *= 0.5f;
        var waitFor = distanceFraction * ((1.0f - burrowFraction) * MoveDuration);
        yield return new WaitForSeconds(waitFor);
        // Skips enemies that died during the wait.
        if(enemy.IsDead() == false)
        {
            enemy.health.Hurt(damage);
        }
    }

    #endregion
}
