/*
 * Switches emission on legacy ParticleEmitter and on ParticleSystem components, optionally across
 * all child emitters, and retires pooled effects. GetComponentsInChildren includes the root
 * itself, so with includeChildren its flag is set twice.
 */
using UnityEngine;

public static class ShurikenExtensions {

	public static void SetEmission( this ParticleEmitter emitter, bool emit ) {
		emitter.emit = emit;
	}

	public static void SetEmission( this ParticleEmitter emitter, bool emit, bool includeChildren ) {
		emitter.emit = emit;
		if( includeChildren ) {
			ParticleEmitter[] emitters = emitter.GetComponentsInChildren<ParticleEmitter>();
			for( int i = 0; i < emitters.Length; i++ ) {
				emitters[i].emit = emit;
			}
		}
	}


	public static void SetEmission( this ParticleSystem emitter, bool emit ) {
		emitter.enableEmission = emit;
	}

	public static void SetEmission( this ParticleSystem emitter, bool emit, bool includeChildren ) {
		emitter.enableEmission = emit;
		if( includeChildren ) {
			ParticleSystem[] emitters = emitter.GetComponentsInChildren<ParticleSystem>();
			for( int i = 0; i < emitters.Length; i++ ) {
				emitters[i].enableEmission = emit;
			}
		}
	}

	/// <summary>
	/// Detaches the effect, stops it and turns off emission on it and every child system before
	/// passing its game object to ObjectPoolManager.destroyPooled.
	/// </summary>
	public static void RemovePooledEffect( this ParticleSystem emitter ) {
		// make sure we dont have a parent. Having a parent can goof up replicas
		if( emitter.transform.parent != null )
			emitter.transform.parent = null;

		emitter.Stop();
		SetEmission( emitter, false, true );
		ObjectPoolManager.destroyPooled( emitter.gameObject );
	}

}
