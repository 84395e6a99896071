/*
 * A hit that backs away before lunging. After the base setup, if a target is set, the player turns
 * toward the target's end-knockback position and gets a random model tilt. A second random tilt is
 * scheduled at 20% of the move. The rigidbody then travels from its current spot to a backup point
 * and on to the strike point.
 */
using UnityEngine;

/// <summary>
/// Like lunge1, but backs up a bit first
/// </summary>
public class AttackTarget2 : AttackTarget {	
	public float SwingBackDistance = 2f;
	
	public override void BeginMove( Player player ){
		base.BeginMove( player );
		
		if ( target == null ) 
			return;
		
		Vector3 attackTargetPosition = target.GetEndKnockbackPos();
		Vector3 dirToTarg = (attackTargetPosition - player.transform.position).FlatY().normalized;
		// Random sign, so the tilt can go either way.
		float direction = Mathf.Sign( Random.Range(-1f,1f ) );
		
		//aim at where the guy was
		player.gameObject.RotateTo( Quaternion.LookRotation( dirToTarg, Vector3.up ).eulerAngles, MoveDuration*.125f*player.rigidbody.mass, 0, EaseType.linear );
		player.Model.gameObject.RotateBy( Random.onUnitSphere*Random.Range(0f,1.5f)*direction, MoveDuration*.2f*player.rigidbody.mass, 0, EaseType.easeInCubic );
		InvokeManager.Add( DelayedCounterRotateHackBecauseOfTimeScaleBug, MoveDuration*.2f*player.rigidbody.mass );
		
		//Hack,  Back up a tad, so that we are lunging into a target rather than at it
		Vector3 finalPosGoal = (attackTargetPosition.FlatY() - Mathf.Sign(SwingBackDistance)*dirToTarg*player.sphereCol.radius*1.5f).FlatY();
		// With SwingBackDistance 2 and a radius of 0.5, the player backs up to 2.75 behind the
		// target, then strikes from 0.75 short. A negative value puts both points past the target.
		Vector3 backUpPosGoal = attackTargetPosition.FlatY() - dirToTarg*(Mathf.Sign(SwingBackDistance)*Mathf.Abs(SwingBackDistance + player.sphereCol.radius*1.5f) );
		
		//back up!
		Vector3[] nodes =  new Vector3[]{
			player.transform.position.FlatY(),
			backUpPosGoal,
			finalPosGoal
		};	
		player.rigidbody.MoveToClipped(nodes, MoveDuration*player.rigidbody.mass,0, EaseType.linear );
		 
	}
	
	void DelayedCounterRotateHackBecauseOfTimeScaleBug(){
		float direction = Mathf.Sign( Random.Range(-1f,1f ) );
		Player.player.Model.gameObject.RotateBy( Random.onUnitSphere*Random.Range(0f,1.5f)*direction,  MoveDuration*.8f, 0, EaseType.easeInCubic );
	}

	/// <summary>
	/// Cancels the scheduled second tilt when the object goes back to the pool.
	/// </summary>
	protected override void OnUnSpawn() {
		InvokeManager.Remove( DelayedCounterRotateHackBecauseOfTimeScaleBug );
		base.OnUnSpawn();
	}
	
	
}
