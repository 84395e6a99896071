/*
 * Starts the vermin burrow. The player hops up, drops, and sinks below ground while spinning, then
 * time slows until the move completes and spawns the emerge move at this spot. Burrow time scales
 * with the player's mass, and the slow-mo is cancelled if another move interrupts.
 */
using UnityEngine;

public class VerminAttackMove : BaseMove {

    public VerminEmergeMove ExitStrategy;
    public float DigFraction = 0.25f;
    #region Engine
    public VerminAttackMove()
    {

    }

	protected override void OnEnable ()
	{
		Messenger<CombatEvents,BaseMove>.postMessage(CombatEvents.OnVerbQueued,this);
		base.OnEnable ();
	}

    public override void BeginMove(Player player)
    {
		base.BeginMove (player);
        // With MoveDuration 2, mass 1 and DigFraction 0.25, burrowTime is 0.5. The hop and the
        // sink each get 0.25, and the later slow-mo lasts 2*1*0.75 = 1.5.
        var burrowTime = MoveDuration*player.rigidbody.mass*DigFraction;
        var pathToCover = new Vector3[2]{player.transform.position.FlatY()+Vector3.up*4,player.transform.position.FlatY()};
        player.gameObject.MoveTo(pathToCover,burrowTime*0.5f,0.0f,EaseType.linear);
        player.Model.RotateBy(Vector3.right*0.5f,burrowTime*0.5f,0.0f,EaseType.linear);
        player.gameObject.MoveTo(player.transform.position.FlatY()+Vector3.down*3,burrowTime*0.5f,burrowTime*0.5f,EaseType.easeInCubic);
        player.Model.RotateBy(Vector3.up*3,burrowTime*0.5f,burrowTime*0.5f,EaseType.easeInCubic);
        InvokeManager.Add(PauseAfterDigging,burrowTime);
    }

    private void PauseAfterDigging()
    {
        SlowMo.Slow(0.05f,MoveDuration*Player.player.rigidbody.mass*(1.0f-DigFraction),true);
    }

    protected override void CompletedMove()
    {
        // Drops a still-pending slow-mo call so it cannot fire after the move ends.
        InvokeManager.Remove(PauseAfterDigging);
        base.CompletedMove();
        ObjectPoolManager.createPooled(ExitStrategy.gameObject,transform.position.FlatY(),Quaternion.identity);
    }

    public override bool CanSupercede(BaseMove isThisJumpable)
    {
        // Movement, attack, recovery, token, dash and knockback moves are always allowed to cut
        // in; others fall back to the base rule.
        if(isThisJumpable as MovementTarget != null 
            || isThisJumpable as AttackTarget != null 
            || isThisJumpable as AttackRecoveryTarget != null
            || isThisJumpable as AttackToken != null
            || isThisJumpable as DashTarget != null
            || isThisJumpable is KnockBackMove)
        {
            return true;
        }
        return base.CanSupercede(isThisJumpable);
    }

    public override bool IsRemovedWhenSupercededBy(BaseMove interruptedBy)
    {
        iTween.Stop(Player.player.gameObject);
        iTween.Stop(Player.player.Model);
        InvokeManager.Remove(PauseAfterDigging);
        Debug.Log("Vermin got superceded");
        SlowMo.StopSlow();
        return true;
    }


    #endregion
}
