/*
 * Performs a howl that hurts every active enemy that is neither dead nor in knock-back, nearest
 * first, whether or not it is inside the trigger volume. The volume's enemy list is kept current
 * by the enter and exit callbacks, and only those enemies have their attacks interrupted before
 * the hits begin. BeginMove can start slow motion sized to the animation clip, then resets the
 * player's tweens and tilts the model back and forward. KnockBackBaddies spaces the hits by
 * MoveDuration divided by the enemy count plus one.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class HowlerAttackMove : BaseMove
{
    DamagePayload damage;
    /// <summary>
    /// Time factor passed to SlowMo.Slow; it also stretches the slow duration in BeginMove.
    /// </summary>
    float sloMoFactor = 0.5f;
    List<BaseUnit> enemiesInDashSpace = new List<BaseUnit>();

    protected override void Awake()
    {
        damage = GetComponent<DamagePayload>();
        base.Awake();
    }

    protected override void Start()
    {
        base.Start();
    }

    protected override void OnEnable()
    {
        Messenger<CombatEvents, BaseMove>.postMessage(CombatEvents.OnVerbQueued, this);
        enemiesInDashSpace.Clear();
        base.OnEnable();	
    }

    public override bool CanSupercede(BaseMove isThisJumpable)
    {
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
        if (anim != null)
            SlowMo.Slow(sloMoFactor, anim[anim.clip.name].length / sloMoFactor / (MoveDuration * Player.player.rigidbody.mass), true);
        base.BeginMove(player);
       
   
        StartCoroutine("KnockBackBaddies");
        iTween.Stop(player.gameObject, true);
        player.Model.transform.localRotation = Quaternion.identity;
        player.transform.position = player.transform.position.FlatY();
        // Tilts back over the first quarter, then the next line tilts forward by the same amount
        // over the second half, so the net tilt is zero.
        player.Model.gameObject.RotateBy(Vector3.right * -0.25f, MoveDuration * 0.25f, 0, iTween.EaseType.easeInOutCubic);
        player.Model.gameObject.RotateBy(Vector3.right * 0.25f, MoveDuration * 0.5f, MoveDuration * 0.5f, iTween.EaseType.easeInOutCubic);

    }

    public override bool IsRemovedWhenSupercededBy(BaseMove interruptedBy)
    {
        return true;
    }
    private void OnEnemyEnter(GameObject enemy)
    {
        enemiesInDashSpace.AddUnique(enemy.GetComponent<BaseUnit>());
    }
    private void OnEnemyExit(GameObject enemy)
    {
        // Removing on exit keeps the list to the enemies inside the volume now.
        enemiesInDashSpace.RemoveUnique(enemy.GetComponent<BaseUnit>());
    }
    internal IEnumerator KnockBackBaddies()
    {

        yield return new WaitForFixedUpdate();
        yield return new WaitForFixedUpdate();

        // Only enemies inside the volume are interrupted here; the rest are interrupted as each
        // one is hit.
        foreach (BaseUnit enemy in enemiesInDashSpace)
        {
            enemy.InterruptAttack();
        }

        // The candidate pool is the global active-enemy list, filtered and sorted by straight-line
        // distance.
        List<BaseUnit> allowedSlashEnemies = new List<BaseUnit>(MobDirector.allActiveEnemies.Where(n => !n.IsDead() && !n.IsInKnockBack()));
        List<BaseUnit> slashEnemies = new List<BaseUnit>(allowedSlashEnemies.OrderBy(n =>
        (n.transform.position - transform.position).magnitude));

        int numBaddiesAtStart = slashEnemies.Count;
     
        // For MoveDuration 1 and four enemies, waitTime is 0.2 and each hit is followed by a 0.08
        // s wait.
        float waitTime = MoveDuration / (numBaddiesAtStart + 1);
        for (int i = 0; i < slashEnemies.Count; i++)
        {
                slashEnemies[i].health.Hurt(damage);
                slashEnemies[i].InterruptAttack();
            yield return new WaitForSeconds(waitTime * 0.4f);
        }
        yield return null;
    }

    protected override void OnUnSpawn()
    {
        base.OnUnSpawn();
    }
}
