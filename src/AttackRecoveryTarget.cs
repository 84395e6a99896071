using UnityEngine;

/// <summary>
/// Used for all non-first attacks, like punch swing backs or an upswing in flipping combo
/// Also used for initial attack cooldown recovery
/// Can be interrupted by other attacks, to make a quick combo.
/// </summary>
public class AttackRecoveryTarget : BaseMove {
	
	public float EndAttackDistance = 4f;
	public float UpFlipDistance = 4f;

	public override bool IsRemovedWhenSupercededBy( BaseMove interruptedBy ){

		if ( interruptedBy is AttackToken ) {
			SlowMo.StopSlow();
			return true;
		}			
		
		if ( interruptedBy as DashTarget != null
			 || interruptedBy is ClearSightEarnedMove
			 || interruptedBy is FearLineSlash
			 || interruptedBy is IceApeEscape
		     || interruptedBy is KnockBackMove
			 || interruptedBy is HowlerAttackMove
			 || interruptedBy is VerminAttackMove
			 || interruptedBy is VerminEmergeMove
			)
			return true;
		
		return base.IsRemovedWhenSupercededBy( interruptedBy );
	}
	
	public override void BeginMove( Player player ){
		
		//Read where our target its referring to...
		Vector3 dirToTarg = (transform.position - player.transform.position);
		
		//Sometimes we are attacking the exact same spot as ourselves because of deduced culling
		//So we can't look at the correct direction to our target, so we just fake it
		if ( dirToTarg.FlatY().magnitude < 0.1f )
			dirToTarg = player.transform.forward.FlatY().normalized;
		else 
			dirToTarg = dirToTarg.FlatY().normalized;
		
		player.transform.rotation = Quaternion.LookRotation( dirToTarg, Vector3.up );
		player.Model.gameObject.RotateBy( -Vector3.right, MoveDuration*player.rigidbody.mass, 0, EaseType.easeOutCubic );
		
		//Sweeptest: don't end up in wall
		Vector3 finalPosGoal = transform.position - dirToTarg*EndAttackDistance;
		RaycastHit hit;
		if ( player.rigidbody.SweepTest( Vector3.zero, finalPosGoal, out hit ) ){
			finalPosGoal = player.rigidbody.CalcSweepEndPos( Vector3.zero, finalPosGoal, hit );
		}
		
		
		Vector3[] nodes =  new Vector3[]{
			player.transform.position.FlatY(),
			Vector3.Lerp( player.transform.position.FlatY() ,finalPosGoal, .25f) + Vector3.up*UpFlipDistance,
			finalPosGoal,
		};	
		player.rigidbody.MoveToClipped(nodes, MoveDuration*player.rigidbody.mass,0, EaseType.easeOutCubic );
		
		
		base.BeginMove( player );
	}
	
	/// <summary>
	/// use for initial attack recovery cooldown
	/// </summary>
	/// <param name='previousCompletedMove'>
	/// The move we just completed. We use this position to start ourselves
	/// </param>
	public override void OnInjectedBy( BaseMove previousCompletedMove ) {

		transform.position = previousCompletedMove.transform.position;
		
		base.OnInjectedBy( previousCompletedMove );
	}
	
}
