/*
 * Marks this object's origin in the editor with a larger yellow wire sphere.
 */
using UnityEngine;

public class Gizmo : MonoBehaviour
{
	void OnDrawGizmos ()
	{
		Gizmos.color = Color.yellow;
		Gizmos.matrix = transform.localToWorldMatrix;
		Gizmos.DrawWireSphere( Vector3.zero, 0.4f );
	}
}
