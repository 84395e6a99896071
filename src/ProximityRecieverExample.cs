/*
 * Keeps its own list of objects reported nearby, logging each enter and exit and flagging a
 * repeated enter or an exit with no matching enter. Both handlers take the GameObject passed as
 * the message argument.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ProximityRecieverExample : MonoBehaviour {
	private List<GameObject> _objectsInProximity = new List<GameObject>();

	IEnumerator OnObjectEntered( GameObject obj ) {
		
		Debug.Log( "Object Entered: " + obj.name );
		
		if ( _objectsInProximity.Contains( obj ) ) {
			Debug.Log( "Object: " + obj.name + " already entered!" );
		} else {
			_objectsInProximity.Add( obj );
		}
		yield return null;
	}
	
	IEnumerator OnObjectExited( GameObject obj ) {
		
		Debug.Log( "Object Exited: " + obj.name );
		
		if ( _objectsInProximity.Contains( obj ) ) {
			_objectsInProximity.Remove( obj );
		} else {
			Debug.Log( "Object: " + obj.name + " exited but hadn't entered?!" );
		}
		yield return null;
	}
}
