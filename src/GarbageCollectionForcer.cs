/*
 * On each press of C, logs every collider in the scene whose object lacks a rigidbody, along with
 * the name of this object's root.
 */
using UnityEngine;

public class GarbageCollectionForcer : MonoBehaviour {

	void Start () { 
	
	}
	
	void Update () {
		if ( Input.GetKeyDown( KeyCode.C )) {
			Collider[] colliders = FindObjectsOfType(typeof(Collider)) as Collider[];
			foreach ( Collider c in colliders) {
				if ( c.gameObject.rigidbody == null ) {
					Debug.Log( c.gameObject.name + " collider doesn't have rigidbody " + this.transform.root.gameObject.name );
				}
			}
		}
	}
}
