/*
 * Performs a spin slash that hits each living enemy found in its trigger volume one after another,
 * in order of their angle around this object. OnEnable posts OnVerbQueued, clears the enemy list
 * and grows the volume as combo returns diminish. BeginMove resets the player's tweens and model
 * and starts KnockBackBaddies and the DoSpin animation. While KnockBackBaddies is hitting,
 * _isAttackActive is true, so enemies entering the volume are also hurt as they arrive.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FearLineSlash : BaseMove
{

    DamagePayload damage;

    List<BaseUnit> enemiesInDashSpace = new List<BaseUnit>();

    protected override void Awake()
    {
        damage = GetComponent<DamagePayload>();
        base.Awake();
    }
    /// <summary>
    /// True only during the hit sequence in KnockBackBaddies; OnEnable resets it.
    /// </summary>
    bool _isAttackActive;
    protected override void OnEnable()
    {
        _isAttackActive = false;
        Messenger<CombatEvents, BaseMove>.postMessage(CombatEvents.OnVerbQueued, this);
        enemiesInDashSpace.Clear();
        // Scale is 1 plus the missing share of the combo value: 1 gives scale 1, and 0.5 gives
        // 1.5.
        transform.localScale = Vector3.one * (1 + (1-Player.player.GetComboDiminishingReturns()));
        base.OnEnable();	
    }

    public override bool CanSupercede(BaseMove isThisJumpable)
    {
        // Unlike DashTarget, any KnockBackMove, DeathMove included, can be superseded here.
        if (isThisJumpable as MovementTarget != null
       || isThisJumpable as AttackTarget != null
       || isThisJumpable as AttackRecoveryTarget != null
       || isThisJumpable as AttackToken != null
       || isThisJumpable as DashTarget != null || isThisJumpable is KnockBackMove)
        {
            return true;
        }
        return base.CanSupercede(isThisJumpable);
    }

    public override void BeginMove(Player player)
    {
        base.BeginMove(player);
        
        StartCoroutine("KnockBackBaddies");
        iTween.Stop(player.gameObject, true);
        player.Model.transform.localRotation = Quaternion.identity;
        player.transform.position = player.transform.position.FlatY();
        StartCoroutine("DoSpin");
      
    }
    private IEnumerator DoSpin()
    {
        
        // Starts the spin at the end of the frame, after BeginMove has reset the model's rotation.
        yield return new WaitForEndOfFrame();

        Player.player.Model.RotateBy(Vector3.up*-6, MoveDuration, 0, iTween.EaseType.easeOutElastic);

        Player.player.Model.PunchScale(Vector3.one * 4, MoveDuration * 0.25f, 0);

    }

    public override bool IsRemovedWhenSupercededBy(BaseMove interruptedBy)
    {
        return true;
    }
    private void OnEnemyEnter(GameObject enemy)
    {
        BaseUnit enemyBase = enemy.GetComponent<BaseUnit>();
        if (_isAttackActive)
        {
            // Enemies that enter while hits are running are hurt on entry; they are not in the
            // sorted copy, so the loop does not hit them again.
            enemyBase.health.Hurt(damage);
        }

        enemiesInDashSpace.AddUnique(enemyBase);
    }
    private void OnEnemyExit(GameObject enemy)
    {

    }

    internal IEnumerator KnockBackBaddies()
    {

        // Two physics steps give the trigger time to report the enemies already inside before the
        // list is read.
        yield return new WaitForFixedUpdate();
        yield return new WaitForFixedUpdate();
        

        List<BaseUnit> allowedSlashEnemies = new List<BaseUnit>(enemiesInDashSpace.Where(n  => !n.IsDead() ));
        // Sorting by yaw from 0 to 360 makes the hits sweep around this object.
        List<BaseUnit> slashEnemies = new List<BaseUnit>(allowedSlashEnemies.OrderBy(n => 
        Quaternion.LookRotation((n.transform.position - transform.position),Vector3.up).eulerAngles.y));

        int numBaddiesAtStart = slashEnemies.Count;

        foreach (BaseUnit enemy in slashEnemies)
        {
            enemy.InterruptAttack();
        }
        // For MoveDuration 1 and three enemies, waitTime is 0.25, so each hit is followed by a 0.1
        // s wait and a slow-motion pulse of about 0.031 s.
        float waitTime = MoveDuration / (numBaddiesAtStart + 1);
        _isAttackActive = true;
        for (int i = 0; i < slashEnemies.Count; i++)
        {
            slashEnemies[i].health.Hurt(damage);
            SlowMo.Slow(0.05f, waitTime * 0.125f, false);
            yield return new WaitForSeconds(waitTime * 0.4f);
        }
        yield return null;
        // The on-entry hit window closes one frame after the last hit.
        _isAttackActive = false;
    }
}
