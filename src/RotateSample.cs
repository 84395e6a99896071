using UnityEngine;

public class RotateSample : MonoBehaviour {
	/// <summary>
	/// Gives the object an endless back-and-forth quarter turn on start. RotateBy amounts are
	/// fractions of a full turn, so .25 is 90 degrees.
	/// </summary>
	void Start(){
	//add a component of iTween called "RotateBy" to this gameobject, rotate one quarter of the way around, 
	//easing in and out using spring-like falloff using pingpong looping with a 0.4 second startup delay:
		iTween.RotateBy( gameObject, iTween.Hash( "x", .25, "easeType", "easeInOutBack", "loopType", "pingPong", "delay", .4));
	}
}
