/*
 * Gives the object an endless back-and-forth slide on start, through one iTween call built from a
 * key-value hash.
 */
using UnityEngine;

public class MoveSample : MonoBehaviour {
	void Start(){
	//add a component of iTween called "MoveBy" to this gameobject, move along the x by 2 units, 
	//easing in and out exponentially using pingpong looping with a 0.1 second startup delay:
		iTween.MoveBy( gameObject, iTween.Hash( "x", 2, "easeType", "easeInOutExpo", "loopType", "pingPong", "delay", .1)); 
	}
}
