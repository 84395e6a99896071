/*
 * Turns the rigidbody about the world up axis with spinForce torque, positive for left and
 * negative for right.
 */
using UnityEngine;

public class TorqueSpin : MonoBehaviour
{
	private Rigidbody cachedRigidBody;

	public float spinForce = 300;
	

	void Awake ()
	{
		cachedRigidBody = rigidbody;
	}
	

	public void SpinLeft ()
	{
		cachedRigidBody.AddTorque( Vector3.up * spinForce );
	}


	public void SpinRight ()
	{
		cachedRigidBody.AddTorque( Vector3.up * -spinForce );
	}

}
