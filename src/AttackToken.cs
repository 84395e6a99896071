using UnityEngine;

/// <summary>
/// Createable directly by plugins. 
/// Tracks target.
/// Token UNTARGETS when removed.
/// </summary>
public class AttackToken : BaseMove {
	
	internal BaseUnit target;
	public AttackTarget[] comboPunches;
	public float CloseDistance = 4f;
	public float ClosingSpeed = 10f;
	
	protected override void Start(){

		base.Start();
	}
	
	/// <summary>
	/// Must be called immediately after spawning
	/// 
	/// Smart "close the distance" behaviour.
	/// </summary>
	/// <param name='targetUnit'>
	/// The unit being targetted
	/// </param>
	public void SetTarget( BaseUnit targetUnit ) {
		if (targetUnit == null) Debug.LogWarning("Set target on " + gameObject.name + " to null!");

		Messenger<EnemyEvents,BaseUnit>.addListener( EnemyEvents.OnEnemyDied, OnEnemyDied);
		
		transform.position = targetUnit.Model.transform.position.FlatY();
		
		Quaternion lookR;
		//Check for zero magnitude
		if ( targetUnit.Model.transform.forward.FlatY().magnitude > 0.02f ){
			lookR = Quaternion.LookRotation( targetUnit.Model.transform.forward.FlatY().normalized, Vector3.up );
		} else {
			lookR = Quaternion.LookRotation( targetUnit.Model.transform.up.FlatY().normalized, Vector3.up );
		}
			
		transform.rotation = lookR;
		
		target = targetUnit;
		target.OnTargetted();
		
		Messenger<CombatEvents,BaseMove>.postMessage(CombatEvents.OnVerbQueued,this);
	}

	void OnEnemyDied( BaseUnit deadUnit ){
		if ( deadUnit == target ) {
			Messenger<CombatEvents,BaseMove>.postMessage( CombatEvents.OnVerbInterrupted, this );
			transform.parent = null;
		}
	}
	
	protected override void OnEnable () {
		transform.localScale = Vector3.one;
		transform.position = transform.position.FlatY();
		
		
		Messenger<CombatEvents,int>.postMessage( CombatEvents.OnAddedTargetToQueue, Player.player.GetQueueLength() );
		
		StartCoroutine( "PlayAnim" );	
		
		base.OnEnable();
	}

	protected override void OnUnSpawn() {
		base.OnUnSpawn ();
	}
	
	public override bool CanSupercede( BaseMove isThisJumpable ){
		
		//Can instantly open up if the player is waiting for something;
		if ( isThisJumpable as AttackRecoveryTarget != null
			&& Player.player.GetNumAttackTokens() == 0
		){
			Messenger<CombatEvents>.postMessage( CombatEvents.OnPlayerQuickChained );
			return true;
		}
		
		if ( isThisJumpable is MovementTarget ){
			return true;
		}
		
		return base.CanSupercede( isThisJumpable );
	}
	
	public override bool IsRemovedWhenSupercededBy( BaseMove interruptedBy ){
		
		if ( interruptedBy as DashTarget != null )
			return true;
		
		
		return base.IsRemovedWhenSupercededBy( interruptedBy );
	}
	
	public override void OnRemovedFromQueue( bool interrupted ){
		
		//Don't untarget the guy if you're actually just fading out
		if ( interrupted ) {
			target.OnUnTargetted();
			target.OnClearedAttackMarker(this);
		}
		
		target = null;
		Messenger<EnemyEvents,BaseUnit>.removeListener( EnemyEvents.OnEnemyDied, OnEnemyDied);
		
		//Sketchy: Completed
		if ( !interrupted && anim != null && anim.isPlaying) {
			//spawnable is destroyed by anim complete
		} else {	
			base.OnRemovedFromQueue( interrupted );
		}
		
	}
	
	protected override void OnAnimationComplete(){
		base.OnAnimationComplete();
		
		//Remove strange coroutine stuff
		InvokeManager.Remove( OnAnimationComplete );
		
		//if we're completed but removed while animating.
		//remove ourselves so we don't get infinite attack tokens lying around causing jams
		if ( !Player.player.movementStack.Contains( this ) ){
			base.OnRemovedFromQueue( false );
		} else {
			//else 
			//wait for it to get to us.
		}
	}
	
	protected override void OnReset(){
		
		InvokeManager.Remove( OnAnimationComplete );
		
		//Unclear attack markers
		if (target != null){
			target.OnClearedAttackMarker(this);
			target = null;
		}
		
		base.OnReset();
	}

	public override void BeginMove( Player player ){
	
		//unclear attack markers so we don't freeze or something !!!!
		//probably a lengthy player-crash problem...
		if ( target == null ) {
			InvokeManager.Remove(CompletedMove);
			CompletedMove();
			return;
		}
		
		//Minimum distance from target that the attacker needs to be
		float stopDistance = CloseDistance;
		
		//If we're already close, just do it.
		//adjust for shadow silly way. this is dumb, but whatever
		float ourDistance = (player.transform.position - target.Model.transform.position).FlatY().magnitude;
		if ( stopDistance > ourDistance ){
			base.BeginMove( player );
			InvokeManager.Remove(CompletedMove);
			CompletedMove();
			return;
		}

		//--hack--
		Vector3 dirToEnemy = (player.transform.position - target.Model.transform.position).FlatY();		
		Vector3 dirOfAttack = dirToEnemy.normalized;
		
		Vector3 finalAttackStandPos = Vector3.Lerp( player.Model.transform.position, target.Model.transform.position + dirOfAttack*stopDistance, .5f ).FlatY();
		Debug.DrawLine(target.transform.position, finalAttackStandPos, Color.cyan, 1 );
		MoveDuration = ( (finalAttackStandPos - player.transform.position).FlatY().magnitude / ClosingSpeed )*player.rigidbody.mass;
		
		
		Vector3[] nodes =  new Vector3[]{
			player.transform.position,
			Vector3.Lerp( player.transform.position, finalAttackStandPos, .50f ) + Vector3.up*3f,
			finalAttackStandPos,
		};
		
		player.gameObject.RotateTo( Quaternion.LookRotation( -dirOfAttack, Vector3.up ).eulerAngles, MoveDuration*.125f, 0, EaseType.linear );
		player.Model.gameObject.RotateBy( Vector3.one.FlatY(), MoveDuration, 0, EaseType.easeOutCubic );
		player.rigidbody.MoveToClipped(nodes, MoveDuration,0, EaseType.linear );
		
		//also do the moving compensation time thing as per Player.cs, because of mass thing
		MoveDuration = MoveDuration/player.rigidbody.mass;
		
		//-- End Hack --
		
		
		base.BeginMove( player );
	}
	
	
	public override BaseMove InjectQueueWithMovesOnCompletion( Player player ){
		
		int whichAttack = Mathf.Abs(player.comboCounter)%comboPunches.Length;
		return comboPunches[ whichAttack ];
	}	

	void LateUpdate(){
		
		if ( target != null ){
			transform.position = target.Model.transform.position.FlatY();
			transform.rotation = Quaternion.LookRotation( 
			                           target.Model.transform.forward.FlatY() == Vector3.zero ? target.Model.transform.up.FlatY() : target.Model.transform.forward.FlatY()
			                          , Vector3.up );
	
			
		} else {
			transform.position = transform.position.FlatY();
			transform.rotation = Quaternion.LookRotation( 
			                           transform.forward.FlatY()
			                          , Vector3.up );
		}
	}
	
}
