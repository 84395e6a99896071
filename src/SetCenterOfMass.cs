/*
 * On start, replaces the attached Rigidbody's computed centre of mass with a fixed local-space
 * point when the flag is set.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class SetCenterOfMass : MonoBehaviour
{	
	public bool overrideWithBelow = true;
	public Vector3 centerOfMassOverride = Vector3.zero;
	
	void Start()
	{
		if (overrideWithBelow)
		{
			rigidbody.centerOfMass = centerOfMassOverride;
		}
	}
}
