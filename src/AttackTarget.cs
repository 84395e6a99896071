/*
 * Delivers one hit of a combo to the unit an AttackToken was tracking. OnInjectedBy takes the
 * target from the just-completed token and spawns a pooled token-burst effect, which LateUpdate
 * keeps on the target's flattened position. BeginMove bursts that effect, briefly slows time, and
 * interrupts itself if the target is missing or dead; otherwise it notifies the target and lets
 * the base schedule CompletedMove after MoveDuration times the player's mass. CompletedMove deals
 * the damage, and the queue then gets the recovery prefab. On removal the target is untargeted and
 * cleared.
 */
using UnityEngine;

[RequireComponent(typeof(DamagePayload))]
//where damage is delivered
public class AttackTarget : BaseMove {
	
	public AttackRecoveryTarget AttackRecoveryTargetPrefab;
	//where target delivered from
	internal BaseUnit target;
	public GameObject RemoveTokenAnimPrefab;
	GameObject RemoveToken;
	RemoveTokenFX _removeTokenFX;
	DamagePayload damage;

	/// <summary>
	/// Caches the DamagePayload, which RequireComponent guarantees on the same object, so
	/// DeliverDamage can use it without checks.
	/// </summary>
	protected override void Awake()
	{
		damage = GetComponent<DamagePayload>();
		base.Awake ();
	}
	
   protected override void OnReset(){
	    TokenDisappearAnim();
		base.OnReset ();
	}
	
	protected override void OnEnable () {
		Messenger<EnemyEvents,BaseUnit>.addListener( EnemyEvents.OnEnemyDied, OnEnemyDied);
		base.OnEnable ();
	}

	protected override void OnDisable () {
		Messenger<EnemyEvents,BaseUnit>.removeListener( EnemyEvents.OnEnemyDied, OnEnemyDied);
		base.OnDisable();
	}
	
	/// <summary>
	/// Interrupts the move if its target dies first. CompletedMove unhooks this before
	/// DeliverDamage, so a target killed by this very hit does not post an interruption.
	/// </summary>
	void OnEnemyDied( BaseUnit deadUnit ){
		if ( target == deadUnit ) {
			Messenger<CombatEvents,BaseMove>.postMessage( CombatEvents.OnVerbInterrupted, this );
		}
	}
	
	public override bool IsRemovedWhenSupercededBy( BaseMove interruptedBy ){
		
		//interrupted by dash
		if ( interruptedBy as DashTarget != null
			 || interruptedBy as KnockBackMove != null
		     || interruptedBy as VerminAttackMove != null
		     || interruptedBy as IceApeEscape != null
		     || interruptedBy as HowlerAttackMove != null
			){
			return true;
		}
		
		return base.IsRemovedWhenSupercededBy( interruptedBy );
	}
	
	public override void BeginMove( Player player ){
		
		// Done before the validity checks so the token effect is released even when the attack is
		// interrupted.
		TokenDisappearAnim();
		
		//Hit Freeze
		SlowMo.Slow( 1, 0, false);
		
		
		//Invalid move if dead
		if ( target == null ) {
			Messenger<CombatEvents,BaseMove>.postMessage( CombatEvents.OnVerbInterrupted, this );
			Debug.Log ("target not found. Interrupting attack");
			return;
		}
		if ( target.IsDead() ){
			Messenger<CombatEvents,BaseMove>.postMessage( CombatEvents.OnVerbInterrupted, this );
			Debug.Log( "target is dead. Interrupting attack. Should have cleared itself up, really." );
			return;
		}
		
		
		target.OnAttacked();
	
		//Freeze where we are
		player.transform.position = player.transform.position.FlatY();

		// Final-blow case: exactly one active enemy left, at 1 health, with the mini wave
		// complete. Time then slows to 0.3 over the whole move (MoveDuration times mass).
		if ( MobDirector.allActiveEnemies.Count == 1
			 && MobDirector.allActiveEnemies[0].health.GetHealth() == 1
			 && MobDirector.GetCurrentWave().IsMiniWaveComplete() ){
			
			Messenger<CombatEvents,BaseUnit>.postMessage( CombatEvents.OnStartFinalKillingBlow, target );
			SlowMo.Slow( 0.3f, MoveDuration*player.rigidbody.mass, true );
			
		}

		base.BeginMove( player );
	}
	
	protected override void CompletedMove(){
		
		//Destroy this when the first one completes!
		Messenger<EnemyEvents,BaseUnit>.removeListener( EnemyEvents.OnEnemyDied, OnEnemyDied);
		
		DeliverDamage();
		
		base.CompletedMove();
		
	}
	
