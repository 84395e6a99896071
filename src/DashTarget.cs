/*
 * Runs a dash: when enabled it turns away from the player and hides its renderer, and BeginMove
 * slides the player DashDistance toward and past it while stretching and flipping the model.
 * Enemies reported to OnEnemyEnter build up in enemiesInDashSpace. One physics step after the dash
 * starts, KnockBackBaddies copies that list and starts a delayed hit for each enemy, timed by how
 * far along the capsule the enemy sits. The player is invincible for the first invincibleFraction
 * of the move, and OnDisable stops coroutines and empties the list so a pooled instance starts
 * fresh.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DashTarget : BaseMove
{
    /// <summary>
    /// Reset to false in OnEnable; KnockBackBaddies turns it into damage.Damage of 1 when true and
    /// -1 when false.
    /// </summary>
    protected bool _makeDamaging = false;
    private Renderer rend;
    public DamagePayload damage;
    public DamagePayload dashAndTargetDamage;
    public float DashDistance =2f;
    /// <summary>
    /// Full length of the child capsule, set in Awake; HurtEnemyAfterDashBy divides by it, so it
    /// must not be zero.
    /// </summary>
    float _capsuleLength = 1f;

    /// <summary>
    /// Entries stay until OnDisable clears the list, because OnEnemyExit removes nothing.
    /// </summary>
    List<BaseUnit> enemiesInDashSpace = new List<BaseUnit>();
    public float invincibleFraction = 0.7f;

    protected override void Awake()
    {
        CapsuleCollider capsule = GetComponentInChildren<CapsuleCollider>();
        // Height plus both radii, for example height 1 and radius 0.5 give 2.
        _capsuleLength = capsule.height + capsule.radius * 2f;

        rend = GetComponentInChildren<Renderer>();
        DamagePayload[] payloads = GetComponents<DamagePayload>();
        // When the fields are null, the first and second DamagePayload on this object are used, so
        // that case needs two such components.
        damage = damage ?? payloads[0];
        dashAndTargetDamage = dashAndTargetDamage ?? payloads[1];
        base.Awake();
    }

    protected override void Start()
    {
        rend.enabled = false;
        base.Start();
    }

    protected override void OnEnable()
    {
        // The vector runs from the player to this object, so the move faces away from the player.
        Vector3 enemyFacing = transform.position - Player.player.transform.position;
        transform.rotation = Quaternion.LookRotation(enemyFacing, Vector3.up);
        // Slow motion is ended only while time is scaled but not paused (timeScale not 1 and not
        // 0).
        if (Player.player.IsAttacking() && Time.timeScale != 1 && Time.timeScale !=0)
        {
            SlowMo.StopSlow();
        }
        rend.enabled = false;
        _makeDamaging = false;
        base.OnEnable();	
    }
    protected override void OnDisable()
    {
        StopAllCoroutines();
        enemiesInDashSpace.Clear();
        base.OnDisable();
    }


    public override bool CanSupercede(BaseMove isThisJumpable)
    {
        // && binds tighter than ||, so the DeathMove exclusion limits only the KnockBackMove test;
        // a DeathMove falls through to the base rule.
        if (isThisJumpable as MovementTarget != null
            || isThisJumpable as AttackTarget != null
            || isThisJumpable as AttackRecoveryTarget != null
            || isThisJumpable as AttackToken != null || isThisJumpable as DashTarget != null || isThisJumpable is KnockBackMove && !(isThisJumpable is DeathMove))
        {
            return true;
        }
        return base.CanSupercede(isThisJumpable);
    }


    public override void BeginMove(Player player)
    {
        Player.player.ForceUnfreeze();
        if (Time.timeScale != 1 && Time.timeScale != 0)
        {
            SlowMo.StopSlow();
        }
        base.BeginMove(player);



        Player.player.Model.transform.localRotation = Quaternion.identity;
        Player.player.Model.transform.localPosition = _originalModelLocalPos;
        rend.enabled = true;
        StartCoroutine("KnockBackBaddies");

        // Clears the player's running tweens so the stretch, slide and flip below are not blended
        // with earlier ones.
        iTween.Stop(player.gameObject, true);
        Messenger<CombatEvents, Vector3>.postMessage(CombatEvents.OnDodge, transform.position);
        player.Model.transform.localRotation = Quaternion.identity;
        player.transform.position = player.transform.position.FlatY();
        // With MoveDuration 1, mass 1 and invincibleFraction 0.7, the stretch takes 0.035 s and
        // the next line shrinks the model back over 0.35 s, starting after that 0.035 s delay.
        player.Model.ScaleTo(player.originalModelScale + Vector3.forward * DashDistance*0.5f, MoveDuration * player.rigidbody.mass * invincibleFraction * 0.05f, 0, iTween.EaseType.easeInCubic);
        player.Model.ScaleTo(player.originalModelScale , MoveDuration * player.rigidbody.mass * invincibleFraction *0.5f, MoveDuration * player.rigidbody.mass * invincibleFraction * 0.05f, iTween.EaseType.easeOutCubic);
        Vector3 bDirection = (transform.position - player.transform.position).FlatY().normalized;
        player.transform.rotation = Quaternion.LookRotation(bDirection, Vector3.up);
        Vector3[] moveAndFaceTarget = {player.transform.position.FlatY(),
        (player.transform.position+bDirection*DashDistance).FlatY()
        };
        // Slides in a straight line from the current ground point to DashDistance along the
        // direction to this object, over MoveDuration times mass.
        player.rigidbody.MoveToClipped(moveAndFaceTarget, MoveDuration * player.rigidbody.mass, 0, iTween.EaseType.easeOutCubic);
        // The flip starts halfway through the invincible window and fills the remaining share, for
        // example starting at 0.35 s and lasting 0.3 s with the numbers above.
        player.Model.RotateBy(Vector3.right, MoveDuration * player.rigidbody.mass * (1 - invincibleFraction), MoveDuration * player.rigidbody.mass * invincibleFraction * 0.5f, iTween.EaseType.linear);
    }

    public override bool IsRemovedWhenSupercededBy(BaseMove interruptedBy)
    {
        return true;
    }
    private void OnEnemyEnter(GameObject enemy)
    {
        enemiesInDashSpace.AddUnique(enemy.transform.root.GetComponent<BaseUnit>());
    }
    private void OnEnemyExit(GameObject enemy)
    {
    }
    internal IEnumerator KnockBackBaddies()
    {
        // Waiting one physics step lets trigger callbacks record overlaps before the list is
        // copied.
        yield return new WaitForFixedUpdate();
        List<BaseUnit> enemiesAtStartOfDash = new List<BaseUnit>(enemiesInDashSpace);

        foreach (BaseUnit enemy in enemiesInDashSpace)
        {
            enemiesAtStartOfDash.AddUnique(enemy);
        }
        damage.Damage = _makeDamaging?1: -1;

        foreach (BaseUnit enemy in enemiesAtStartOfDash)
        {
            StartCoroutine("HurtEnemyAfterDashBy", enemy);
        }
        yield return null;
    }

    private IEnumerator HurtEnemyAfterDashBy(BaseUnit enemy)
    {
        // Projects the enemy's offset from a point one capsule length behind this object onto the
        // flat forward axis.
        float dotVisForward = Vector3.Dot((enemy.transform.position - (transform.position - transform.forward* _capsuleLength)).FlatY(), transform.forward.FlatY().normalized);
        float distanceFraction = Mathf.Clamp01(dotVisForward / _capsuleLength);

        // For a capsule length of 2, an enemy 1 unit ahead of the rear point gets fraction 0.5 and
        // waits 0.5 × MoveDuration × 0.35; points at or behind the rear get 0, and points at or
        // past this object get 1.
        yield return new WaitForSeconds(distanceFraction * MoveDuration * 0.35f);
        SlowMo.Slow(0.05f, damage.GetSlowMoDuration(), false);
        // Targetted enemies take damage; every other enemy takes dashAndTargetDamage.
        if (enemy.IsTargetted())
        {
            enemy.health.Hurt(damage);
        }
        else
        {
            enemy.health.Hurt(dashAndTargetDamage);
        }
    }

    public override bool IsInvincible()
    {
        // With 0.7, the player is invincible until 70% of the move is complete.
        return completionFraction < invincibleFraction;
    }
}
