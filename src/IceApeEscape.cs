/*
 * Runs an escape move: it drops a pooled decoy at the player's spot, records it on Player, and
 * hops the player backward while flipping the model. It deals no damage. KnockBackBaddies nudges
 * this object sideways at random, waits two physics steps, interrupts attacks from enemies in its
 * volume, then spins the model once per eligible enemy in order of their angle around it. OnEnable
 * posts OnVerbQueued and clears the list, which the enter and exit callbacks keep in step with the
 * volume.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;

public class IceApeEscape : BaseMove
{

    public DecoyMonkey monkeyPrefab;
    List<BaseUnit> enemiesInDashSpace = new List<BaseUnit>();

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

        // The decoy is spawned at the player's ground point and rotation before base.BeginMove
        // runs.
        GameObject monkey = ObjectPoolManager.createPooled(monkeyPrefab.gameObject, Player.player.transform.position.FlatY(), Player.player.transform.rotation);
        // The decoy is stored in a static Player field, so it is shared by all code that reads it.
        Player._monkey = monkey.GetComponent<DecoyMonkey>();
        base.BeginMove(player);
   
        StartCoroutine("KnockBackBaddies");
        iTween.Stop(player.gameObject, true);
        player.Model.transform.localRotation = Quaternion.identity;
        player.transform.position = player.transform.position.FlatY();
        player.Model.RotateBy(- Vector3.right *2, MoveDuration , 0, iTween.EaseType.linear);
        // The path arcs 6 units back and 1 up, then lands 8 units behind the starting point,
        // easing out over MoveDuration.
        Vector3[] target = {
                                                      player.transform.position.FlatY()- player.transform.forward*6f + Vector3.up * 1f,
                                                      player.transform.position.FlatY()- player.transform.forward*8f
                                                  }; player.rigidbody.MoveToClipped(target, MoveDuration, 0, iTween.EaseType.easeOutCubic);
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
        enemiesInDashSpace.RemoveUnique(enemy.GetComponent<BaseUnit>());
    }
    internal IEnumerator KnockBackBaddies()
    {

       // A random horizontal offset of length 2, moved over 0.5 s after a 0.2 s delay.
       gameObject.MoveBy(UnityEngine.Random.onUnitSphere.FlatY().normalized*2f, 0.5f, 0.2f, iTween.EaseType.easeInOutCubic);

        yield return new WaitForFixedUpdate();
        // Two physics steps let trigger callbacks fill the list first.
        yield return new WaitForFixedUpdate();
        foreach (BaseUnit enemy in enemiesInDashSpace)
        {
            enemy.InterruptAttack();
        }

        // Dead enemies and enemies in knock-back are left out; the remaining ones are sorted by
        // yaw.
        List<BaseUnit> allowedSlashEnemies = new List<BaseUnit>(enemiesInDashSpace.Where(n => !n.IsDead() && !n.IsInKnockBack()));
        List<BaseUnit> slashEnemies = new List<BaseUnit>(allowedSlashEnemies.OrderBy(n => 
        Quaternion.LookRotation((n.transform.position - transform.position), Vector3.up).eulerAngles.y));

        int numBaddiesAtStart = slashEnemies.Count;

        // For MoveDuration 0.9 and two enemies, waitTime is 0.3, so each spin takes 0.15 s and the
        // loop ends at 0.6 s, before the hop finishes.
        float waitTime = MoveDuration / (numBaddiesAtStart + 1);
        for (int i = 0; i < slashEnemies.Count; i++)
        {
            slashEnemies[i].InterruptAttack();
            Player.player.Model.RotateBy(Vector3.up*6, waitTime *0.5f, 0, iTween.EaseType.easeInOutCubic);
            yield return new WaitForSeconds(waitTime);
        }
        yield return null;
    }
}