	/// <summary>
	/// Untargets the unit, releases any token effect still showing, and drops the target so
	/// LateUpdate and DeliverDamage stop using it.
	/// </summary>
	public override void OnRemovedFromQueue( bool interrupted ){
		if ( target != null ){
			target.OnUnTargetted();
		}
		if ( RemoveToken != null) {
			TokenDisappearAnim();
		}
	
		target = null;
		base.OnRemovedFromQueue( interrupted );
	}
	
	/// <summary>
	/// Detaches the effect and lets it play out and destroy itself. Nulling RemoveToken makes
	/// repeat calls from OnReset, BeginMove or removal do nothing.
	/// </summary>
	void TokenDisappearAnim(){
		//Remove token should burst out, detach
		if ( RemoveToken != null ) {
			RemoveToken.transform.parent = null;
			_removeTokenFX.DoPlayAnimAndDestroySelf();
			RemoveToken = null;
		}
	}
	
	/// <summary>
	/// Every hit is followed by the recovery prefab, whose OnInjectedBy starts it at this move's
	/// position.
	/// </summary>
	public override BaseMove InjectQueueWithMovesOnCompletion( Player player ){
		return AttackRecoveryTargetPrefab;
	}
	
	void DeliverDamage(){
		//IMPORTANT: Do before hurting unit, in case they die from it!
		GameObject attackStartTargeting = damage.DoAttackStartEffect();
		// The start effect is placed at the player's model and turned to match the player.
		if ( attackStartTargeting != null ) {
			attackStartTargeting.transform.position = Player.player.Model.transform.position;
			attackStartTargeting.transform.rotation = Player.player.transform.rotation;
		}
		
		if ( target != null && target.health.CanBeHurt() ) {
			Messenger<CombatEvents,BaseUnit>.postMessage( CombatEvents.OnPlayerHitEnemy, target );
			// Hit-stop at a time scale of 0.05, lasting the payload's slow-mo duration scaled by
			// the combo's diminishing-returns factor.
			if ( Player.player.CanPunchSlowdown() ) {
				SlowMo.Slow( 0.05f, Player.player.GetComboDiminishingReturns()*damage.GetSlowMoDuration(), false );
			}
			
			// The stand point is worked out before Hurt, from the target's model. With a sphere
			// radius of 0.5 the player lands 0.75 short of the target, on the player's side.
			Vector3 attackPerformedOnPosition = target.Model.transform.position.FlatY();
			Vector3 dirToPlayer = (attackPerformedOnPosition - Player.player.transform.position).FlatY().normalized;
			Vector3 newFinalPosition= (attackPerformedOnPosition - dirToPlayer*Player.player.sphereCol.radius*1.5f).FlatY();
			

			target.health.Hurt( damage );
			
			Player.player.IncrementCombo( target );
			
			
			//Defer moving until we're done hurting
			Player.player.transform.localScale = Player.player.originalModelScale;
			Player.player.Model.ScaleFrom(Player.player.originalModelScale*2f,MoveDuration,0, EaseType.easeOutCubic);
	        Player.player.transform.position =  newFinalPosition;		
		}

	}
	
	/// <summary>
	/// Expects the previous move to carry an AttackToken. The effect is spawned at the target with
	/// the token's rotation and this move's scale, its clip rewound to the start.
	/// </summary>
	public override void OnInjectedBy( BaseMove previousCompletedMove ) {
		//Attack Start
		target = previousCompletedMove.gameObject.GetComponent<AttackToken>().target;
		
		RemoveToken = ObjectPoolManager.createPooled( RemoveTokenAnimPrefab, target.Model.transform.position.FlatY(), previousCompletedMove.transform.rotation );
		_removeTokenFX = RemoveToken.GetComponent<RemoveTokenFX>();
		RemoveToken.animation.Rewind( RemoveToken.animation.clip.name );
		RemoveToken.transform.localScale = transform.localScale;
		
	}	
	
	
	/// <summary>
	/// Keeps the effect on the target's ground position; once the target is gone it stays where it
	/// is, only flattened.
	/// </summary>
	void LateUpdate(){
		if ( RemoveToken != null ){
			if ( target != null ){
				RemoveToken.transform.position = target.Model.transform.position.FlatY();
			} else {
				RemoveToken.transform.position = RemoveToken.transform.position.FlatY();
			}
		}
	}
	
}
