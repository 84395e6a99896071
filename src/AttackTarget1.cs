/*
 * A lunge variant of the hit. After the base setup, and only if a target is set, it turns the
 * player toward the target's end-knockback position and tilts the model randomly. It schedules a
 * reverse tilt at 80% of the move and sends the rigidbody along a short hop path.
 */
using UnityEngine;

/// <summary>
/// Lunges forward, body sticks straight.
/// </summary>
public class AttackTarget1 : AttackTarget {	
	public float jumpUpHeight = 2f;
	
	public override void BeginMove( Player player ){
		base.BeginMove( player );
		
		if ( target == null ) 
			return;

		Vector3 attackTargetPosition = target.GetEndKnockbackPos();
		Vector3 dirToTarg = (attackTargetPosition - player.transform.position).FlatY().normalized;
						
		//Lunge forward lerp
		player.gameObject.RotateTo( Quaternion.LookRotation( dirToTarg, Vector3.up ).eulerAngles, MoveDuration*.125f*player.rigidbody.mass, 0, EaseType.linear );
		player.Model.gameObject.RotateBy( Random.onUnitSphere*Random.Range(.5f,1.25f), MoveDuration*.8f*Player.player.rigidbody.mass, 0, EaseType.easeOutCubic );
		InvokeManager.Add( DelayedReverseRotation, MoveDuration*.8f*player.rigidbody.mass );
		
		//Hack,  Back up a tad, so that we are lunging into a target rather than at it
		Vector3 finalPosGoal = (attackTargetPosition - dirToTarg*player.sphereCol.radius*1.5f).FlatY();
		
		// The apex sits 20% of the way to the goal, raised by jumpUpHeight. The goal is 1.5 sphere
		// radii short of the target, e.g. 0.75 for a radius of 0.5.
		Vector3[] nodes =  new Vector3[]{
			Vector3.Lerp( player.transform.position.FlatY() ,finalPosGoal, .2f) + Vector3.up*jumpUpHeight,
			finalPosGoal,
		};	
		player.rigidbody.MoveToClipped(nodes, MoveDuration*player.rigidbody.mass,0, EaseType.linear );
	}
	
	void DelayedReverseRotation(){
		Player.player.Model.gameObject.RotateBy( -Random.onUnitSphere*Random.Range(.5f,1.25f),  MoveDuration*.2f*Player.player.rigidbody.mass, 0, EaseType.easeOutCubic );
	}

	/// <summary>
	/// Cancels a pending reverse tilt so it cannot fire after the object returns to the pool.
	/// </summary>
	protected override void OnUnSpawn() {
		InvokeManager.Remove( DelayedReverseRotation );
		base.OnUnSpawn();
	}

}
