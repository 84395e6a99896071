using UnityEngine;
using System.Collections;

public class BaseMove : MonoBehaviour {

	public AudioClip PlaySoundAtStart;
	internal float completionFraction { 
		get { return Mathf.Clamp01( (Time.time - startTime)/(MoveDuration*Player.player.rigidbody.mass) ); }
	}

	public float MoveDuration = 2f;
	public bool FaceCamera = false;
	public bool UseTimeScale = true;
	public bool UseNormalAnimationSpeed = false;
	public bool UseDustEffect = false;
	public bool invincibleDuringMove = false;
	public bool canPickUpClearSight = false;
	
	protected Animation anim;
	protected ParticleSystem particles;
	protected float startTime;
	protected Vector3 _originalModelLocalPos;
	
	bool hasAlreadyStartedPlaying = false;
	
	protected virtual void Awake () {
		
		anim = this.GetComponent<Animation>();
		particles = GetComponent<ParticleSystem>();
		
		//Check children
		particles = particles??GetComponentInChildren<ParticleSystem>();
		_originalModelLocalPos = Player.player.InitialModelPosition;
		
		
		iTween.Init(  gameObject );
		
		hasAlreadyStartedPlaying = false;
	}
	
	protected virtual void Start () {
		
	}
	
   protected virtual void OnReset(){
	    Messenger<CombatEvents,BaseMove>.postMessage( CombatEvents.OnVerbInterrupted, this );
	    ObjectPoolManager.destroyPooled( gameObject );
	}
	
	protected virtual void OnEnable () {
		
		hasAlreadyStartedPlaying = false;
		Messenger<HighLevelEvents>.addListener( HighLevelEvents.OnEndArenaOutro, OnReset);
		
		//WTF I have to restop these things because of weird garbage
		if ( anim != null ){
			if ( anim.isPlaying )
				anim.Stop();
			//Sometimes this is reset, so set it back
			if ( anim[ anim.clip.name ].time != 0 )
				anim[ anim.clip.name ].time = 0;	
		}
		
		if ( particles != null ){
			particles.SetEmission( false, true ) ;
		}

	}
	
	protected virtual void OnUnSpawn() {
		
		if ( anim != null ){
			anim.Rewind();
			anim[ anim.clip.name ].time = 0;
			anim.Stop();
		}
		Messenger<HighLevelEvents>.removeListener( HighLevelEvents.OnEndArenaOutro, OnReset);
	}
	
	protected virtual void OnDisable () {
	}
	
	public virtual bool CanSupercede( BaseMove isThisJumpable ){
		//Normally can't supercede anything
		return false;
	}
	
	public virtual bool IsRemovedWhenSupercededBy( BaseMove interruptedBy ){
		
		if ( interruptedBy as KnockBackMove != null )
			return true;
		
		//Why the hell was this active...
		InvokeManager.Remove(CompletedMove);
		return false; 
	}
	
	protected virtual void CompletedMove(){
		//Lets just hope this doesn't stomp stuff out!
		Player.player.EnableDust(false);
		InvokeManager.Remove(CompletedMove);
		Messenger<CombatEvents,BaseMove>.postMessage( CombatEvents.OnVerbCompleted, this );
		
		//Normal scale please
		Player.player.Model.transform.localScale = Player.player.originalModelScale;
		
	}
	
	public virtual void OnRemovedFromQueue( bool interrupted ){
		//Stop spawning particles so we don't leave artifacts all over the place :(
		StopAllCoroutines();
		if ( anim != null ){
			anim.Stop();
			anim[ anim.clip.name ].time = 0;
		}
		
		if ( particles != null ){
			particles.Stop();
			particles.SetEmission( false, false  ); 
			particles.Clear( true );
		}
		
		//always, always stop this on removal.
		InvokeManager.Remove(CompletedMove);
		ObjectPoolManager.destroyPooled( gameObject );	
		
	}
	
	// Override this to feed additional moves into a player's queue on completion
	public virtual BaseMove InjectQueueWithMovesOnCompletion( Player player ){
		return null;
	}
	
	//For manually animated things.
	protected IEnumerator PlayAnim(){
		
		//when loading some shit, we find that the animation is reset to the first.
		if ( anim != null && !anim.isPlaying) {
			anim.Rewind();
		}
		
		yield return null;
		
		if ( anim != null && !anim.isPlaying && ! hasAlreadyStartedPlaying) {
			
			hasAlreadyStartedPlaying = true;
			
			if ( !UseNormalAnimationSpeed ){
				//uses mass when talking about move duration, so adjust for that here.
				anim[ anim.clip.name ].speed = anim[ anim.clip.name ].length / ( MoveDuration*Player.player.rigidbody.mass ); 
			} else {
				anim[ anim.clip.name ].speed = 1f;
			}
			
			StartCoroutine( anim.Play( anim.clip.name, UseTimeScale, OnAnimationComplete ) );	
		}
		
		if ( particles != null && particles.playOnAwake ){
			PlayParticleEffect();
		}
		
	}
	
	protected virtual void OnAnimationComplete(){
		
		anim.Stop();
		anim.Rewind();
		anim[ anim.clip.name ].time = 0;
	
	}
	
	//for animations activated by .BeginMove
	void PlayParticleEffect(){
		if ( particles != null ) {
			particles.Play();
			particles.SetEmission(true, true );
		}		
	}
	
	public virtual void BeginMove( Player player ){
		
		//Invalid Moves
		if ( !gameObject.active) {
			Debug.Log ("BeginMove was called on" + gameObject.name + " but this was inactive");
			return;
		}
		
		//Zero Player Rotation Always
		Player.player.Model.transform.localRotation = Quaternion.identity;
		Player.player.Model.transform.localPosition = _originalModelLocalPos;
		
		if ( PlaySoundAtStart != null ){
			SoundEffects.Instance.PlayFX( PlaySoundAtStart, 1, Random.Range( 0.8f, 1.2f ) );
		}
		
		if ( anim != null && ! anim.isPlaying){
			StartCoroutine( "PlayAnim" );
		}

		if ( FaceCamera ){
			transform.rotation = Quaternion.LookRotation(-GamePlayCamera.cam.transform.forward.FlatY(),Vector3.up); 
		}
		
		player.EnableDust(UseDustEffect);
		player.EnablePickupVolume(canPickUpClearSight);
		
		startTime = Time.time;
		InvokeManager.Remove(CompletedMove);
		//After the move duration, Complete!
		InvokeManager.Add(CompletedMove, MoveDuration*player.rigidbody.mass);
	}
	
	//Allows copying animation template / prefab settings
	public virtual void OnInjectedBy( BaseMove previousCompletedMove ) {
		
	}
	
	public virtual bool IsInvincible(){
		return invincibleDuringMove;
	}
	
	public virtual bool CanPickUpClearSight(){
		return canPickUpClearSight;
	}
	
}
